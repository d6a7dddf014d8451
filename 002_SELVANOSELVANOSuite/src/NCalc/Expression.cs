/*
 * Evaluates an expression text. The constructor hands the text to Parser.Parse and keeps either
 * the tree or the syntax message, and Evaluate walks the tree recursively through evaluate, which
 * sends each node kind to its own method. Parameters come from the Parameters dictionary first and
 * from the EvaluateParameter handler second. Every function call goes to the EvaluateFunction
 * handler, which receives its arguments as unevaluated child Expressions that share this
 * instance's dictionary and handlers. Numbers are promoted to a common type by numericRank before
 * arithmetic or comparison, and a type mismatch throws InvalidOperationException, which Evaluate
 * records in Error before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NCalc.Domain;

namespace NCalc
{
    /// <summary>
    /// An expression parsed from text and evaluated against its Parameters. A syntax error does not
    /// throw from the constructor: HasErrors() and Error report it.
    /// </summary>
    public class Expression
    {
        /// <summary>
        /// Raised for every function call, with the name as written.
        /// </summary>
        public event EvaluateFunctionHandler EvaluateFunction;

        /// <summary>
        /// Raised for a parameter that is not in Parameters.
        /// </summary>
        public event EvaluateParameterHandler EvaluateParameter;

        /// <summary>
        /// Parameter values by name; a value found here, null included, is used as it is.
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// The parsed tree, or null when the text did not parse.
        /// </summary>
        public LogicalExpression ParsedExpression { get; private set; }

        /// <summary>
        /// The text passed to the public constructor, kept even when it failed to parse.
        /// </summary>
        public string OriginalExpression { get; private set; }

        /// <summary>
        /// The syntax or evaluation error, null when there is none.
        /// </summary>
        public string Error { get; set; }

        public Expression(string expression)
        {
            OriginalExpression = expression;
            try
            {
                ParsedExpression = Parser.Parse(expression);
            }
            catch (FormatException ex)
            {
                // Only FormatException is caught here, because that is how Parser reports syntax
                // errors; the message carries a one-based position, such as "unexpected end of
                // expression at position 4" for "1 +".
                Error = ex.Message;
            }
        }

        /// <summary>
        /// An argument of a function call: shares the caller's parameters and handlers.
        /// </summary>
        private Expression(LogicalExpression tree, Expression caller)
        {
            // Nothing is parsed here: the subtree from the caller's FunctionCall is reused as it
            // is, since nodes keep no evaluation state.
            ParsedExpression = tree;
            // Rendered back from the tree, so an argument written 1+2 reads (1 + 2) here.
            OriginalExpression = tree.ToString();
            // This is the same dictionary instance, so a value that a handler stores through one
            // argument is seen by the caller and by the other arguments.
            Parameters = caller.Parameters;
            // The delegates are copied as they stand now, so handlers added afterwards to the
            // caller or to the argument do not reach the other.
            EvaluateFunction = caller.EvaluateFunction;
            EvaluateParameter = caller.EvaluateParameter;
        }

        public bool HasErrors()
        {
            // Reports only a parse failure. An evaluation error sets Error but leaves the tree in
            // place, so HasErrors stays false after a failed Evaluate.
            return ParsedExpression == null;
        }

        public object Evaluate()
        {
            // A text that did not parse throws on each Evaluate, with the stored syntax message.
            if (ParsedExpression == null)
                throw new FormatException(Error);
            // Cleared first so that Error describes only this run.
            Error = null;
            try
            {
                return evaluate(ParsedExpression);
            }
            catch (Exception ex)
            {
                // Any exception is recorded and then rethrown with its stack intact, including
                // DivideByZeroException from integer modulo or from decimal arithmetic.
                Error = ex.Message;
                throw;
            }
        }

        private object evaluate(LogicalExpression node)
        {
            if (node is ValueExpression)
                return ((ValueExpression)node).Value;
            if (node is Identifier)
                return evaluateParameter(((Identifier)node).Name);
            if (node is FunctionCall)
                return evaluateFunction((FunctionCall)node);
            if (node is UnaryExpression)
                return evaluateUnary((UnaryExpression)node);
            // Any node not matched above is cast to BinaryExpression; together with this cast, the
            // four checks cover the five node kinds that LogicalExpression.cs declares.
            return evaluateBinary((BinaryExpression)node);
        }

        private object evaluateParameter(string name)
        {
            object value;
            // A name present in the dictionary wins even when its value is null. Lookup uses the
            // dictionary's own comparer, which is case-sensitive for the default instance.
            if (Parameters.TryGetValue(name, out value))
                return value;
            if (EvaluateParameter != null)
            {
                ParameterArgs args = new ParameterArgs();
                // The handler answers by setting args.Result; if it leaves Result unset, control
                // falls through to the error below.
                EvaluateParameter(name, args);
                if (args.HasResult)
                    return args.Result;
            }
            // The name is passed as the exception's parameter name.
            throw new ArgumentException("Parameter was not defined", name);
        }

        private object evaluateFunction(FunctionCall call)
        {
            FunctionArgs args = new FunctionArgs();
            // Arguments are wrapped, not evaluated, so the handler decides which ones to evaluate
            // and can skip an argument that would throw.
            args.Parameters = new Expression[call.Arguments.Length];
            for (int i = 0; i < call.Arguments.Length; i++)
                args.Parameters[i] = new Expression(call.Arguments[i], this);
            if (EvaluateFunction != null)
                EvaluateFunction(call.Name, args, Parameters);
            // With no handler attached, or with one that ignores the name, the call ends here.
            if (!args.HasResult)
                throw new InvalidOperationException("Function not found: " + call.Name);
            return args.Result;
        }

        private object evaluateUnary(UnaryExpression node)
        {
            object value = evaluate(node.Operand);
            switch (node.Type)
            {
                case UnaryExpressionType.Not:
                    return !toBoolean(value);
                case UnaryExpressionType.Negate:
                    if (value is int) return -(int)value;
                    if (value is long) return -(long)value;
                    if (value is decimal) return -(decimal)value;
                    return -toDouble(value);
                default:
                    // BitwiseNot keeps an Int32 as Int32 and turns any other integer into Int64; a
                    // double or decimal throws from toLong.
                    if (value is int) return ~(int)value;
                    return ~toLong(value);
            }
        }

        private object evaluateBinary(BinaryExpression node)
        {
            // and/or evaluate their right side only when it decides the result
            if (node.Type == BinaryExpressionType.And)
                return toBoolean(evaluate(node.Left)) && toBoolean(evaluate(node.Right));
            if (node.Type == BinaryExpressionType.Or)
                return toBoolean(evaluate(node.Left)) || toBoolean(evaluate(node.Right));

            // Every operator other than and/or evaluates both sides, left first, before any type
            // is checked.
            object left = evaluate(node.Left);
            object right = evaluate(node.Right);
            switch (node.Type)
            {
                case BinaryExpressionType.Equal:
                    return areEqual(left, right);
                case BinaryExpressionType.NotEqual:
                    return !areEqual(left, right);
                case BinaryExpressionType.Lesser:
                    return compare(left, right) < 0;
                case BinaryExpressionType.LesserOrEqual:
                    return compare(left, right) <= 0;
                case BinaryExpressionType.Greater:
                    return compare(left, right) > 0;
                case BinaryExpressionType.GreaterOrEqual:
                    return compare(left, right) >= 0;
                case BinaryExpressionType.Plus:
                    // Plus concatenates when either side is a string. So 'a' + 1 gives "a1", and 1
                    // + 2 + 'a' gives "3a", because the left addition runs first.
                    if (left is string || right is string)
                        return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
                    return arithmetic(node.Type, left, right);
                case BinaryExpressionType.Minus:
                case BinaryExpressionType.Times:
                case BinaryExpressionType.Div:
                case BinaryExpressionType.Modulo:
                    return arithmetic(node.Type, left, right);
                default:
                    return bitwise(node.Type, left, right);
            }
        }

        /// <summary>
        /// Rank of a numeric type for promotion: int 1, long 2, double 3, decimal 4; 0 for others.
        /// </summary>
        private static int numericRank(object value)
        {
            if (value is int || value is short || value is byte || value is sbyte || value is ushort) return 1;
            if (value is long || value is uint || value is ulong) return 2;
            if (value is double || value is float) return 3;
            if (value is decimal) return 4;
            return 0;
        }

        private static object arithmetic(BinaryExpressionType type, object left, object right)
        {
            // The higher rank decides the type. Int 3 plus double 1.5 has rank 3 and adds as
            // doubles to 4.5, while int 7 % long 2 has rank 2 and gives Int64 1.
            int rank = Math.Max(numericRank(left), numericRank(right));
            // A null, bool, string or date on either side has rank 0 and stops the operation.
            if (numericRank(left) == 0 || numericRank(right) == 0)
                throw new InvalidOperationException("Operator " + type + " cannot be applied to " + typeName(left) + " and " + typeName(right));
            // Two whole numbers divide as double: 7 / 2 is 3.5
            if (type == BinaryExpressionType.Div && rank <= 2)
                rank = 3;
            switch (rank)
            {
                // Rank 1 also covers short and byte operands, so their result comes back as Int32.
                case 1: return arithmetic(type, Convert.ToInt32(left), Convert.ToInt32(right));
                case 2: return arithmetic(type, Convert.ToInt64(left), Convert.ToInt64(right));
                case 3: return arithmetic(type, toDouble(left), toDouble(right));
                default: return arithmetic(type, Convert.ToDecimal(left), Convert.ToDecimal(right));
            }
        }

        /// <summary>
        /// Generic math over INumber&lt;T&gt; lets one switch serve all four numeric types; default
        /// handles Modulo, the only remaining operator that the object overload passes here.
        /// </summary>
        private static T arithmetic<T>(BinaryExpressionType type, T a, T b) where T : System.Numerics.INumber<T>
        {
            switch (type)
            {
                case BinaryExpressionType.Plus: return a + b;
                case BinaryExpressionType.Minus: return a - b;
                case BinaryExpressionType.Times: return a * b;
                case BinaryExpressionType.Div: return a / b;
                default: return a % b;
            }
        }

        private static object bitwise(BinaryExpressionType type, object left, object right)
        {
            // Both sides must be whole numbers of rank 1 or 2, and the shift count is the right
            // side cast to int.
            long a = toLong(left), b = toLong(right);
            long result;
            switch (type)
            {
                case BinaryExpressionType.BitwiseOr: result = a | b; break;
                case BinaryExpressionType.BitwiseAnd: result = a & b; break;
                case BinaryExpressionType.BitwiseXOr: result = a ^ b; break;
                case BinaryExpressionType.LeftShift: result = a << (int)b; break;
                default: result = a >> (int)b; break;
            }
            // Two Int32 operands give an Int32, cast back from the Int64 computation; any other
            // pair gives an Int64.
            if (left is int && right is int) return (int)result;
            return result;
        }

        /// <summary>
        /// Null equals only null; numbers are equal by value; other values by Equals.
        /// </summary>
        private static bool areEqual(object left, object right)
        {
            if (left == null || right == null)
                return left == null && right == null;
            // Mixed numeric types compare by value, so 1 = 1.0 is true. An int and a string fall
            // through to Equals and are unequal.
            if (numericRank(left) > 0 && numericRank(right) > 0)
                return compare(left, right) == 0;
            return left.Equals(right);
        }

        /// <summary>
        /// Orders two values: numbers by value, strings ordinally, other values of one type by
        /// IComparable.
        /// </summary>
        private static int compare(object left, object right)
        {
            int rank = Math.Max(numericRank(left), numericRank(right));
            if (numericRank(left) > 0 && numericRank(right) > 0)
            {
                // Decimal outranks double, which outranks the integers; ranks 1 and 2 both compare
                // as Int64.
                if (rank == 4) return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
                if (rank == 3) return toDouble(left).CompareTo(toDouble(right));
                return Convert.ToInt64(left).CompareTo(Convert.ToInt64(right));
            }
            // Ordinal, so case counts: 'B' < 'a' is true.
            if (left is string && right is string)
                return string.CompareOrdinal((string)left, (string)right);
            // Only values of the same runtime type get here, such as two DateTimes. A date against
            // a string, or anything against null, throws below.
            if (left != null && right != null && left.GetType() == right.GetType() && left is IComparable)
                return ((IComparable)left).CompareTo(right);
            throw new InvalidOperationException("Values of types " + typeName(left) + " and " + typeName(right) + " cannot be compared");
        }

        private static string typeName(object value)
        {
            return value == null ? "null" : value.GetType().Name;
        }

        private static bool toBoolean(object value)
        {
            // No conversion is made, so 1 or 'true' as an operand of and, or or not throws.
            if (value is bool) return (bool)value;
            throw new InvalidOperationException("A boolean was expected but the value was of type " + typeName(value));
        }

        private static double toDouble(object value)
        {
            if (numericRank(value) == 0)
                throw new InvalidOperationException("A number was expected but the value was of type " + typeName(value));
            // Reached only for numbers, so this widens the value; a decimal is rounded to the
            // nearest double.
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static long toLong(object value)
        {
            // Only ranks 1 and 2 pass, so 2.0 << 1 throws even though its value is whole.
            if (numericRank(value) == 0 || numericRank(value) > 2)
                throw new InvalidOperationException("An integer was expected but the value was of type " + typeName(value));
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
    }
}
