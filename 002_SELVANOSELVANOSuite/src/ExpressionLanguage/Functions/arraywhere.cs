/*
 * Filters an array by evaluating a boolean formula once per element and returns the elements for
 * which it is true, in their original order, as a new array.
 */
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class arraywhere : ExpressionFunctionBase
  {
    private object[] inputArray;
    private string formula;

    /// <summary>
    /// Both arguments are read here, so evaluate works on the values captured when the function
    /// object is built.
    /// </summary>
    public arraywhere(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "object[]", "string" }) {
      inputArray = (object[])parameters[0];
      formula = (string)parameters[1];
    }

    public override object evaluate()
    {
      if (inputArray == null)
        return null;

      var resultList = new List<object>();
        
      for (int i = 0; i < inputArray.Length; i++)
      {
        // Each element gets a fresh copy of the caller's context arguments plus item and index, so
        // the formula can read outer variables, but an outer item or index is overwritten.
        var parameters = new Dictionary<string, object>();
        foreach (var key in contextArguments.Keys)
        {
          parameters[key] = contextArguments[key];
        }
        parameters["item"] = inputArray[i];
        parameters["index"] = i;
        if (context.getExpressionEngine().evaluateExpressionAsBoolean(formula, parameters))
        {
          resultList.Add(inputArray[i]);
        }
      }
      return resultList.ToArray();
    }
  }
}
