/*
 * Runs an object query through the context's web services client and joins one value per returned
 * object into a single string. The query must be non-empty, and the other string parameters become
 * "" when null. For each result object, the value is its Id when the requested attributes equal
 * "id" in any case. Otherwise it is the value of the object's first child element, and objects
 * with no children add nothing. Values are joined with the separator in result order.
 */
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
    public class queryobjectsconcatenate : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public queryobjectsconcatenate(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 6, new string[] { "String", "String", "String", "String", "String", "String" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            string query = (string)parameters[0];
            if (String.IsNullOrEmpty(query)) throw new Exception("Query was empty in QueryObjectsFirstattribute");
            string criteria = (string)parameters[1];
            if (criteria == null) criteria = ""; // CN names should be given or ""
            string sortBy = (string)parameters[2];
            if (sortBy == null) sortBy = "";
            string attributes = (string)parameters[3];
            if (attributes == null) attributes = "";
            // The length check keeps a parameter array with four or fewer entries from failing
            // here, and a null or missing options value becomes "".
            string options = (parameters.Length > 4 && parameters[4] != null) ? (string)parameters[4] : "";
            if (options == null) options = "";
            string separator = (string)parameters[5];
            if (separator == null) separator = "";

            ResultSet rs = context.getWebServicesClient().queryObjects(query, criteria, sortBy, attributes, options);
            List<string> values = new List<string>();
            // A null result set or a null child array ends the loop at once, so the function then
            // returns "".
            for (int i = 0 ; rs != null && rs.ChildElements != null && i < rs.ChildElements.Length ; i++)
            {
                // For "id" the Id is taken even when the object has no children. For example,
                // objects with Ids 1, 2 and 3 and separator "," give "1,2,3".
                if (attributes.ToLower() == "id")
                    values.Add(((ResultObject)rs.ChildElements[i]).Id);
                else
                    if (rs.ChildElements[i].ChildElements != null && rs.ChildElements[i].ChildElements.Length > 0)
                        values.Add(((ValueElement)((ResultObject)rs.ChildElements[i]).ChildElements[0]).Value);
            }
             
            // string.Join turns a null Value into an empty string, so that entry still adds a
            // separator.
            return string.Join(separator, values.ToArray());
        }
    }
}
