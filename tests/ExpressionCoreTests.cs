/*
 * Tests the expression engine that the web-services extensions context hands out: literal types
 * and escapes, how operators bind, null comparison and the messages of parse and argument errors.
 * Engine builds a context that asks only for the expression-engine and logger services and takes
 * its engine. Eval makes a new engine for each call, so no state carries from one evaluation to
 * the next. FunctionTests reuses Engine and Failure.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

public class ExpressionCoreTests
{
    internal static IExpressionEngine Engine(Dictionary<string, string> settings = null)
    {
        var context = new SELVANOWebServicesExtensionsContext(settings ?? new Dictionary<string, string>(),
            new[] { ContextService.ExpressionEngine, ContextService.Logger });
        return context.getExpressionEngine();
    }

    /// <summary>The messages of the whole exception chain that the call throws.</summary>
    internal static string Failure(Func<object> call)
    {
        // Assert.ThrowsAny accepts derived exception types; the Assert.Throws calls further down
        // require the exact type Exception.
        Exception failure = Assert.ThrowsAny<Exception>(call);
        string messages = "";
        // Walks the InnerException chain from outer to inner, one message per line, so Contains
        // can match a message at any depth.
        for (; failure != null; failure = failure.InnerException) messages += failure.Message + "\n";
        return messages;
    }

    internal static object Eval(string expression, Dictionary<string, object> arguments = null)
    {
        return Engine().evaluateExpressionAsObject(expression, arguments);
    }

    [Fact]
    public void EvaluatesThroughTheContextAndEngine()
    {
        IExpressionEngine engine = Engine();
        var args = new Dictionary<string, object> { { "s", "ab,cd" }, { "a", "bar" } };
        // IndexOf is 0-based: the comma is at 2, so the substring starts at 3 and gives "cd".
        Assert.Equal("cd", engine.evaluateExpressionAsString("Substring([s], IndexOf([s], ',') + 1)", args));
        Assert.True(engine.evaluateExpressionAsBoolean("not [a]='x'", args));
        // The search starts at 9, past the match at 8, so the third "testing", at 16, is found and
        // comes back as a long.
        Assert.Equal(16L, engine.evaluateExpressionAsInteger("IndexOf('testing testing testing', 'testing', 9)"));
        // After the tested value come pairs of case and result, and the last argument is the
        // default.
        Assert.Equal("b", engine.evaluateExpressionAsString("SwitchCase(2, 1, 'a', 2, 'b', 'z')"));
    }

    [Fact]
    public void LiteralsHaveTheirTypesAndEscapes()
    {
        Assert.IsType<int>(Eval("1 + 2"));
        Assert.Equal(3, Eval("1 + 2"));
        Assert.Equal(1.5, Eval("1.5"));
        Assert.Equal(true, Eval("TRUE"));
        // After C# unescaping the expression is 'a\'b\\c', in which a backslash escapes a quote or
        // a backslash.
        Assert.Equal("a'b\\c", Eval("'a\\'b\\\\c'"));
        Assert.Equal("", Eval("''"));
        // Brackets and commas inside quotes are plain text, not argument references.
        Assert.Equal("[a,b].children", Eval("'[' + 'a,b' + '].children'"));
        Assert.Equal("n=7", Eval("'n=' + (10 - 3)"));
        // * binds tighter than +: 3*4=12, plus 2 gives 14.
        Assert.Equal(14, Eval("2 + 3 * 4"));
        Assert.Equal(3.5, Eval("7 / 2.0"));
        // Dividing two ints still gives the double 3.5, while % stays integral.
        Assert.Equal(3.5, Eval("7 / 2"));
        Assert.Equal(1, Eval("7 % 3"));
        Assert.Equal(2020, Eval("GetYear(#2020-01-05#)"));
        Assert.Equal(new DateTime(2020, 1, 5, 13, 45, 0), Eval("#2020-01-05 13:45#"));
        Assert.Equal(-3, Eval("-(1 + 2)"));
    }

    [Fact]
    public void LogicalOperatorsBindLooserThanComparisons()
    {
        var args = new Dictionary<string, object> { { "a", "foo" }, { "n", 5L }, { "x", null } };
        Assert.Equal(false, Eval("not [a]='foo'", args));
        // and binds tighter than or, and not applies only to its comparison: false or (true and
        // not false).
        Assert.Equal(true, Eval("[a]='bar' or [n]=5 and not [n]>6", args));
        Assert.Equal(true, Eval("([a]='bar' or [n]=5) and [n]<=5.0", args));
        Assert.Equal(true, Eval("[x] = NullValue() and [a] != NullValue()", args));
        // 'B' sorts before 'a', as in an ordinal comparison.
        Assert.Equal(true, Eval("'B' < 'a'", args));
        // A null argument gives null, unlike an absent one, which fails below.
        Assert.Null(Eval("[x]", args));
    }

    [Fact]
    public void ErrorsAreReported()
    {
        Exception syntax = Assert.Throws<Exception>(() => Eval("Foo("));
        Assert.StartsWith("Syntax error in expression \"Foo(\"", syntax.Message);
        Exception missing = Assert.Throws<Exception>(() => Eval("[missing] + 1"));
        Assert.StartsWith("Error in arguments for expression", missing.Message);
        Exception unknown = Assert.Throws<Exception>(() => Eval("NoSuchFunction(1)"));
        Assert.Contains("NoSuchFunction", unknown.InnerException.Message);
        // An int operand of and is not converted to a boolean; the evaluation throws.
        Assert.Throws<Exception>(() => Eval("1 and true"));
    }
}
