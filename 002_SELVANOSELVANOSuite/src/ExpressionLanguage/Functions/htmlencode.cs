/*
 * Returns its string argument HTML-encoded by WebUtility.HtmlEncode; null and empty input are
 * returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class htmlencode : ExpressionFunctionBase
  {
    public htmlencode(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "String" }) {}
    public override object evaluate()
    {
      var input = (string)parameters[0];

      if (string.IsNullOrEmpty(input))
        return input;

      return WebUtility.HtmlEncode(input);
    }
  }
}
