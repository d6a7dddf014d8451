using System;

namespace NCalc
{
    /// <summary>
    ///     Arguments to the Parameters EvaluateFunction event
    /// </summary>
    public class ParameterArgs : EventArgs
    {
        private object _result;
        private bool _hasResult;

        /// <summary>
        /// Result of this parameter value. null by default.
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
                // Assigning even null marks a result as present, so HasResult, not a null check,
                // distinguishes "no answer" from "answered null".
                HasResult = true;
            }
        }

        /// <summary>
        ///     Whether a result has been set for this parameter.
        /// </summary>
        public bool HasResult
        {
            get => _hasResult;
            // Can be reset to false independently, leaving any earlier Result value in place.
            set => _hasResult = value;
        }
    }
}
