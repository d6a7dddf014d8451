using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// WsSessionId function
    /// </summary>
    public class wssessionid : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public wssessionid(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0, new string[] {  }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            // Without a context or web service client, "" is returned instead of throwing.
            if (context != null && context.getWebServicesClient() != null)
            {
                String sessionId = context.getWebServicesClient().getWebServiceSessionId();
                // A null session id becomes "", so callers always receive a string.
                if (sessionId == null) sessionId = "";
                return sessionId;
            }
            else
                return "";
        }
    }
}
