/*
 * Resolves and runs named expression functions and evaluates expression strings, writing a verbose
 * log entry at the start and end of each. Every Expression it builds is constructed with this
 * engine. Function lookup tries the application namespace first and then the built-in function
 * namespace, creates an instance of the found class and stores its result in the arguments. The
 * typed evaluate methods all call evaluateExpressionAsObject and then check the runtime type of
 * its result. Types that are found are cached per engine instance.
 */
namespace SELVANO.SELVANOSuite.ExpressionLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;

/// <summary>
/// Class which provides calculation of an expression based on defined dataset.
/// </summary>
public class ExpressionEngine : IExpressionEngine
{
    private IContextManager context;
    /// <summary>
    /// Optional namespace searched for application functions before the built-in ones; a null or
    /// empty value skips that search.
    /// </summary>
    private string applicationExpressionFunctionsNamespace;

    public ExpressionEngine(IContextManager context, string applicationExpressionFunctionsNamespace)
    {
        this.context = context;
        this.applicationExpressionFunctionsNamespace = applicationExpressionFunctionsNamespace;
    }

    public void evaluateAdditionalFunction(string name, IFunctionArguments args, IDictionary<string, object> contextArguments)
    {
        this.context.getLogger().writeLog("Start function: " + name, LogLevel.Verbose);
        // Classes are looked up by lowercased name, so a call written as SelectXmlElement resolves
        // to the class selectxmlelement.
        string nameInLower = name.ToLower();

        Type type = null;
        // try to find custom object from application
        if(!string.IsNullOrEmpty(this.applicationExpressionFunctionsNamespace))
            type = this.findType(applicationExpressionFunctionsNamespace + "." + nameInLower);

        // The built-in namespace is searched only when the application namespace gave no type, so
        // an application class with a built-in's name replaces it.
        if(type == null) {
            // try to find dataset function implementation
            type = this.findType(ExpressionFunctionBase.EXPRESSION_LANGUAGE_FUNCTIONS_NAMESPACE + "." + nameInLower);
        }


        // When neither namespace holds the type, nothing is set on args and no error is raised
        // here.
        if(type != null) {
            // found function, evaluate
            try {
                // The class needs a constructor taking the arguments, the context manager and the
                // context arguments in that order. Failures in construction and in evaluation are
                // both rewrapped with the function name, and the original becomes the inner
                // exception.
                ExpressionFunctionBase exprFunction = (ExpressionFunctionBase)Activator.CreateInstance(type, args, this.context, contextArguments);
                args.setResult(exprFunction.evaluate());
            } catch(Exception ex) {
                throw new Exception("Error in calculating function \"" + name + "\"", ex);
            }
            this.context.getLogger().writeLog("End function: " + name, LogLevel.Verbose);
        }

    }

    public object evaluateExpressionAsObject(string inputString, IDictionary<string, object> arguments = null)
    {
        // Null or empty input yields null without parsing or logging.
        if(string.IsNullOrEmpty(inputString))
            return null;

        this.context.getLogger().writeLog("Start expression: " + inputString, LogLevel.Verbose);

        IExpression expression = new Expression(inputString, this);
        // Arguments are set before the syntax check. The ArgumentException catch below must stay
        // ahead of the general one, or it would never be reached.
        expression.setExpressionArguments(arguments);
        if(expression.HasErrors())
            throw new Exception("Syntax error in expression \"" + inputString + "\". Description: " + expression.getError());

        try {
            object ret = expression.Evaluate();
            this.context.getLogger().writeLog("End expression: " + inputString, LogLevel.Verbose);
            return ret;
        } catch(ArgumentException ex) {
            throw new Exception("Error in arguments for expression \"" + inputString + "\". Note that it's not possible to use reserved names for arguments.", ex);
        } catch(Exception ex) {
            throw new Exception("Calculation error in expression \"" + inputString + "\". Description: " + expression.getError(), ex);
        }
    }

    /// <summary>
    /// Same flow as evaluateExpressionAsObject, but for an expression built beforehand, for example
    /// by convertToExpression. A null expression yields null.
    /// </summary>
    public object evaluateExpression(IExpression expression, IDictionary<string, object> arguments = null)
    {
        if(expression == null)
            return null;

        this.context.getLogger().writeLog("Start expression: " + expression.getExpressionAsString(), LogLevel.Verbose);
        expression.setExpressionArguments(arguments);
        if(expression.HasErrors())
            throw new Exception("Syntax error in expression \"" + expression.getExpressionAsString() +
                "\". Description: " + expression.getError());

        try {
            object ret = expression.Evaluate();
            this.context.getLogger().writeLog("End expression: " + expression.getExpressionAsString(), LogLevel.Verbose);
            return ret;
        } catch(ArgumentException ex) {
            throw new Exception("Error in arguments for expression \"" + expression.getExpressionAsString() + "\". Note that it's not possible to use reserved names for arguments.", ex);
        } catch(Exception ex) {
            throw new Exception("Calculation error in expression \"" + expression.getExpressionAsString() + "\". Description: " + expression.getError(), ex);
        }
    }

    public string evaluateExpressionAsString(string expression, IDictionary<string, object> arguments = null)
    {
        object obj = this.evaluateExpressionAsObject(expression, arguments);
        // A null result fails this check too, so the typed methods never return null.
        if(!(obj is string))
            throw new Exception("Expression was not evaluated as string. Expression: " + expression);
        return (string)obj;
    }

    public DateTime evaluateExpressionAsDate(string expression, IDictionary<string, object> arguments = null)
    {
        object obj = this.evaluateExpressionAsObject(expression, arguments);
        if(!(obj is DateTime))
            throw new Exception("Expression was not evaluated as date. Expression: " + expression);
        return (DateTime)obj;
    }

    public bool evaluateExpressionAsBoolean(string expression, IDictionary<string, object> arguments = null)
    {
        object obj = this.evaluateExpressionAsObject(expression, arguments);
        if(!(obj is bool))
            throw new Exception("Expression was not evaluated as boolean. Expression: " + expression);
        return (bool)obj;
    }

    public long evaluateExpressionAsInteger(string expression, IDictionary<string, object> arguments = null)
    {
        object obj = this.evaluateExpressionAsObject(expression, arguments);
        // Only 16-, 32- and 64-bit signed integers pass, and they are widened to long. An Int32 of
        // 5 returns 5L, while a double 5.0 or a byte is rejected.
        if(!(obj is Int16) && !(obj is Int32) && !(obj is Int64))
            throw new Exception("Expression was not evaluated as integer. Expression: " + expression);
        return Convert.ToInt64(obj);
    }

    public IExpression convertToExpression(string inputString)
    {
        // Empty input becomes a NullValue() call, so callers always get an expression object.
        if(string.IsNullOrEmpty(inputString))
            return new Expression("NullValue()", this);
        return new Expression(inputString, this);
    }

    private Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

    /// <summary>
    /// Each assembly loaded in the current app domain is asked for the full name, and the first hit
    /// is cached. Names that are not found are not cached, so every later lookup of them scans all
    /// assemblies again and returns null.
    /// </summary>
    public Type findType(string typeName)
    {
        Type type;
        if(!this.typeCache.TryGetValue(typeName, out type)) {
            foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                type = assembly.GetType(typeName);
                if(type != null) {
                    this.typeCache[typeName] = type;
                    return type;
                }
            }
        }
        return type;
    }

}
