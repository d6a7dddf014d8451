using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns day part of the datetime object
    /// </summary>
    public class getday : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public getday(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "datetime" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var date = parameters[0];
            // A null date yields null.
            if (date == null) return null;
            // Day of month, 1 to 31, in the value's own Kind; no time zone conversion happens.
            return ((DateTime)date).Day;
        }
    }

}
