/*
 * Returns true when its single argument is null, or when no parameters array exists; otherwise
 * returns false.
 */
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class isnull : ExpressionFunctionBase
  {
    public isnull(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "object" }) {}
    public override object evaluate()
    {
      if (parameters == null || parameters[0] == null)
        return true;

      return false;
    }
  }
}
