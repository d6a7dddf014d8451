/*
 * Builds a new dataset holding every input column plus one computed column. It evaluates a string
 * expression once per input row through the context's expression engine. Each row gets its own
 * argument dictionary: a copy of the caller's context arguments, the zero-based row index under
 * rowordernumber, and the row's values. Values are bound either by plain column name or, in
 * row-aware mode, with _previous, _current and _next suffixes. The input dataset is not modified;
 * each row is copied into a fresh array one slot longer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class addcolumn : ExpressionFunctionBase
    {
        public addcolumn(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, new string[] { "dataset", "string", "string", "boolean" }, false)
        {
        }
        public override object evaluate()
        {
            DataSet dataset = (DataSet)parameters[0];
            // A null dataset returns null before the column name is checked, so an empty name with
            // a null dataset does not throw.
            if (dataset == null) return null;
            List<string> newColumns = new List<string>(dataset.getColumns());
            string newColumnName = (string)parameters[1];
            string expression = (string)parameters[2];
            bool isRowAware = false;
            // The fourth argument is optional; when it is absent or null, values are bound by
            // plain column name.
            if (parameters.Length > 3 && parameters[3] != null) isRowAware = (bool)parameters[3];
            if (string.IsNullOrEmpty(newColumnName)) throw new Exception("Column name is not allowed to be empty in AddColumn");
            // getColumnNumber gives -1 for an unknown name, and any other result means the name
            // clashes with an existing column.
            if (dataset.getColumnNumber(newColumnName) > -1) throw new Exception("Dataset already contains column \"" + newColumnName + "\"");
            newColumns.Add(newColumnName);
            DataSet result = new DataSet(newColumns.ToArray());
            for (int i = 0; i < dataset.rowsCount(); i++)
            {
                object[] row = dataset.getRow(i).getData();
                object[] newRow = new object[newColumns.Count];
                // The first row.Length slots keep the original values, and the last slot, index
                // row.Length, receives the expression result below.
                row.CopyTo(newRow, 0);
                Dictionary<string, object> rowContextArgs = new Dictionary<string, object>();
                foreach (string key in contextArguments.Keys)
                {
                    rowContextArgs[key] = contextArguments[key];
                }
                // It is written after the copied context arguments, so it replaces any caller
                // value of the same name.
                rowContextArgs["rowordernumber"] = i;
                // Previous values come from the result dataset, so they include the computed
                // column of the row before, while next values come from the input and have no
                // computed column. For columns a and b and new column c, row 2 sees a_previous,
                // b_previous, c_previous, a_current, b_current, a_next and b_next.
                if (isRowAware)
                {
                    if (i == 0)
                    {
                        // On the first row every previous key, the new column's included, is bound
                        // to null so the keys still exist.
                        for (int j = 0; j < result.getColumns().Length; j++)
                        {
                            rowContextArgs[result.getColumnName(j) + "_previous"] = null;
                        }
                    }
                    else
                    {
                        object[] previousRow = result.getRow(i - 1).getData();
                        for (int j = 0; j < previousRow.Length; j++)
                        {
                            rowContextArgs[result.getColumnName(j) + "_previous"] = previousRow[j];
                        }
                    }
                    for (int j = 0; j < row.Length; j++)
                    {
                        rowContextArgs[dataset.getColumnName(j) + "_current"] = row[j];
                    }
                    // On the last row the next keys are null; result column names match the input
                    // names because result keeps the input columns first in the same order.
                    if (i == dataset.rowsCount() - 1)
                    {
                        for (int j = 0; j < dataset.getColumns().Length; j++)
                        {
                            rowContextArgs[result.getColumnName(j) + "_next"] = null;
                        }
                    }
                    else
                    {
                        object[] nextRow = dataset.getRow(i + 1).getData();
                        for (int j = 0; j < nextRow.Length; j++)
                        {
                            rowContextArgs[dataset.getColumnName(j) + "_next"] = nextRow[j];
                        }
                    }

                }
                else
                {
                    for (int j = 0; j < row.Length; j++)
                    {
                        rowContextArgs[dataset.getColumnName(j)] = row[j];
                    }
                }
                try
                {
                    newRow[row.Length] = context.getExpressionEngine().evaluateExpressionAsObject(expression, rowContextArgs);
                }
                catch (Exception e)
                {
                    // The reported row number is the zero-based index i.
                    throw new Exception("Evaluating expression \"" + expression + "\" failed. Row number is " + i + ". This error occured in AddColumn function.", e);
                }
                result.addRow(newRow);
            }
            return result;
        }
    }


}
