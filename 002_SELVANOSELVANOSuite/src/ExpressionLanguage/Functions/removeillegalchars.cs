/*
 * Keeps only characters found in the allowed set and replaces every other character with an
 * optional replacement string. The replacement defaults to empty, so by default disallowed
 * characters are simply dropped. A null or empty value, or an empty allowed set, returns the value
 * unchanged.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Replaces all characters, which are not given, in a string
     */
    public class removeillegalchars : ExpressionFunctionBase
    {
        public removeillegalchars(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "string", "string", "string" }, false)
        { }

        public override object evaluate()
        {
            string value = (string)parameters[0];
            string legalCharacters = (string)parameters[1];

            // Checking nulls
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(legalCharacters))
                return value;

            string replaceString = "";
            if (parameters.Length > 2 && parameters[2] != null)
                replaceString = (string)parameters[2];

            string replacedValue = "";
            for (int i = 0; i < value.Length; i++)
            {
                // Matching is per UTF-16 char and case-sensitive: with allowed "abc" and
                // replacement "_", "aXbc!" becomes "a_bc_".
                if (legalCharacters.Contains("" + value[i]))
                {
                    replacedValue += value[i];
                }
                else
                {
                    replacedValue += replaceString;
                }
            }
            return replacedValue;
        }
    }
}
