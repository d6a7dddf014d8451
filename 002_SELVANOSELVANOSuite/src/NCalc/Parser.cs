/*
 * Turns expression text into a LogicalExpression tree, with one parse method per precedence level.
 * Each method calls the next tighter level for its operands and loops to build left-associative
 * BinaryExpressions. A single cursor, position, walks the text. acceptSymbol and acceptKeyword
 * skip white space, test the text at the cursor and advance only on a match, so a failed test
 * consumes nothing but spaces. Parse builds a fresh Parser for each call, starts at parseOr and
 * requires the cursor to reach the end. Syntax problems are thrown as a FormatException built by
 * error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NCalc.Domain;

namespace NCalc
{
    /// <summary>
    /// Recursive-descent parser from expression text to a LogicalExpression tree. Precedence, lowest
    /// first: or; and; not; comparisons; bitwise; shifts; + -; * / %; unary - ~; primary.
    /// Literals: 'string', numbers, true, false and dates such as #2020-01-05 13:45#.
    /// </summary>
    public class Parser
    {
        private readonly string text;
        /// <summary>
        /// Index of the next unread character. All parse methods share it, and it only ever moves
        /// forward.
        /// </summary>
        private int position;

        private Parser(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Parses the whole text; throws FormatException with the position on a syntax error.
        /// </summary>
        public static LogicalExpression Parse(string text)
        {
            // Null is read as an empty text, which fails in parsePrimary with "unexpected end of
            // expression at position 1".
            Parser parser = new Parser(text ?? "");
            LogicalExpression result = parser.parseOr();
            parser.skipWhiteSpace();
            // Leftover text is an error. For "1 2", the tree is 1 and parsing stops at the 2,
            // giving "unexpected "2" at position 3".
            if (parser.position < parser.text.Length)
                throw parser.error("unexpected \"" + parser.text[parser.position] + "\"");
            return result;
        }

        private FormatException error(string message)
        {
            // Positions in messages are one-based, so position 0 is reported as 1.
            return new FormatException(message + " at position " + (position + 1));
        }

        private void skipWhiteSpace()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position])) position++;
        }

        /// <summary>
        /// Consumes the first of the symbols found next (longest listed first), or returns null.
        /// </summary>
        private string acceptSymbol(params string[] symbols)
        {
            skipWhiteSpace();
            // Order matters: callers list each two-character symbol before its one-character
            // prefix, so "<=" is not read as "<" followed by "=".
            foreach (string symbol in symbols)
            {
                // A comparison with a length checks at most what is left of the text, so a symbol
                // that runs past the end simply does not match.
                if (string.CompareOrdinal(text, position, symbol, 0, symbol.Length) == 0)
                {
                    position += symbol.Length;
                    return symbol;
                }
            }
            return null;
        }

        /// <summary>
        /// Consumes a keyword such as "and" in any case when it stands as a whole word.
        /// </summary>
        private bool acceptKeyword(string keyword)
        {
            skipWhiteSpace();
            int end = position + keyword.Length;
            // Case-insensitive, so AND and Or are accepted too.
            if (end > text.Length || string.Compare(text, position, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            // The next character must not continue a name. So "order" is not read as "or" plus
            // "der", while "or(" and "or [x]" do match.
            if (end < text.Length && isNameChar(text[end]))
                return false;
            position = end;
            return true;
        }

        private static bool isNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private LogicalExpression parseOr()
        {
            LogicalExpression left = parseAnd();
            // This loop, like the one in each other binary level, makes operators
            // left-associative: a or b or c becomes ((a or b) or c).
            while (acceptKeyword("or"))
                left = new BinaryExpression(BinaryExpressionType.Or, left, parseAnd());
            return left;
        }

        private LogicalExpression parseAnd()
        {
            LogicalExpression left = parseNot();
            while (acceptKeyword("and"))
                left = new BinaryExpression(BinaryExpressionType.And, left, parseNot());
            return left;
        }

        private LogicalExpression parseNot()
        {
            // Right-recursive, so "not not x" nests two UnaryExpressions. Because not binds looser
            // than comparisons, not a = b negates the whole comparison.
            if (acceptKeyword("not"))
                return new UnaryExpression(UnaryExpressionType.Not, parseNot());
            return parseComparison();
        }

        private LogicalExpression parseComparison()
        {
            LogicalExpression left = parseBitwise();
            string op;
            // Both == and = give Equal, and both != and <> give NotEqual. Comparisons chain left
            // to right, so 1 < 2 < 3 parses as (1 < 2) < 3, and evaluation then fails comparing a
            // bool with 3.
            while ((op = acceptSymbol("==", "!=", "<>", "<=", ">=", "=", "<", ">")) != null)
            {
                BinaryExpressionType type;
                switch (op)
                {
                    case "!=": case "<>": type = BinaryExpressionType.NotEqual; break;
                    case "<=": type = BinaryExpressionType.LesserOrEqual; break;
                    case ">=": type = BinaryExpressionType.GreaterOrEqual; break;
                    case "<": type = BinaryExpressionType.Lesser; break;
                    case ">": type = BinaryExpressionType.Greater; break;
                    default: type = BinaryExpressionType.Equal; break;
                }
                left = new BinaryExpression(type, left, parseBitwise());
            }
            return left;
        }

        private LogicalExpression parseBitwise()
        {
            // When parseShift returns, its loop has already consumed any "<<" or ">>". So a "<" or
            // ">" that the comparison level finds later is never half of a shift.
            LogicalExpression left = parseShift();
            string op;
            while ((op = acceptSymbol("|", "&", "^")) != null)
            {
                // The operators |, & and ^ share one precedence level and apply left to right.
                BinaryExpressionType type = op == "|" ? BinaryExpressionType.BitwiseOr : op == "&" ? BinaryExpressionType.BitwiseAnd : BinaryExpressionType.BitwiseXOr;
                left = new BinaryExpression(type, left, parseShift());
            }
            return left;
        }

        private LogicalExpression parseShift()
        {
            LogicalExpression left = parseAdditive();
            string op;
            while ((op = acceptSymbol("<<", ">>")) != null)
                left = new BinaryExpression(op == "<<" ? BinaryExpressionType.LeftShift : BinaryExpressionType.RightShift, left, parseAdditive());
            return left;
        }

        private LogicalExpression parseAdditive()
        {
            LogicalExpression left = parseMultiplicative();
            string op;
            while ((op = acceptSymbol("+", "-")) != null)
                left = new BinaryExpression(op == "+" ? BinaryExpressionType.Plus : BinaryExpressionType.Minus, left, parseMultiplicative());
            return left;
        }

        private LogicalExpression parseMultiplicative()
        {
            LogicalExpression left = parseUnary();
            string op;
            while ((op = acceptSymbol("*", "/", "%")) != null)
            {
                BinaryExpressionType type = op == "*" ? BinaryExpressionType.Times : op == "/" ? BinaryExpressionType.Div : BinaryExpressionType.Modulo;
                left = new BinaryExpression(type, left, parseUnary());
            }
            return left;
        }

        private LogicalExpression parseUnary()
        {
            // Unary minus recurses and applies to the whole operand, so --1 is Negate(Negate(1)).
            // A number literal never carries its own sign.
            string op = acceptSymbol("-", "~");
            if (op != null)
                return new UnaryExpression(op == "-" ? UnaryExpressionType.Negate : UnaryExpressionType.BitwiseNot, parseUnary());
            return parsePrimary();
        }

        private LogicalExpression parsePrimary()
        {
            skipWhiteSpace();
            if (position >= text.Length)
                throw error("unexpected end of expression");
            // The first character is read before the "(" test so that the branches below can
            // inspect it; when "(" matches, c is not used again.
            char c = text[position];
            if (acceptSymbol("(") != null)
            {
                LogicalExpression inner = parseOr();
                // A parenthesised expression adds no node of its own; the inner tree is returned
                // as is.
                if (acceptSymbol(")") == null) throw error("missing \")\"");
                return inner;
            }
            if (c == '\'')
                return new ValueExpression(parseString());
            if (c == '[')
            {
                // Everything up to the first "]" is the name, spaces and operators included, so
                // [unit price] is one identifier.
                int end = text.IndexOf(']', position + 1);
                if (end < 0) throw error("missing \"]\"");
                string name = text.Substring(position + 1, end - position - 1);
                position = end + 1;
                return new Identifier(name);
            }
            if (c == '#')
            {
                int end = text.IndexOf('#', position + 1);
                if (end < 0) throw error("missing \"#\"");
                DateTime date;
                // The text between the hashes is parsed with the invariant culture, and any form
                // it rejects becomes an "invalid date" error.
                if (!DateTime.TryParse(text.Substring(position + 1, end - position - 1), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    throw error("invalid date");
                position = end + 1;
                return new ValueExpression(date);
            }
            // A leading dot counts only when a digit follows it, so .5 is the number 0.5, while a
            // lone dot is an error.
            if (char.IsDigit(c) || (c == '.' && position + 1 < text.Length && char.IsDigit(text[position + 1])))
                return new ValueExpression(parseNumber());
            if (char.IsLetter(c) || c == '_')
            {
                int start = position;
                while (position < text.Length && isNameChar(text[position])) position++;
                string name = text.Substring(start, position - start);
                // White space may stand between a name and "(", so "max (1, 2)" is also a function
                // call.
                if (acceptSymbol("(") != null)
                    return new FunctionCall(name, parseArguments());
                // true and false are recognised only after the function test, so true(1) would be
                // a call named true. Any other bare word becomes a parameter, just like [name].
                if (name.Equals("true", StringComparison.OrdinalIgnoreCase)) return new ValueExpression(true);
                if (name.Equals("false", StringComparison.OrdinalIgnoreCase)) return new ValueExpression(false);
                return new Identifier(name);
            }
            throw error("unexpected \"" + c + "\"");
        }

        private LogicalExpression[] parseArguments()
        {
            List<LogicalExpression> arguments = new List<LogicalExpression>();
            // An immediate ")" yields an empty argument array.
            if (acceptSymbol(")") != null) return arguments.ToArray();
            do
            {
                // Each argument is a full expression, so f(a or b, 1) has two arguments.
                arguments.Add(parseOr());
            } while (acceptSymbol(",") != null);
            if (acceptSymbol(")") == null) throw error("missing \")\" or \",\"");
            return arguments.ToArray();
        }

        /// <summary>
        /// A string in single quotes: \' and \\ are escapes, every other character is literal.
        /// </summary>
        private string parseString()
        {
            StringBuilder result = new StringBuilder();
            position++;
            while (position < text.Length)
            {
                char c = text[position++];
                if (c == '\'')
                    return result.ToString();
                if (c == '\\' && position < text.Length && (text[position] == '\'' || text[position] == '\\'))
                    c = text[position++];
                result.Append(c);
            }
            // Reaching the end of the text without a closing quote lands here.
            throw error("unterminated string");
        }

        /// <summary>
        /// Digits give an Int32 (Int64 when too large), digits with a decimal point a Double.
        /// </summary>
        private object parseNumber()
        {
            int start = position;
            while (position < text.Length && char.IsDigit(text[position])) position++;
            // Only digits and one dot are read, so 1.5e3 stops after 1.5, and the leftover e3
            // fails as trailing text.
            bool isDecimal = position < text.Length && text[position] == '.';
            if (isDecimal)
            {
                position++;
                while (position < text.Length && char.IsDigit(text[position])) position++;
            }
            string number = text.Substring(start, position - start);
            if (isDecimal)
                return double.Parse(number, CultureInfo.InvariantCulture);
            int intValue;
            // NumberStyles.None accepts digits only. 2147483647 stays Int32, while 2147483648
            // becomes Int64.
            if (int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out intValue))
                return intValue;
            return long.Parse(number, NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }
}
