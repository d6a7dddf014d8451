using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Adds AddTimespan method of datetime object
    /// </summary>
    public class addtimespan : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public addtimespan(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "datetime", "timespan" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var date = parameters[0];
            // A null date yields null.
            if (date == null) return null;
            DateTime dt = (DateTime)date;
            var timespan = parameters[1];
            // A null span leaves the date unchanged rather than failing.
            if (timespan == null) return dt;
            TimeSpan span = (TimeSpan)timespan;
            // Negative spans move the date backwards; leaving the DateTime range throws
            // ArgumentOutOfRangeException.
            return dt.Add(span);
        }
    }

}
