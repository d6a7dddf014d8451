/*
 * Formats a numeric argument with a .NET format string and returns the text, or returns an
 * optional third argument when formatting fails. The value must be a boxed double, float, decimal,
 * short, int or long. Any other type, including null, lands in the catch block. Without a fallback
 * string, the failure is raised as a general error.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Used to make string from any numeric value with desired format and culture.
     * Optional parameter if formatting fails.
     */ 
    public class numbertostring : ExpressionFunctionBase
    {
        public numbertostring(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "object", "string", "string" }, false)
        { }

        public override object evaluate()
        {
            object value = parameters[0];
            string format = (string)parameters[1];
            // ifFailed is returned only when the third argument is present and non-null, so this
            // empty default is never returned by itself.
            string ifFailed = "";
            if (parameters.Length > 2 && parameters[2] != null)
            {
                ifFailed = (string)parameters[2];
            }

            try
            {
                if (value is double)
                {
                    // No culture is passed, so separators follow the current thread culture:
                    // 1234.5 with "N1" can give "1,234.5" or "1 234,5".
                    return ((double)value).ToString(format);
                }
                else if (value is float)
                {
                    return ((float)value).ToString(format);
                }
                else if (value is decimal)
                {
                    return ((decimal)value).ToString(format);
                }
                else if (value is short)
                {
                    return ((short)value).ToString(format);
                }
                else if (value is int)
                {
                    return ((int)value).ToString(format);
                }
                else if (value is long)
                {
                    return ((long)value).ToString(format);
                }
                else
                {
                    // Only the six listed types match exactly, so a byte or a uint also ends up
                    // here.
                    throw new Exception("Parameter type is \"" + value.GetType().Name + "\" which is not numerical type");
                }
            }
            catch (Exception e)
            {
                if (parameters.Length > 2 && parameters[2] != null)
                {
                    return ifFailed;
                }
                throw new Exception("Error in formatting number to string");
            }
        }
    }
}
