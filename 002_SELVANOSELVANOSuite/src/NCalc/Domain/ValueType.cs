using System;

namespace NCalc.Domain {
    /// <summary>
    /// Represents unary expression domain value type.
    /// </summary>
	public enum ValueType {
		/// <summary>
		/// The values are implicit from 0 in declaration order. Reordering them changes the number
		/// each type maps to.
		/// </summary>
		Integer,
		String,
		DateTime,
		Float,
		Boolean
	}
}
