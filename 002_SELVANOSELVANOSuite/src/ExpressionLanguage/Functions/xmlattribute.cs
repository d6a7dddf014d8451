using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// XML Element function
    /// </summary>
    public class xmlattribute : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public xmlattribute(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "xelement", "string", "string" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            XElement xe = (XElement)parameters[0];
            // Unlike SelectXmlAttribute, a null element throws here rather than returning null.
            if (xe == null) throw new Exception("XML element was empty in \"XMLAttribute\" function");

            string attr = (string)parameters[1];

            // The optional third argument is the value returned when the attribute is missing; it
            // defaults to "".
            string defaultValue = "";
            if (parameters.Length > 2 && parameters[2] != null)
                defaultValue = (string)parameters[2];

            // The name is matched exactly, with no namespace, so a namespaced attribute is not
            // found by its local name alone.
            XAttribute xa = xe.Attribute(attr);
            if (xa == null) return defaultValue;
            return xa.Value;
        }
    }
}
