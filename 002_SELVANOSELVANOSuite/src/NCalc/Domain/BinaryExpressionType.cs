/*
 * Names each binary operator kind: logical, comparison, arithmetic, bitwise and shift, plus
 * Unknown.
 */
namespace NCalc.Domain {
    /// <summary>
    /// Represents binary expression type.
    /// </summary>
	public enum BinaryExpressionType {
		/// <summary>
		/// Members are numbered implicitly from zero, so reordering changes each member's integer
		/// value.
		/// </summary>
		And,
		Or,
		NotEqual,
		LesserOrEqual,
		GreaterOrEqual,
		Lesser,
		Greater,
		Equal,
		Minus,
		Plus,
		Modulo,
		Div,
		Times,
		BitwiseOr,
		BitwiseAnd,
		BitwiseXOr,
		LeftShift,
		RightShift,
		Unknown
	}
}
