using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// SELVANO QueryObject function
    /// </summary>
    public class queryobjectsfirstattribute : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public queryobjectsfirstattribute(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 4, new string[] { "String", "String", "String", "String", "String" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            // Same argument handling as the other query functions, but without a separator
            // argument.
            string query = (string)parameters[0];
            if (String.IsNullOrEmpty(query)) throw new Exception("Query was empty in QueryObjectsFirstattribute");
            string criteria = (string)parameters[1];
            if (criteria == null) criteria = ""; // CN names should be given or ""
            string sortBy = (string)parameters[2];
            if (sortBy == null) sortBy = "";
            string attributes = (string)parameters[3];
            if (attributes == null) attributes = "";
            string options = (parameters.Length > 4 && parameters[4] != null) ? (string)parameters[4] : "";
            // Empty optional arguments are passed to the web service as "" instead of null.
            if (options == null) options = "";

            // Only the first returned object is used; later ones are ignored.
            ResultSet rs = context.getWebServicesClient().queryObjects(query, criteria, sortBy, attributes, options);
            // An attribute of "id" (any case) returns the object id; otherwise the first value
            // element's text, and "" when there is no object, no value element or a null value.
            if (rs != null && rs.ChildElements != null && rs.ChildElements.Length > 0 && attributes.ToLower() == "id")
                return ((ResultObject)rs.ChildElements[0]).Id;
            else if (rs != null && rs.ChildElements != null && rs.ChildElements.Length > 0 && rs.ChildElements[0].ChildElements != null 
                && rs.ChildElements[0].ChildElements.Length > 0 && ((ValueElement)rs.ChildElements[0].ChildElements[0]).Value != null)
                return ((ValueElement)rs.ChildElements[0].ChildElements[0]).Value;
            else
                return "";
        }
    }
}
