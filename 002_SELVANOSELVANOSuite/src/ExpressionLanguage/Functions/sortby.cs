using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// SortBy function
    /// </summary>
    public class sortby : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public sortby(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "dataset", "string" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            DataSet ds = (DataSet)parameters[0];
            // A null dataset gives null.
            if (ds == null) return null;

            // The column name is passed to the comparer as is, with no null or existence check
            // here.
            string colname = (string)parameters[1];

            DatasetComparer dc = new DatasetComparer(colname);
            // Sorting a copy leaves the caller's dataset unchanged.
            DataSet res = ds.copy();
            res.sort(dc);

            return res;
        }
    }
}
