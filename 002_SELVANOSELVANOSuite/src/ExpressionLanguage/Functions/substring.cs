using SELVANO.SELVANOSuite.WebServicesExtensions;
using NCalc;
using System.Collections;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Substring of given string. With one parameter from index to end or with two parameters a string containing length at index.  
    */ 
    public class substring : ExpressionFunctionBase
    {
        /// <summary>
        /// Two arguments are required, the string and the start index; the length is optional.
        /// </summary>
        public substring(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "string", "int", "int" }, false)
        { }

        public override object evaluate()
        {
            string value = (string)parameters[0];
            if (string.IsNullOrEmpty(value))
                return value;

            int index = (int)parameters[1];
            // A start at or past the end gives an empty string; a negative index still throws.
            if (!(value.Length > index))
                return "";

            // The base pads a missing length with null, so the two-argument form reads null here.
            if (parameters[2] == null)
            {
                return value.Substring(index);
            }

            int count = (int)parameters[2];
            // An over-long count is clamped: "abc" from 1 with count 5 gives "bc".
            if (value.Length < (index + count))
                return value.Substring(index);

            return value.Substring(index, count);
        }
    }
}
