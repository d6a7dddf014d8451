/*
 * Expression function that turns a string into an XPath expression that evaluates to that same
 * string, for building queries from values.
 */
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Xml.XPath;

/// <summary>
/// Encodes a string as an XPath string literal.
/// </summary>
public class xpathencode : ExpressionFunctionBase
{
    public xpathencode(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
        base(args, context, contextArguments, 1, new string[] { "string" }, false) { }

    public override object evaluate()
    {
        string value = (string)parameters[0];
        // Null and empty input are returned unchanged, not as a quoted literal.
        if(String.IsNullOrEmpty(value))
            return value;
        else {
            string result = string.Empty;
            char[] toEscape = { '\'', '"' };
            int firstIndex = value.IndexOfAny(toEscape);
            if(firstIndex == -1) {
                result = "'" + value + "'";
            } else {
                // An XPath literal cannot contain its own quote character, so the text is split at
                // every quote into a concat() call. For example, it's becomes concat('it', "'",
                // 's'), and a leading quote yields an empty '' first part.
                result = "concat(";
                while(firstIndex != -1) {
                    string beginning = value.Substring(0, firstIndex);
                    result += "'" + beginning + "', ";
                    if(value.Substring(firstIndex, 1) == "'") {
                        result += "\"'\", ";
                    } else {
                        result += "'\"', ";
                    }
                    value = value.Substring(firstIndex + 1, value.Length - firstIndex - 1);
                    firstIndex = value.IndexOfAny(toEscape);
                }
                result += "'" + value + "')";
            }
            return result;
        }
    }
}
