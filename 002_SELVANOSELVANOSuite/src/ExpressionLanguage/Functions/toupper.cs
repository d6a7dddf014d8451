/*
 * Returns the upper-case form of a string, passing null and empty strings back unchanged.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Converts string to upper case
     */ 
    public class toupper : ExpressionFunctionBase
    {
        public toupper(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "string" }, false)
        { }

        public override object evaluate()
        {
            string value = (string)parameters[0];
            // Checking nulls and empty
            if (string.IsNullOrEmpty(value))
                return value;

            // ToUpper uses the current culture, so under Turkish culture "i" becomes a dotted
            // capital İ rather than "I".
            return value.ToUpper();
        }
    }
}
