/*
 * Builds a new dataset holding every column of the input except the named ones and copies each row
 * into it in the original order. A null dataset gives null, and a null or empty list of names
 * throws. Names not found among the columns are ignored, and List.Remove drops only the first
 * match of each name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class removecolumns : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public removecolumns(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "dataset", "object[]" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            DataSet ds = (DataSet)parameters[0];
            if (ds == null) return null;
            // The kept names stay in the dataset's original column order, which the copy loop
            // below relies on.
            List<string> columns = new List<string>(ds.getColumns());
            string[] cols = convertObjectArrayToStringArray((object[])parameters[1]);
            if (cols == null || cols.Length == 0) throw new Exception("Column names is not allowed to be null or an empty array in RemoveColumn");

            foreach (string s in cols)
                columns.Remove(s);

            var newds = new DataSet(columns.ToArray());
            for (int i = 0 ; i < ds.rowsCount() ; i++)
            {
                var row = ds.getRow(i).getData();
                object[] newrow = new object[columns.Count];

                int i2 = 0;
                // A second index walks the kept list while j walks the original columns. For
                // columns a,b,c with b removed, j=0 matches a into newrow[0], j=1 (b) does not
                // match c, and j=2 matches c into newrow[1].
                for (int j = 0 ; j < ds.columnsCount() ; j++)
                {
                    if (i2 < columns.Count && columns[i2] == ds.getColumnName(j))
                    {
                        newrow[i2] = ds.getCell(j, i);
                        i2++;
                    }
                }

                newds.addRow(newrow);
            }
            return newds;
        }
    }
}
