using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    /// <summary>
    /// Class for getting the function parameters from NCalc expression
    /// </summary>
    public class FunctionArguments : IFunctionArguments
    {
        /// <summary>
        /// Reference to NCalc argument
        /// </summary>
        NCalc.FunctionArgs nCalcArgument;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nCalcArgument">Reference to NCalc argument</param>
        public FunctionArguments(NCalc.FunctionArgs nCalcArgument)
        {
            this.nCalcArgument = nCalcArgument;
        }

        /// <summary>
        /// Gets parameters length
        /// </summary>
        public int getParametersLength()
        {
            return nCalcArgument.Parameters.Length;
        }
        /// <summary>
        /// Gets one evaluated parameter in specific index
        /// </summary>
        public object evaluateParameter(int index)
        {
            // Each call evaluates the sub-expression again, so callers should evaluate each index
            // once. An index at or beyond getParametersLength throws IndexOutOfRangeException.
            return nCalcArgument.Parameters[index].Evaluate();
        }
        /// <summary>
        /// Returns result object
        /// </summary>
        public object getResult()
        {
            return nCalcArgument.Result;
        }
        /// <summary>
        /// Sets the result
        /// </summary>
        /// <param name="result">Result to be setted</param>
        public void setResult(object result)
        {
            // Writes into the wrapped NCalc object, so the value becomes the result of the
            // function call in the expression.
            nCalcArgument.Result = result;
        }
    }
}
