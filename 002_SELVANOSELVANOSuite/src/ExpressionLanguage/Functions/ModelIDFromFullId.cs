using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class modelidfromfullid : ExpressionFunctionBase
  {
    /// <summary>
    /// Returns the second dot-separated part of a full id.
    /// </summary>
    public modelidfromfullid(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string" }) {}
    
    public override object evaluate()
    {
      string input = (string)parameters[0];
      if (string.IsNullOrEmpty(input))
        return "";
      
      // Example: "a.b.c.d" gives "b". An id with no dot gives an empty string.
      string[] splitted = input.Split('.');

      if (splitted != null && splitted.Count() > 1)
      {
        return splitted[1];
      }
      else
      {
        // return empty string so that most cases where this is used don't need to check for null.
        return "";
      }
    }
  }
}
