using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Checks whether string contains another string
    /// </summary>
    public class contains : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public contains(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            string text = ((string)parameters[0]);
            // Null on either side yields false.
            if (text == null) return false;
            string otherString = (string)parameters[1];
            if (otherString == null) return false;
            // String.Contains is ordinal and case-sensitive; an empty search string always gives
            // true.
            return text.Contains(otherString);
        }
    }

}
