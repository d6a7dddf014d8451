/*
 * Inner-joins two datasets by evaluating a boolean expression for each pair of rows and emitting
 * the combined row when it is true. The expression sees the columns of both rows as variables by
 * name, and output columns are the left columns followed by the right ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class innerjoin : ExpressionFunctionBase
  {
    public innerjoin(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "DataSet", "DataSet", "String" }) {}          
          
    public override object evaluate()
    {
      var dataset1 = (DataSet)parameters[0];
      var dataset2 = (DataSet)parameters[1];
      // Unlike a full outer join, a missing dataset on either side yields null, not the other
      // dataset.
      if (dataset1 == null || dataset2 == null)
        return null;

      var expression = (string)parameters[2];

      var outputColumns = new List<string>(dataset1.getColumns());
      outputColumns.AddRange(dataset2.getColumns());
      // Column names must be unique across both datasets, because they become keys in one output
      // dataset and in one variable dictionary.
      if (outputColumns.Distinct().Count() < outputColumns.Count())
        throw new Exception("Datasets contains same columns in InnerJoin. Columns: " + string.Join(", ", outputColumns.ToArray()));
      
      var output = new DataSet(outputColumns.ToArray());

      for (int d1Index = 0; d1Index < dataset1.rowsCount(); d1Index++)
      {
        for (int d2Index = 0; d2Index < dataset2.rowsCount(); d2Index++)
        {
          // The variable dictionary is rebuilt for each pair, so with 3 left rows and 4 right rows
          // the expression is evaluated 12 times.
          var parameters = new Dictionary<string, object>();
          // add dataset1
          for (int d1ColumnIndex = 0; d1ColumnIndex < dataset1.columnsCount(); d1ColumnIndex++)
          {
            parameters.Add(dataset1.getColumnName(d1ColumnIndex), dataset1.getCell(d1ColumnIndex, d1Index));
          }
          // add dataset2
          for (int d2ColumnIndex = 0; d2ColumnIndex < dataset2.columnsCount(); d2ColumnIndex++)
          {
            parameters.Add(dataset2.getColumnName(d2ColumnIndex), dataset2.getCell(d2ColumnIndex, d2Index));
          }

          // if criteria matches, copy row
          if (context.getExpressionEngine().evaluateExpressionAsBoolean(expression, parameters))
          {
            var row = new object[dataset1.columnsCount() + dataset2.columnsCount()];

            // copy dataset1
            for (int d1ColumnIndex = 0; d1ColumnIndex < dataset1.columnsCount(); d1ColumnIndex++)
            {
              row[d1ColumnIndex] = dataset1.getCell(d1ColumnIndex, d1Index);
            }
            // add dataset2
            for (int d2ColumnIndex = 0; d2ColumnIndex < dataset2.columnsCount(); d2ColumnIndex++)
            {
              row[d2ColumnIndex + dataset1.columnsCount()] = dataset2.getCell(d2ColumnIndex, d2Index);
            }
            // Output rows come in left-major order: all matches of left row 0 first, each in
            // right-row order, then left row 1, and so on.
            output.addRow(row);
          }
        }
      }
      return output;
    }
  }
}
