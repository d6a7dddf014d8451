namespace NCalc.Domain {
    /// <summary>
    /// Represents unary expression type.
    /// </summary>
    public enum UnaryExpressionType {
		/// <summary>
		/// The values are implicit: Not is 0, Negate is 1 and BitwiseNot is 2.
		/// </summary>
		Not,
		Negate,
		BitwiseNot
	}
}
