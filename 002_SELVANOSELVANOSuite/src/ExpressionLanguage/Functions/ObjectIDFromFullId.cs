using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class objectidfromfullid : ExpressionFunctionBase
  {
    /// <summary>
    /// Returns the third dot-separated part of a full id.
    /// </summary>
    public objectidfromfullid(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string" }) {}
    public override object evaluate()
    {
      string inputId = (string)parameters[0];

      if (string.IsNullOrEmpty(inputId))
        return "";

      // Example: "a.b.c.d" gives "c". Ids with fewer than three parts give an empty string.
      string[] splitted = inputId.Split('.');
      if (splitted != null && splitted.Count() > 2)
      {
        return splitted[2];
      }
      else
      {
        // return empty string so that most cases where this is used don't need to check for null.
        return "";
      }
    }
  }
}
