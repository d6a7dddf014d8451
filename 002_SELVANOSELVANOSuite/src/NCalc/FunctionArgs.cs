using System;

namespace NCalc
{
    /// <summary>
    ///     Arguments to the EvaluateFunction event. The parameters are not evaluated before the event:
    ///     the handler evaluates each one itself, once.
    /// </summary>
    public class FunctionArgs : EventArgs
    {
        private object _result;

        /// <summary>
        ///     The function's arguments as expressions that share the caller's parameters and handlers.
        ///     Never null: a call without arguments has an empty array.
        /// </summary>
        public Expression[] Parameters { get; set; } = new Expression[0];

        /// <summary>
        ///     Result of the function. Assigning even null marks a result as present.
        /// </summary>
        public object Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
                HasResult = true;
            }
        }

        /// <summary>
        ///     Whether a result has been set for this function call.
        /// </summary>
        public bool HasResult { get; set; }
    }
}
