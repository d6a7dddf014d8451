/*
 * Inner-joins two DataSet values on one column from each side, returning a new DataSet whose
 * columns are all left columns followed by all right columns. Right rows are indexed by their join
 * value first, then each left row is looked up in that index and, on a match, merged with that
 * right row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Inner joins two datasets based on the equal column name parameters given.
    /// </summary>
    public class innerjoinequals : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public innerjoinequals(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 4, new string[] { "dataset", "dataset", "string", "string" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var leftDataset = (DataSet)parameters[0];
            var rightDataset = (DataSet)parameters[1];
            // A null dataset on either side yields null, not an empty dataset.
            if (leftDataset == null || rightDataset == null) return null;
            var leftColumnName = (string)parameters[2];
            if (String.IsNullOrEmpty(leftColumnName)) throw new Exception("Left column name is empty");
            var rightColumnName = (string)parameters[3];
            if (String.IsNullOrEmpty(rightColumnName)) throw new Exception("Right column name is empty");

            List<string> allColumns = new List<string>(leftDataset.getColumns());
            allColumns.AddRange(rightDataset.getColumns());
            // The merged header list may hold no repeated name, so even the two join columns need
            // different names.
            if (allColumns.Distinct().Count() < allColumns.Count()) throw new Exception("Datasets contains same columns in InnerJoin. Columns: " + String.Join(", ", allColumns.ToArray()));

            Dictionary<object, DataSetRow> dict = new Dictionary<object, DataSetRow>();
            // Both join columns are located before any row is read; a -1 from getColumnNumber is
            // treated as not found.
            int rightColumnIndex = rightDataset.getColumnNumber(rightColumnName);
            if (rightColumnIndex == -1) throw new Exception("Right column \"" + rightColumnName + "\" is not found");
            int leftColumnIndex = leftDataset.getColumnNumber(leftColumnName);
            if (leftColumnIndex == -1) throw new Exception("Left column \"" + leftColumnName + "\" is not found");

            // Each right join value becomes a dictionary key: a repeated or null value makes Add
            // throw, and matching uses boxed equality, so an int 2 does not match a long 2.
            for (int i = 0; i < rightDataset.rowsCount(); i++)
            {
                var cell = rightDataset.getCell(rightColumnIndex, i);
                dict.Add(cell, rightDataset.getRow(i));
            }

            var dataSet = new DataSet(allColumns.ToArray());
            // Left row order is kept, and left rows without a match (a null join value included)
            // are dropped. Example: left
            // Id,Name with (1,"a"),(2,"b") joined to right RefId,Score with (2,9) gives
            // Id,Name,RefId,Score with (2,"b",2,9).
            for (int i = 0; i < leftDataset.rowsCount(); i++)
            {
                var cell = leftDataset.getCell(leftColumnIndex, i);
                if (cell != null && dict.ContainsKey(cell))
                {
                    object[] newValues = new object[leftDataset.columnsCount() + rightDataset.columnsCount()];
                    for (int j = 0; j < leftDataset.columnsCount(); j++)
                    {
                        newValues[j] = leftDataset.getCell(j, i);
                    }
                    var rightRow = dict[cell];
                    // Right cells go after the left ones, shifted by the left column count; with
                    // two left columns, right cell 0 lands at index 2.
                    for (int j = 0; j < rightRow.getData().Length; j++)
                    {
                        newValues[j + leftDataset.columnsCount()] = rightRow.getCell(j);
                    }
                    dataSet.addRow(newValues);
                }
            }
            return dataSet;
        }
    }

}
