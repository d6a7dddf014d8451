/*
 * Converts any value to text through SELVANOWebServicesExtensionsContext.presentObjectAsString.
 * The date-time format passed along is the second argument, or XML_DATEFORMAT when that argument
 * is absent or null. If the conversion throws and a third argument was supplied, that string is
 * returned instead; otherwise a general error is raised.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Makes any value as a string
     * Optional parameter if formatting fails.
     */ 
    public class presentobjectasstring : ExpressionFunctionBase
    {
        public presentobjectasstring(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "object", "string", "string" }, false)
        { }

        public override object evaluate()
        {
            object value = parameters[0];
            string dateTimeFormat = SELVANOWebServicesExtensionsContext.XML_DATEFORMAT;
            if (parameters.Length > 1 && parameters[1] != null)
            {
                dateTimeFormat = (string)parameters[1];
            }
            string ifFailed = "";
            if (parameters.Length > 2 && parameters[2] != null)
            {
                ifFailed = (string)parameters[2];
            }

            try
            {
                return SELVANOWebServicesExtensionsContext.presentObjectAsString(value, dateTimeFormat);
            }
            catch (Exception e)
            {
                // This test repeats the one that set ifFailed, so an explicit empty-string
                // fallback is honoured while a missing fallback leads to the throw below.
                if (parameters.Length > 2 && parameters[2] != null)
                {
                    return ifFailed;
                }
                throw new Exception("Error in presenting object as string");
            }
        }
    }
}
