using System.Collections.Generic;

namespace NCalc {
    /// <summary>
    /// Handler for evaluating a function by its name.
    /// </summary>
    public delegate void EvaluateFunctionHandler(string name, FunctionArgs args, IDictionary<string, object> contextArguments);
}
