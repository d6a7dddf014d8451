/*
 * Builds a right outer join of two datasets, using a boolean expression that the context's
 * expression engine evaluates for each pair of rows. Every left row is tested against every right
 * row with all column values as named variables. A matching pair yields a row of left columns
 * followed by right columns. Right rows that matched nothing are then appended with nulls in the
 * left columns. When one input is null, the other is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Right (outer) join function
    /// </summary>
    public class rightjoin : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public rightjoin(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "DataSet", "DataSet", "string" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            DataSet dataset1 = (DataSet)parameters[0];
            DataSet dataset2 = (DataSet)parameters[1];
            // When both inputs are null this returns null.
            if (dataset1 == null) return dataset2;
            if (dataset2 == null) return dataset1;

            string expr = (string)parameters[2];
            if (String.IsNullOrEmpty(expr)) throw new Exception("Expression is empty in LeftJoin/RightJoin");

            List<string> columnnames = new List<string>(dataset1.getColumns());
            columnnames.AddRange(dataset2.getColumns());
            // Column names must be unique across both datasets because they serve as result
            // columns and as expression variable names. Left (id, name) with right (id, city)
            // throws.
            if (columnnames.Distinct().Count() < columnnames.Count())
                throw new Exception("Datasets contains same columns in LeftJoin/RightJoin. Columns: " + string.Join(", ", columnnames.ToArray()));

            DataSet res = new DataSet(columnnames.ToArray());
            // rightrows[j] records whether right row j matched any left row. It lives outside the
            // nested loops so the second pass can find the rows that never matched.
            bool[] rightrows = new bool[dataset2.rowsCount()];

            for (int i = 0; i < dataset1.rowsCount(); i++)
            {
                for (int j = 0; j < dataset2.rowsCount(); j++)
                {
                    // The variable map is rebuilt for each pair, so there are rows1 × rows2
                    // evaluations; 100 left rows and 50 right rows mean 5000.
                    Dictionary<string, Object> vars = new Dictionary<string, Object>();
                    for (int l = 0; l < dataset1.columnsCount(); l++)
                    {
                        vars.Add(dataset1.getColumnName(l), dataset1.getCell(l, i));
                    }
                    for (int l = 0; l < dataset2.columnsCount(); l++)
                    {
                        vars.Add(dataset2.getColumnName(l), dataset2.getCell(l, j));
                    }
                    // A right row that matches several left rows is output once per match.
                    if (context.getExpressionEngine().evaluateExpressionAsBoolean(expr, vars))
                    {
                        // Right values start at an offset equal to the left column count; with 2
                        // left and 3 right columns they fill positions 2 to 4.
                        object[] newrow = new object[dataset1.columnsCount() + dataset2.columnsCount()];
                        for (int l = 0; l < dataset1.columnsCount(); l++)
                        {
                            newrow[l] = dataset1.getCell(l, i);
                        }
                        for (int l = 0; l < dataset2.columnsCount(); l++)
                        {
                            newrow[l + dataset1.columnsCount()] = dataset2.getCell(l, j);
                        }
                        res.addRow(newrow);
                        rightrows[j] = true;
                    }
                }
            }

            // If only r0 of right rows r0 and r1 matched, one extra row follows with nulls and
            // r1's values. An empty left dataset makes every right row appear this way.
            for (int j = 0; j < dataset2.rowsCount(); j++)
            {
                if (!rightrows[j])
                {
                    object[] newrow = new object[dataset1.columnsCount() + dataset2.columnsCount()];
                    for (int l = 0; l < dataset1.columnsCount(); l++)
                    {
                        newrow[l] = null;   // All values from the left row returned as null
                    }
                    for (int l = 0; l < dataset2.columnsCount(); l++)
                    {
                        newrow[l + dataset1.columnsCount()] = dataset2.getCell(l, j);
                    }
                    res.addRow(newrow);
                }
            }

            return res;
        }
    }
}
