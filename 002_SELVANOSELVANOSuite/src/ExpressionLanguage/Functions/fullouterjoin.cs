/*
 * Joins two datasets by evaluating a boolean expression for every pair of rows and keeping the
 * rows of both sides that found no partner. Output columns are all left columns followed by all
 * right columns. Matched pairs come first in left-major order, then unmatched left rows padded
 * with nulls, then unmatched right rows padded with nulls. Example: left rows A, B and right rows
 * X, Y where only A matches X give A+X, B+null, null+Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class fullouterjoin : ExpressionFunctionBase
  {
    public fullouterjoin(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "DataSet", "DataSet", "string" }) {}          
          
    public override object evaluate()
    {
      var dataset1 = (DataSet)parameters[0];
      var dataset2 = (DataSet)parameters[1];
      // When either side is null, the other dataset object is returned as is, and the expression
      // is not checked.
      if (dataset1 == null)
        return dataset2; // if no left dataset, return right

      if (dataset2 == null)
        return dataset1; // if no right dataset, return left

      var expression = (string)parameters[2];

      // An empty expression throws only when both datasets are present.
      if (string.IsNullOrEmpty(expression))
        throw new Exception("Expression is empty in FullOuterJoin");

      var outputColumns = new List<string>(dataset1.getColumns());
      outputColumns.AddRange(dataset2.getColumns());
      // Duplicate column names would clash in the output and in the per-pair variable dictionary,
      // so they are rejected before any row is evaluated.
      if (outputColumns.Distinct().Count() < outputColumns.Count())
        throw new Exception("Datasets contains same columns in LeftJoin/RightJoin. Columns: " + string.Join(", ", outputColumns.ToArray()));
      
      var output = new DataSet(outputColumns.ToArray());


      // These flags record whether each row matched at least once, which decides the padded rows
      // added after the pair loop.
      var leftRowsAdded = new bool[dataset1.rowsCount()];
      var rightRowsAdded = new bool[dataset2.rowsCount()];

      for (int d1Index = 0; d1Index < dataset1.rowsCount(); d1Index++)
      {
        for (int d2Index = 0; d2Index < dataset2.rowsCount(); d2Index++)
        {
          // The expression sees every column of both current rows as variables by name, and it is
          // evaluated rows1 times rows2 times.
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
            output.addRow(row);
            
            // A row may match several partners and appear in several output rows; the flag only
            // records that it matched.
            leftRowsAdded[d1Index] = true;
            rightRowsAdded[d2Index] = true;
          }
        }
      }

      // if left doesn't have a right match, add left with empty right
      for (int d1Index = 0; d1Index < dataset1.rowsCount(); d1Index++)
      {
        // Left rows that never matched are appended once, with null in every right column.
        if (!leftRowsAdded[d1Index])
        {
          var row = new object[dataset1.columnsCount() + dataset2.columnsCount()];

          // copy dataset1
          for (int d1ColumnIndex = 0; d1ColumnIndex < dataset1.columnsCount(); d1ColumnIndex++)
          {
            row[d1ColumnIndex] = dataset1.getCell(d1ColumnIndex, d1Index);
          }

          // add empty dataset2
          for (int d2ColumnIndex = 0; d2ColumnIndex < dataset2.columnsCount(); d2ColumnIndex++)
          {
            row[d2ColumnIndex + dataset1.columnsCount()] = null;
          }

          output.addRow(row);
        }
      }

      
      // if right doesn't have a left match, add right with empty left
      for (int d2Index = 0; d2Index < dataset2.rowsCount(); d2Index++)
      {
        // Right rows that never matched are appended last, with null in every left column.
        if (!rightRowsAdded[d2Index])
        {
          var row = new object[dataset1.columnsCount() + dataset2.columnsCount()];
            
          // copy empty dataset1
          for (int d1ColumnIndex = 0; d1ColumnIndex < dataset1.columnsCount(); d1ColumnIndex++)
          {
            row[d1ColumnIndex] = null;
          }
            
          // add dataset2
          for (int d2ColumnIndex = 0; d2ColumnIndex < dataset2.columnsCount(); d2ColumnIndex++)
          {
            row[d2ColumnIndex + dataset1.columnsCount()] = dataset2.getCell(d2ColumnIndex, d2Index);
          }

          output.addRow(row);
        }
      }

      return output;
    }
  }
}
