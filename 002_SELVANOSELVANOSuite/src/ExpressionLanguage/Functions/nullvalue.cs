/*
 * Takes no arguments and returns null on each evaluation, which gives formulas a way to produce a
 * null value.
 */
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class nullvalue : ExpressionFunctionBase
  {
    public nullvalue(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0, new string[] {}) {}
    public override object evaluate()
    {
      return null;
    }
  }
}
