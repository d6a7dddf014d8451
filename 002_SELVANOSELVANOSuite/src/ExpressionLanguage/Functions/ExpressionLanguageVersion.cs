/*
 * Expression function taking no arguments that returns whatever the context reports as the
 * expression language version.
 */
using System.Collections.Generic;
using System.Collections;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class expressionlanguageversion : ExpressionFunctionBase
    {
        public expressionlanguageversion(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments): 
            base(args, context, contextArguments, 0, new string[]{}, false)
        {
        }

        public override object evaluate()
        {
            return context.getExpressionLanguageVersion();
        }
    }
}
