using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class startswith : ExpressionFunctionBase
  {
    /// <summary>
    /// Plain .NET StartsWith with the default culture-sensitive comparison.
    /// </summary>
    public startswith(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string" }) {}
    public override object evaluate()
    {
      var txt = (string)parameters[0];
      // A null text or a null prefix gives false instead of throwing.
      if (txt == null)
        return false;

      var param = (string)parameters[1];
      if (param == null)
        return false;

      return txt.StartsWith(param);
    }
  }
}
