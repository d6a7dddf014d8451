using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// UrlEncode function
    /// </summary>
    public class urlencode : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public urlencode(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 1, new string[] { "string" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            string text = (string)parameters[0];
            // Null or empty text is returned as is.
            if (String.IsNullOrEmpty(text)) return text;

            // WebUtility encodes a space as "+", so "a b" gives "a+b".
            return System.Net.WebUtility.UrlEncode(text);
        }
    }
}
