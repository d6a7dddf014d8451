/*
 * Builds a TimeSpan from days plus optional hours, minutes, seconds and milliseconds, each of
 * which defaults to 0 when absent or null.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Returns TimeSpan with the given value
     */ 
    public class timespan : ExpressionFunctionBase
    {
        public timespan(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "int", "int", "int", "int", "int" }, false)
        { }

        public override object evaluate()
        {
            // These (int) casts are unboxings, so each argument must arrive as a boxed int; a long
            // or a double throws InvalidCastException.
            int days = (int)parameters[0];
            int hours = 0;
            int minutes = 0;
            int seconds = 0;
            int milliseconds = 0;
            
            if (parameters.Length > 1 && parameters[1] != null)
            {
                hours = (int)parameters[1];
            }
            
            if (parameters.Length > 2 && parameters[2] != null)
            {
                minutes = (int)parameters[2];
            }
            
            if (parameters.Length > 3 && parameters[3] != null)
            {
                seconds = (int)parameters[3];
            }
            
            if (parameters.Length > 4 && parameters[4] != null)
            {
                milliseconds = (int)parameters[4];
            }

            // Parts are not held to their usual ranges: timespan(1, 25) gives 2 days 1 hour, and
            // negative values subtract.
            return new TimeSpan(days, hours, minutes, seconds, milliseconds);
        }
    }
}
