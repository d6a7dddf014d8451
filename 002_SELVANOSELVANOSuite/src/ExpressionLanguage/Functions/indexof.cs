using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns index of another string in the string. The optional parameter start index sets the index where the search should be begun. 
    /// For example IndexOf("testing testing testing", "testing", 9) would return 16, because it’s the first index it encounters if we start from position 9. 
    /// Returns -1 if the other string cannot be found.
    /// </summary>
    public class indexof : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public indexof(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string", "int" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            string text = ((string)parameters[0]);
            // Null text or a null search string yields -1, the same as not found.
            if (text == null) return -1;
            string otherString = (string)parameters[1];
            if (otherString == null) return -1;
            int startIndex = 0;

            if (parameters.Length > 2 && parameters[2] != null)
            {
                startIndex = (int)parameters[2];
                // Only a negative start index throws; a start past the end is handled below.
                if (startIndex < 0) throw new Exception("Start index must not be a negative number in IndexOf");
            }

            // A start equal to the length is passed on, where an empty search string returns that
            // length and any other returns -1. Beyond the length, -1 is returned instead of an
            // exception.
            if (startIndex > text.Length)
            {
                return -1;
            }
            else
            {
                // This overload compares with the current culture, not ordinally.
                return text.IndexOf(otherString, startIndex);
            }
        }
    }

}
