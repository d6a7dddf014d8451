/*
 * Asks the web services client held by the context for a portal URL for an object path, passing
 * along a mode and a chart type.
 */
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Gets a portal URL
    /// </summary>
    public class getportalurl : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public getportalurl(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "string", "string", "string" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            String objectPath = (String)parameters[0];
            // The object path is the only argument that must hold text; a null or empty path stops
            // the call with an error.
            if (String.IsNullOrEmpty(objectPath)) throw new Exception("Object must not be empty in GetPortalUrl function");
            String mode = (String)parameters[1];
            // A null mode or chart type is passed on as an empty string rather than null.
            if (mode == null) mode = "";
            String chartType = (String)parameters[2];
            if (chartType == null) chartType = "";
            return context.getWebServicesClient().getPortalUrl(objectPath, mode, chartType);
        }
    }

}
