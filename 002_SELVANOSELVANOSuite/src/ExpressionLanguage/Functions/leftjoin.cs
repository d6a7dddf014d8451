using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class leftjoin : ExpressionFunctionBase
  {
    /// <summary>
    /// Implemented by evaluating rightjoin with the datasets swapped.
    /// </summary>
    public leftjoin(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "DataSet", "DataSet", "string" }) {}          
          
    public override object evaluate()
    {
      var leftDataset = (DataSet)parameters[0];
      var rightDataset = (DataSet)parameters[1];
      var expression = (string)parameters[2];

      var expressionParameters = new Dictionary<string, object>();
      // Swap the order of datasets here, rest of the function is implemented with RightJoin
      // function which already support many rows from left dataset
      // matching to some row in right dataset.
      expressionParameters.Add("leftDataSet", rightDataset);
      expressionParameters.Add("rightDataSet", leftDataset);
      expressionParameters.Add("expression", expression);
      object rightJoinResult = null;
      try
      {
        // The swapped call is built as an expression, so null handling and the column order of the
        // result follow rightjoin.
        rightJoinResult = context.getExpressionEngine().evaluateExpressionAsObject("rightjoin([leftDataSet], [rightDataSet], [expression])", expressionParameters);
      }
      catch (Exception ex)
      {
        // Wraps the error so the failure names LeftJoin, with the original error kept as the inner
        // exception.
        throw new Exception("Error in function LeftJoin when evaluating expression: rightjoin([leftDataSet], [rightDataSet], [expression])", ex);
      }
      return rightJoinResult;
    }
  }
}
