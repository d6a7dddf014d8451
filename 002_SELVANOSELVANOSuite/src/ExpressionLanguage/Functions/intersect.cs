/*
 * Returns the rows shared by two datasets, computed by the DataSet intersect method.
 */
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class intersect : ExpressionFunctionBase
  {
    public intersect(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "DataSet", "DataSet" }) {}          
          
    public override object evaluate()
    {
      var dataset1 = (DataSet)parameters[0];
      var dataset2 = (DataSet)parameters[1];

      // A null on either side gives null rather than an empty dataset.
      if (dataset1 == null || dataset2 == null)
        return null;

      return dataset1.intersect(dataset2);
    }
  }
}
