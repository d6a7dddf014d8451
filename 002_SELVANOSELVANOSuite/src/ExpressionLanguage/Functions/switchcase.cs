using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// SwitchCase function
    /// </summary>
    public class switchcase : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public switchcase(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "object", "object", "object", "object" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            // The arguments must be an even number: value, case/result pairs, then a default; an
            // odd count throws.
            if (parameters.Length % 2 == 1)
                throw new Exception("Number of parameters don't match - it must be an equal number (4, 6, 8, ...)");

            object condition = parameters[0];
            object defvalue = parameters[parameters.Length - 1];

            // Cases are tried in order and the first equal one wins; comparison uses
            // compareObjects.
            for (int i = 1; i < parameters.Length - 1; i += 2)
            {
                // Example: (2, 1, "a", 2, "b", "z") returns "b"; a value matching no case returns
                // "z".
                if (SELVANOWebServicesExtensionsContext.compareObjects(condition, parameters[i]) == 0)
                {
                    return parameters[i + 1];
                }
            }

            return defvalue;
        }
    }
}
