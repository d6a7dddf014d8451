/*
 * Replaces every occurrence of one substring with another using String.Replace, which compares
 * ordinally and case-sensitively. A null or empty input, or a null search or replacement string,
 * returns the input untouched.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Replaces all strings with given input
     */
    public class replace : ExpressionFunctionBase
    {
        public replace(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, new string[] { "string", "string", "string" }, false)
        { }

        public override object evaluate()
        {
            string value = (string)parameters[0];
            // Checking nulls and empty
            if (string.IsNullOrEmpty(value))
                return value;

            string find = (string)parameters[1];
            if (find == null)
                return value;

            string replace = (string)parameters[2];
            if (replace == null)
                return value;

            // Only a null find string is screened above, so an empty find string makes
            // String.Replace throw ArgumentException.
            return value.Replace(find, replace);
        }
    }
}
