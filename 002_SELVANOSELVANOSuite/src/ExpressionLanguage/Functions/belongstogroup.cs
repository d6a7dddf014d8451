using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class belongstogroup : ExpressionFunctionBase
    {
        public belongstogroup(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "string" }, false)
        {
        }
        /// <summary>
        /// Checks whether the current user is in the named group, using a web service query. An
        /// empty name gives false without any call.
        /// </summary>
        public override object evaluate()
        {
            string groupName = (string)parameters[0];
            if (string.IsNullOrEmpty(groupName)) return false;
            // The group name goes into the filter inside double quotes, its backslashes and quotes
            // escaped so that it stays one value.
            ResultSet rs = context.getWebServicesClient().queryObjects("[UM].currentuser.groups", "name=\"" + groupName.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"", "", "", "");
            if (rs != null && rs.ChildElements != null && rs.ChildElements.Length > 0) return true;
            return false;
        }
    }
}
