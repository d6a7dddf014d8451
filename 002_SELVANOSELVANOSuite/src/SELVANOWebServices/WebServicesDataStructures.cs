using System;

namespace SELVANO.SELVANOSuite.SELVANOWebServices
{
    /// <summary>
    /// Feature license
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "Constant.FeatureLicense", Namespace = "http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ConstantFeatureLicense : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AfMO = 9,

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PPT_Export = 11,

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Workflow = 15,
    }

    /// <summary>
    /// Exception module
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "ExceptionModule", Namespace = "http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ExceptionModule : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WsCore = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        WasCoreDll = 1,
    }

    /// <summary>
    /// Web service exception severity
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "ExceptionSeverity", Namespace = "http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ExceptionSeverity : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FatalError = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 1,
    }

    /// <summary>
    /// Type for access levels.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "AccessLevel", Namespace = "http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum AccessLevel : int {
        /// <summary>
        /// Model administrator access level. Allows administration the works on the model and the full access to the objects in the 
        /// model.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModelAdministrator = -3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModelUser = -2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = -1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        View = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Update = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Full = 2,
    }
}
