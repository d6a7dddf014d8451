/*
 * Returns the lower-case form of a string, passing null and empty strings back unchanged.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Converts string to lower case
     */
    public class tolower : ExpressionFunctionBase
    {
        public tolower(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "string" }, false)
        { }

        public override object evaluate()
        {
            string value = (string)parameters[0];
            // Checking nulls and empty
            if (string.IsNullOrEmpty(value))
                return value;

            // ToLower uses the current culture, so results can differ by locale; under Turkish
            // culture "I" becomes a dotless i.
            return value.ToLower();
        }
    }
}
