using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns length of a string
    /// </summary>
    public class length : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public length(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            string text = ((String)parameters[0]);
            // Null counts as length 0.
            if (text == null) return 0;
            // Counts UTF-16 code units, so a character outside the Basic Multilingual Plane counts
            // as 2.
            return text.Length;
        }
    }

}
