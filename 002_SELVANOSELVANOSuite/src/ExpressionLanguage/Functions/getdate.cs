using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns date part of the datetime object
    /// </summary>
    public class getdate : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public getdate(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "datetime" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var date = parameters[0];
            // A null date yields null.
            if (date == null) return null;
            DateTime dt = (DateTime)date;
            // The time of day is set to midnight; Kind is preserved, so a UTC value stays UTC.
            return dt.Date;
        }
    }

}
