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
            // Parameters are read as query, names, filter, attribute, extra argument and
            // separator; each is cast straight to string, so a non-string argument throws an
            // invalid cast.
            string q = (string)parameters[0];
            if (String.IsNullOrEmpty(q)) throw new Exception("Query was empty in QueryObjectsFirstattribute");
            string n = (string)parameters[1];
            // The web service call receives "" rather than null for every optional argument.
            if (n == null) n = ""; // CN names should be given or ""
            string f = (string)parameters[2];
            if (f == null) f = "";
            string a = (string)parameters[3];
            if (a == null) a = "";
            string d = (parameters.Length > 4 && parameters[4] != null) ? (string)parameters[4] : "";
            if (d == null) d = "";
            string k = (string)parameters[5];
            if (k == null) k = "";

            // One web service round trip per evaluation; the result set may be null or have no
            // child elements, which yields an empty string below.
            ResultSet rs = context.getWebServicesClient().queryObjects(q, n, f, a, d);
            List<string> d1 = new List<string>();
            for (int i = 0 ; rs != null && rs.ChildElements != null && i < rs.ChildElements.Length ; i++)
            {
                // When the attribute is "id" (any case) the object id is collected; otherwise only
                // the first value element of each object, and objects without values are skipped.
                if (a.ToLower() == "id")
                    d1.Add(((ResultObject)rs.ChildElements[i]).Id);
                else
                    if (rs.ChildElements[i].ChildElements != null && rs.ChildElements[i].ChildElements.Length > 0)
                        d1.Add(((ValueElement)((ResultObject)rs.ChildElements[i]).ChildElements[0]).Value);
            }
             
            // Example: values "a", "b", "c" with separator ";" give "a;b;c"; no results give "".
            return string.Join(k, d1.ToArray());
        }
    }
}
