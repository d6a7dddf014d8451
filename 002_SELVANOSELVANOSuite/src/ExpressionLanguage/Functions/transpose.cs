/*
 * Turns a dataset's columns into rows. With no header column name, the result gets a "headers"
 * column holding the original column names, plus generated columns numbered column_1 to column_n,
 * one per original row. With a header column name, that column's string values become the new
 * column names, and the column itself is left out of the rows. A null dataset gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class transpose : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public transpose(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "dataset", "string" }, false) { }
        
        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            DataSet ds = (DataSet)parameters[0];
            if (ds == null) return null;

            string headerColumnName = (string)parameters[1];

            if (String.IsNullOrEmpty(headerColumnName))
            {
                // No column names. Create column names for transposed matrix

                string[] colnames = new string[ds.rowsCount() + 1];
                // Columns a and b with three rows give columns headers, column_1, column_2,
                // column_3 and the rows (a, a0, a1, a2) and (b, b0, b1, b2).
                colnames[0] = "headers";
                for (int i = 1; i < colnames.Length; i++)
                {
                    // Numbering starts at 1 because index 0 holds the headers column.
                    colnames[i] = "column_" + i;
                }
                DataSet trans = new DataSet(colnames);

                for (int i = 0; i < ds.columnsCount(); i++)
                {
                    object[] trrow = new object[ds.rowsCount() + 1];
                    trrow[0] = ds.getColumnName(i);
                    for (int j=0; j<ds.rowsCount(); j++)
                    {
                        // getCell takes the column index first and the row index second, so row j
                        // of the source becomes position j+1 here.
                        trrow[j + 1] = ds.getCell(i, j);
                    }
                    trans.addRow(trrow);
                }
                return trans;
            }

            // Each original row supplies one new column name.
            string[] colnames2 = new string[ds.rowsCount()];
            int headerColumnIndex = ds.getColumnNumber(headerColumnName);
            // A result of -1 from getColumnNumber means the name was not found.
            if (headerColumnIndex == -1) throw new Exception("Column with name \"" + headerColumnName + " \"not found in the dataset");

            for (int i = 0; i < colnames2.Length; i++)
            {
                object header = ds.getCell(headerColumnIndex, i);
                // A null cell also fails the string test, so a null in the header column throws.
                if (!(header is String)) throw new Exception("Dataset contains data that cannot be converted to string. Column defined for transposed matrix headers must be strings.");
                colnames2[i] = (string)header;
            }
            DataSet transposed = new DataSet(colnames2);

            for (int i = 0; i < ds.columnsCount(); i++)
            {
                // Columns name, x and y with name values p and q give columns p and q and two
                // rows, one with x's values and one with y's values.
                if (i == headerColumnIndex)     // Skip the column defined as headers
                    continue;
                // The result has one row fewer than the source has columns, and each row has one
                // value per source row.
                object[] trrow = new object[ds.rowsCount()];
                for (int j = 0; j < ds.rowsCount(); j++)
                {
                    trrow[j] = ds.getCell(i, j);
                }
                transposed.addRow(trrow);
            }
            return transposed;
        }
    }
}
