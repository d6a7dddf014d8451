using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class instanceidfromfullid : ExpressionFunctionBase
  {
    /// <summary>
    /// Returns the fourth dot-separated part of a full id.
    /// </summary>
    public instanceidfromfullid(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string" }) {}
    public override object evaluate()
    {
      if (string.IsNullOrEmpty((string)parameters[0]))
        return "";

      // Example: "a.b.c.d.e" gives "d". Ids with fewer than four parts give an empty string.
      string[] splitted = ((string)parameters[0]).Split('.');
      if (splitted != null && splitted.Count() > 3)
      {
        return splitted[3];
      }
      else
      {
        // return empty string so that most cases where this is used don't need to check for null.
        return "";
      }
    }
  }
}
