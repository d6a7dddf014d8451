using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns ticks of the the datetime object
    /// </summary>
    public class getticks : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public getticks(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "datetime" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var date = parameters[0];
            // A null date yields null.
            if (date == null) return null;
            // Ticks count 100-nanosecond intervals and exclude Kind, so equal ticks can denote
            // different instants. The result is a long.
            return ((DateTime)date).Ticks;
        }
    }

}
