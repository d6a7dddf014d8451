/*
 * Builds a UTC DateTime from seven arguments, year through millisecond, converting each one to int
 * before calling the DateTime constructor.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Returns new datetime with given value in UTC time.
     */ 
    public class newdatetime : ExpressionFunctionBase
    {
        public newdatetime(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 7, new string[] { "int", "int", "int", "int", "int", "int", "int" }, false)
        { }

        public override object evaluate()
        {
            // Convert.ToInt32 accepts any convertible value and rounds fractions, so 2.6 becomes 3
            // and 2.5 becomes 2.
            int year = Convert.ToInt32(parameters[0]);
            int month = Convert.ToInt32(parameters[1]);
            int day = Convert.ToInt32(parameters[2]);
            int hour = Convert.ToInt32(parameters[3]);
            int minute = Convert.ToInt32(parameters[4]);
            int second = Convert.ToInt32(parameters[5]);
            int millisecond = Convert.ToInt32(parameters[6]);

            // Out-of-range parts such as month 13 or 30 February make this constructor throw, and
            // nothing here catches it.
            return new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc);
        }
    }
}
