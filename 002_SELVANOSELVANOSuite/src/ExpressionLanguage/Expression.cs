using NCalc;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    /// <summary>
    /// Extension to NCalc expression
    /// </summary>
    public class Expression: NCalc.Expression, IExpression
    {
        /// <summary>
        /// For calling special evaluate functions
        /// </summary>
        private IExpressionEngine expressionEngine;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="expression"></param>
        public Expression(string expression, IExpressionEngine expressionEngine) : base(expression)
        {
            // Stored before subscribing, because evaluateAdditionalFunction dereferences it on
            // every function call NCalc raises.
            this.expressionEngine = expressionEngine;

            //Add function handler
            EvaluateFunction += new EvaluateFunctionHandler(evaluateAdditionalFunction);
        }

        /// <summary>
        /// Sets expression arguments to the NCalc expression
        /// </summary>
        /// <param name="arguments"></param>
        public void setExpressionArguments(IDictionary<string, object> arguments = null)
        {
            // A null dictionary leaves the current parameters untouched.
            if (arguments == null) return;

            foreach (var key in arguments.Keys)
            {
                // Indexer assignment overwrites a parameter of the same name instead of throwing
                // as Add would.
                Parameters[key] = arguments[key];
            }
        }

        /// <summary>
        /// Returns expression as string
        /// </summary>
        public string getExpressionAsString()
        {
            // The parsed form is preferred; the original text is the fallback.
            if (ParsedExpression != null)
            {
                return ParsedExpression.ToString();
            }
            else if (OriginalExpression != null)
            {
                return OriginalExpression.ToString();
            }
            return "No expression string was available";
        }

        /// <summary>
        /// Returns error, or empty string if no error
        /// </summary>
        public string getError()
        {
            // Callers get an empty string, never null, when no error was recorded.
            if (Error == null) return "";
            return Error;
        }

        /// <summary>
        /// Evaluate additional function using expression engine
        /// </summary>
        public void evaluateAdditionalFunction(string name, NCalc.FunctionArgs nCalcArgument, IDictionary<string, object> contextArguments)
        {
            // Wraps NCalc's arguments so functions see only IFunctionArguments; results flow back
            // through setResult on the same NCalc object.
            IFunctionArguments arguments = new FunctionArguments(nCalcArgument);
            expressionEngine.evaluateAdditionalFunction(name, arguments, contextArguments);
        }

    }
}
