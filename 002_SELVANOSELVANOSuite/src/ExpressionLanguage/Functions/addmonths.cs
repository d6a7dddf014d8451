using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Adds AddMonths method of datetime object
    /// </summary>
    public class addmonths : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public addmonths(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "datetime", "int" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var date = parameters[0];
            // A null date yields null.
            if (date == null) return null;
            DateTime dt = (DateTime)date;
            var month = (int)parameters[1];
            // The day is clamped to the target month's length: day 31 of January plus one month
            // lands on the 28th or 29th of February. Negative values move backwards.
            return dt.AddMonths(month);
        }
    }

}
