using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Where function
    /// </summary>
    public class where : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public where(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "dataset", "string" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            DataSet ds = (DataSet)parameters[0];
            // A null dataset gives null.
            if (ds == null) return null;

            string expr = (string)parameters[1];

            DataSet res = new DataSet(ds.getColumns());
            for(int i=0; i<ds.rowsCount(); i++)
            {
                DataSetRow row = ds.getRow(i);
                Dictionary<string, Object> vars = new Dictionary<string,object>();

                // Get locally defined helper functions

                if (contextArguments != null)
                {
                    // Context arguments are copied first, so a column with the same name replaces
                    // them in the row variables.
                    foreach (String key in contextArguments.Keys)
                    {
                        vars[key] = contextArguments[key];
                    }
                }

                for (int j = 0; j < ds.columnsCount(); j++)
                {
                    vars[ds.getColumnName(j)] = row.getCell(j);
                }
                // The expression is evaluated once per row; matching rows are copied to the result
                // in their original order.
                if (context.getExpressionEngine().evaluateExpressionAsBoolean(expr, vars))
                {
                    ds.getRow(i).copyRow(res);
                }
            } // eo for

            return res;
        }
    }
}
