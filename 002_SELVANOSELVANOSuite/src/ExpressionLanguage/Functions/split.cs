/*
 * Expands each row of a dataset into one row per element of an array computed from that row,
 * adding the element in a new last column. The expression sees the row's cells as variables by
 * column name. Example: a row with a = 1 and an expression giving [x, y] yields rows (1, x) and
 * (1, y).
 */
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class split : ExpressionFunctionBase
  {
    public split(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "dataset", "string", "string" }) {}
    public override object evaluate()
    {
      var input = (DataSet)parameters[0];

      // A null dataset gives null without checking the other arguments.
      if (input == null)
        return null;

      var columnName = (string)parameters[1];
      if (string.IsNullOrEmpty(columnName))
        throw new Exception("Column name is not allowed to be empty in Split");

      var splitExpression = (string)parameters[2];
      if (string.IsNullOrEmpty(splitExpression))
        throw new Exception("Split expression is not allowed to be empty in Split");

      // The new column is appended after all input columns, matching the index used at newRow
      // below.
      var resultColumns = new List<string>(input.getColumns());
      resultColumns.Add(columnName);
      var output = new DataSet(resultColumns.ToArray());

      for (var r = 0; r < input.rowsCount(); r++)
      {
        var inputRow = input.getRow(r).getData();
        var inputRowDictionary = new Dictionary<string, object>();
        for (var inputCellIndex = 0; inputCellIndex < inputRow.Length; inputCellIndex++)
          inputRowDictionary.Add(input.getColumnName(inputCellIndex), inputRow[inputCellIndex]);
          
        var result = context.getExpressionEngine().evaluateExpressionAsObject(splitExpression, inputRowDictionary);

        // A null result drops the row from the output, and so does an empty array.
        if (result == null)
          continue;

        // A non-array result throws, naming the expression.
        if (!result.GetType().IsArray)
          throw new Exception("Split expression \"" + splitExpression + "\" was not evaluated to array");

        var resultArray = (object[])result;
        for (var resultCellIndex = 0; resultCellIndex < resultArray.Length; resultCellIndex++)
        {
          var newRow = new object[input.columnsCount() + 1];
          for (var inputCellIndex = 0; inputCellIndex < inputRow.Length; inputCellIndex++)
            newRow[inputCellIndex] = inputRow[inputCellIndex];

          newRow[input.columnsCount()] = resultArray[resultCellIndex];
          output.addRow(newRow);
        }
      }
      
      return output;
    }
  }
}
