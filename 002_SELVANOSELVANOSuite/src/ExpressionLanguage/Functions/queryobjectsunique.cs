/*
 * Runs an object query through the context's web services client and collects one value per
 * returned object, the Id when attributes equal "id" in any case, otherwise the first child
 * element's value. It then removes repeated values and joins the rest with the separator. The
 * query must be non-empty, and the other string parameters become "" when null. Objects without
 * children add nothing unless Ids are requested.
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
    public class queryobjectsunique : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public queryobjectsunique(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 6, new string[] { "String", "String", "String", "String", "String", "String" }, false) { }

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
            // Options are read only when the parameter array has more than four entries; null or
            // missing becomes "".
            string options = (parameters.Length > 4 && parameters[4] != null) ? (string)parameters[4] : "";
            if (options == null) options = "";
            string separator = (string)parameters[5];
            if (separator == null) separator = "";

            ResultSet rs = context.getWebServicesClient().queryObjects(query, criteria, sortBy, attributes, options);
            List<string> values = new List<string>();
            // A null result set or null child array skips the loop, giving an empty list and a
            // result of "".
            for (int i = 0 ; rs != null && rs.ChildElements != null && i < rs.ChildElements.Length ; i++)
            {
                // The attributes test is repeated for every object, and with "id" the Id is used
                // even for objects with no children.
                if (attributes.ToLower() == "id")
                    values.Add(((ResultObject)rs.ChildElements[i]).Id);
                else if (rs.ChildElements[i].ChildElements != null && rs.ChildElements[i].ChildElements.Length > 0)
                    values.Add(((ValueElement)((ResultObject)rs.ChildElements[i]).ChildElements[0]).Value);
            }

            List<string> uniqueValues = new List<string>();
            // Duplicates are found with the default string equality, which is case-sensitive, so
            // "A" and "a" both stay while x, y, x becomes two values. A null value counts as one
            // value and is joined as an empty string.
            foreach (string value in values.Distinct())
            {
                uniqueValues.Add(value);
            }
             
            // For example, unique values p and q with separator ";" give "p;q", and an empty list
            // gives "".
            return string.Join(separator, uniqueValues.ToArray());
        }
    }
}
