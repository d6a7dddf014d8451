using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns character at the given index or empty string if outside of the bounds
    /// </summary>
    public class charat : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public charat(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "int" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            string text = ((string)parameters[0]);
            // Null or empty text is returned as is, so null stays null.
            if (String.IsNullOrEmpty(text)) return text;
            int index = (int)parameters[1];
            // Out-of-range indexes, negative ones included, give an empty string instead of
            // throwing.
            if (index < 0 || text.Length <= index) return "";
            // The character comes back as a string, e.g. index 1 of "abc" gives "b".
            return text[index].ToString();
        }
    }

}
