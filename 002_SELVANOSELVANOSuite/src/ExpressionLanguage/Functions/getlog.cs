using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns log for an object. The log from the objects that have been handled within the current web service request (export, import, initiate workflow, etc) are collected to the user with this function.
    /// </summary>
    public class getlog : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public getlog(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            // Null passes the type check, since nulls are not checked, and reaches the logger as
            // is.
            string path = (string)parameters[0];
            // The path is forwarded unchanged; lookup rules belong to the logger.
            return context.getLogger().getLog(path);
        }
    }

}
