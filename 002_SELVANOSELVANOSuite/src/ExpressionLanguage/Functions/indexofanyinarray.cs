/*
 * Returns the index in the first array of the first value from the second array that is found
 * there, or -1 when none is found or either array is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class indexofanyinarray : ExpressionFunctionBase
  {
    public indexofanyinarray(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) 
      : base(args, context, contextArguments, 2, new string[] { "object[]", "object[]" }) {}
    public override object evaluate()
    {
      var array = (object[])parameters[0];
      var values = (object[])parameters[1];
      if (array == null || values == null)
        return -1;

      // this is just for doing overridden IndexOf()
      List<object> list = array.ToList();

      for (int i = 0; i < values.Length; i++)
      {
        // Values are tried in their own order, and matching uses Equals; for example array [a, b,
        // c] with values [c, a] gives 2, not 0.
        int index = list.IndexOf(values[i]);
        if (index > -1)
          return index;
      }
      return -1;
    }
  }
}
