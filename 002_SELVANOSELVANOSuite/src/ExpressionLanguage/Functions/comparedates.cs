using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Compares two dates
    /// </summary>
    public class comparedates : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public comparedates(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "datetime", "datetime" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var date1 = parameters[0];
            // Either date being null yields null rather than a number.
            if (date1 == null) return null;
            DateTime dt1 = (DateTime)date1;
            var date2 = parameters[1];
            if (date2 == null) return null;
            DateTime dt2 = (DateTime)date2;
            // Compares ticks only and ignores Kind, so a UTC and a local value with the same clock
            // reading compare equal. The result is negative, zero or positive.
            return dt1.CompareTo(dt2);
        }
    }

}
