using System;

namespace NCalc {
    /// <summary>
    /// SELVANO Expression Engine evaluation options.
    /// </summary>
    [Flags]
    public enum EvaluateOptions {
        /// <summary>
        /// None.
        /// </summary>
        None = 0x01,
        /// <summary>
        /// Ignore text casing.
        /// </summary>
        IgnoreCase = 0x02,
        /// <summary>
        /// Expression string is usually cached and reused. When this option is set the new expresison is parsed and used instead of a cached version.
        /// </summary>
        NoCache = 0x04,
        /// <summary>
        /// Iterate function parameters. When this option is set the engine can handle cases where a variable is arrayed. This option causes
        /// the engine to iterate through that array and return a new 'iterator' function containing each value as a parameter.x
        /// </summary>
        IterateParameters = 0x08,
        /// <summary>
        /// Each member is a distinct bit so they can be combined with |. None is 0x01, not zero, so
        /// default(EvaluateOptions) is 0 and differs from None.
        /// </summary>
        RoundAwayFromZero = 0x10
    }
}
