/*
 * Returns a new dataset holding the rows of the first dataset that are not contained in the
 * second, in first-dataset order, with duplicates in the first kept.
 */
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class except : ExpressionFunctionBase
  {
    public except(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "dataset", "dataset" }) {}
    public override object evaluate()
    {
      var dataset1 = (DataSet)parameters[0];
      var dataset2 = (DataSet)parameters[1];

      // A null right side returns the left dataset object itself, not a copy.
      if (dataset2 == null) // if no right dataset, return left.
        return dataset1;

      if (dataset1 == null) // if no left dataset (but right exists), return null.
        return null;

      // Differing column sets throw before any rows are compared.
      if (!dataset1.containsSameColumns(dataset2))
        throw new Exception("Datasets don't contain same columns in Except function");

      dataset2 = dataset2.reorderRows(dataset1);
      var output = new DataSet(dataset1.getColumns());

      for (int rowIndex = 0; rowIndex < dataset1.rowsCount(); rowIndex++)
      {
        var row = dataset1.getRow(rowIndex);
        if (!dataset2.contains(row))
          row.copyRow(output);
      }

      return output;
    }
  }

}
