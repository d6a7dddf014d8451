using System.Globalization;
using System.Linq;

namespace NCalc.Domain
{
    /// <summary>
    /// A node of a parsed expression. Nodes hold no evaluation state, so one tree can be evaluated
    /// by several evaluations at once.
    /// </summary>
    public abstract class LogicalExpression
    {
    }

    /// <summary>
    /// A literal: Int32, Double, Boolean, String or DateTime.
    /// </summary>
    public class ValueExpression : LogicalExpression
    {
        public object Value { get; }

        public ValueExpression(object value)
        {
            Value = value;
        }

        public override string ToString()
        {
            if (Value is string)
                return "'" + ((string)Value).Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            if (Value is bool)
                return (bool)Value ? "true" : "false";
            if (Value is System.DateTime)
                return "#" + ((System.DateTime)Value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            return System.Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A parameter written as [name].
    /// </summary>
    public class Identifier : LogicalExpression
    {
        public string Name { get; }

        public Identifier(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return "[" + Name + "]";
        }
    }

    /// <summary>
    /// A function call Name(arg, arg), the name as written.
    /// </summary>
    public class FunctionCall : LogicalExpression
    {
        public string Name { get; }
        public LogicalExpression[] Arguments { get; }

        public FunctionCall(string name, LogicalExpression[] arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public override string ToString()
        {
            return Name + "(" + string.Join(", ", Arguments.Select(a => a.ToString())) + ")";
        }
    }

    public class UnaryExpression : LogicalExpression
    {
        public UnaryExpressionType Type { get; }
        public LogicalExpression Operand { get; }

        public UnaryExpression(UnaryExpressionType type, LogicalExpression operand)
        {
            Type = type;
            Operand = operand;
        }

        public override string ToString()
        {
            string op = Type == UnaryExpressionType.Not ? "not " : Type == UnaryExpressionType.Negate ? "-" : "~";
            return op + Operand;
        }
    }

    public class BinaryExpression : LogicalExpression
    {
        /// <summary>
        /// The spelling of each operator, in the order of BinaryExpressionType.
        /// </summary>
        private static readonly string[] SPELLINGS = { "and", "or", "!=", "<=", ">=", "<", ">", "=", "-", "+", "%", "/", "*", "|", "&", "^", "<<", ">>", "?" };

        public BinaryExpressionType Type { get; }
        public LogicalExpression Left { get; }
        public LogicalExpression Right { get; }

        public BinaryExpression(BinaryExpressionType type, LogicalExpression left, LogicalExpression right)
        {
            Type = type;
            Left = left;
            Right = right;
        }

        public override string ToString()
        {
            return "(" + Left + " " + SPELLINGS[(int)Type] + " " + Right + ")";
        }
    }
}
