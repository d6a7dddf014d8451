using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Distinct function
    /// </summary>
    public class distinct : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public distinct(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 1, new string[] { "dataset" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            DataSet ds = (DataSet)parameters[0];
            // A null dataset is not handled, so a null argument throws here.
            return ds.distinct();
         }
    }
}
