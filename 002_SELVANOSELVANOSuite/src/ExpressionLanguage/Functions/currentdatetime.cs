using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns curent datetime in UTC
    /// </summary>
    public class currentdatetime : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public currentdatetime(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            // The value has Kind Utc, so DateToString with the local flag converts it to the
            // server's time zone.
            return DateTime.UtcNow;
        }
    }

}
