/*
 * Tests whether the text begins with the prefix; a null text or prefix yields false instead of an
 * error.
 */
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class startswith : ExpressionFunctionBase
  {
    public startswith(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string" }) {}
    public override object evaluate()
    {
      var text = (string)parameters[0];
      if (text == null)
        return false;

      var prefix = (string)parameters[1];
      if (prefix == null)
        return false;

      // String.StartsWith with one string argument compares using the current culture, and an
      // empty prefix gives true.
      return text.StartsWith(prefix);
    }
  }
}
