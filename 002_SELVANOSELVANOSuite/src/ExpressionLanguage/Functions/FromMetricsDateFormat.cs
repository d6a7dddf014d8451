/*
 * Turns a day count measured from the start of 1900 in UTC into a DateTime, with fractional days
 * becoming the time of day.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class frommetricsdateformat : ExpressionFunctionBase
    {
        public frommetricsdateformat(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments): 
            base(args, context, contextArguments, 1, new string[]{"object"}, false)
        {
        }

        public override object evaluate()
        {
            double daysSince1900 = Convert.ToDouble(parameters[0]);
            DateTime day1900 = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return day1900.AddDays(daysSince1900);
        }
    }
}
