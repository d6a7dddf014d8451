using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  /// <summary>
  /// Arguments are a dataset, the group-by columns, the output aggregate column names, and one
  /// formula per aggregate column.
  /// </summary>
  public class groupby : ExpressionFunctionBase
  {
    public groupby(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 4, new string[] { "dataset", "object[]", "object[]", "object[]" }) {}           
          
    public override object evaluate()
    {
      DataSet inputData = (DataSet)parameters[0];

      string[] groupBy = ExpressionFunctionBase.convertObjectArrayToStringArray((object[])parameters[1]);
      if (groupBy == null)
        throw new Exception("2. parameter is null in GroupBy");
      foreach(var groupByColumn in groupBy)
      {
        // Every group-by column must exist in the input. A null input dataset is not handled here.
        if (!inputData.getColumns().Contains(groupByColumn))
          throw new Exception("Dataset doesn't contain column \"" + groupByColumn + "\"");
      }
      
      string[] columnNames = ExpressionFunctionBase.convertObjectArrayToStringArray((object[])parameters[2]);
      if (columnNames == null)
        throw new Exception("3. parameter is null in GroupBy");

      string[] formulas = ExpressionFunctionBase.convertObjectArrayToStringArray((object[])parameters[3]);
      if (formulas == null)
        throw new Exception("4. parameter is null in GroupBy");

      if (columnNames.Length != formulas.Length)
        throw new Exception("Number of aggregate columns don't match number of provided formulas in GroupBy");

      // Sorting a copy leaves the caller's dataset unchanged.
      var inputDataSorted = inputData.copy();
      if (groupBy.Length > 0) // if no group by columns, handle everything as one group
        inputDataSorted.sort(new DatasetComparer(string.Join(",", groupBy)));

      // Rows are equal for grouping when every group-by cell compares as 0 under compareObjects.
      var rowComparer = new GroupByRowEqualityComparer(string.Join(",", groupBy));

      // selected columns need to be in the correct order in the output dataset because most
      // of the time user uses depends on their position. list of group by columns is shown first
      // and everything else after that.
      var outDataset = new DataSet(groupBy.Concat(columnNames).ToArray());
      // The loop relies on the sort having made each group a contiguous run of rows. The run ends
      // when the next row differs or the data ends.
      int rowGroupStartIndex = 0;
      for (int inputRowIndex = 0; inputRowIndex < inputDataSorted.rowsCount(); inputRowIndex++)
      { 
        bool rowChanged = (inputRowIndex < inputDataSorted.rowsCount() - 1 && !rowComparer.Equals(inputDataSorted.getRow(inputRowIndex), inputDataSorted.getRow(inputRowIndex + 1)));
            
        if (rowChanged || inputRowIndex == inputDataSorted.rowsCount() - 1)
        {
          // this inner loop is just for copying everything of the same group into a dictionary that can be used as context for formula evaluation

          var groupColumnValues = new List<object>[inputDataSorted.columnsCount()];
          for (int colInd = 0; colInd < inputDataSorted.columnsCount(); colInd++)
          {
            groupColumnValues[colInd] = new List<object>();
          }
          for (int groupRowIndex = rowGroupStartIndex; groupRowIndex <= inputRowIndex; groupRowIndex++)
          {
            for (int colInd = 0; colInd < inputDataSorted.columnsCount(); colInd++)
            {
              groupColumnValues[colInd].Add(inputDataSorted.getCell(colInd, groupRowIndex));
            }
          }

          var groupContext = new Dictionary<string, object>();
          for (int colInd = 0; colInd < inputDataSorted.columnsCount(); colInd++)
          {
            groupContext.Add(inputDataSorted.getColumnName(colInd), groupColumnValues[colInd].ToArray());
          }

          // create a new row of group by columns and formulas, and add to output dataset
          var groupByRow = new object[groupBy.Length + columnNames.Length];
          // Group-by values are taken from the group's last row. They are the same across the
          // group because of the comparer.
          for (int colInd = 0; colInd < groupBy.Length; colInd++) 
          {
            groupByRow[colInd] = inputDataSorted.getCell(groupBy[colInd], inputRowIndex);
          }
          for (int groupByColInd = groupBy.Length; groupByColInd < columnNames.Length + groupBy.Length; groupByColInd++)
          {
            groupByRow[groupByColInd] = context.getExpressionEngine().evaluateExpressionAsObject(formulas[groupByColInd - groupBy.Length], groupContext);
          }
          outDataset.addRow(groupByRow);
          // An empty input has no iterations, so the output has no rows, even when no group-by
          // columns are given.
          rowGroupStartIndex = inputRowIndex + 1;
        }
      }

      return outDataset;
    }
  }

  /// <summary>
  /// Compares only the listed columns. Equality is defined by compareObjects.
  /// </summary>
  public class GroupByRowEqualityComparer : IEqualityComparer<DataSetRow>
  {
    string[] comparisonAttributesArray;
    public GroupByRowEqualityComparer(string comparisonAttributes)
    {
      // The names arrive comma-joined and are split back here, so a column name containing a comma
      // would break apart. No names (no group-by columns) make every row equal: all rows are one group.
      this.comparisonAttributesArray = comparisonAttributes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }
    public bool Equals(DataSetRow x, DataSetRow y)
    {
      for (int attrInd = 0; attrInd < comparisonAttributesArray.Length; attrInd++)
      {
        if (WebServicesExtensions.SELVANOWebServicesExtensionsContext.compareObjects(x.getCell(comparisonAttributesArray[attrInd]), y.getCell(comparisonAttributesArray[attrInd])) != 0)
          return false;
      }
      return true;
    }
    public int GetHashCode(DataSetRow datasetRow)
    {
      return datasetRow.GetHashCode();
    }
  }

}
