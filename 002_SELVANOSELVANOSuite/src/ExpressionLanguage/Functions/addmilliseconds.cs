using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Adds AddMilliseconds method of datetime object
    /// </summary>
    public class addmilliseconds : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public addmilliseconds(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "datetime", "double" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            // A null date yields null before the second argument is read.
            var date = parameters[0];
            if (date == null) return null;
            DateTime dt = (DateTime)date;
            var milliseconds = (double)parameters[1];
            // In .NET Framework the value is rounded to whole milliseconds; a result outside the
            // DateTime range throws ArgumentOutOfRangeException.
            return dt.AddMilliseconds(milliseconds);
        }
    }

}
