using NCalc.Domain;
using System;

namespace SELVANO.SELVANOSuite.ExpressionLanguage {
    /// <summary>
    /// <para>Use IFunctionArguments to define your own custom functions.</para>
    /// 
    /// <example>
	/// <code>
    /// expressionEngine.evaluateAdditionalFunction += delegate(string name, IFunctionArguments args, IDictionary contextArguments)
    ///{
    ///    if (name == "getforecast")
    ///    {
    ///         string indicatorId = (string) args.evaluateParameter(0); // "foo"
    ///        string expression = "TREND(" + indicatorId + ")";
    ///        object returnObject = evaluateExpressionAsObject(expression);
    ///        args.setResult(returnObject);
    ///    }
    ///
    ///    if (name == "reverse")
    ///    {
    ///        string stringToBeReversed = (string) args.evaluateParameter(0);
    ///        char[] charArray = stringToBeReversed.ToCharArray();
    ///        Array.Reverse(charArray);
    ///        string reversed =  new string(charArray);
    ///        args.setResult(reversed);
    ///    }    
    ///
    ///    if (name == "helloworld")
    ///    {
    ///        string firstName = (string)args.evaluateParameter(0);
    ///        args.setResult("Hello " + firstName);
    ///    }
    ///};
    ///</code>
    ///</example>
    /// <para>Parameter 'name' is function's name.</para>
	/// <para>Parameter 'args' contains the arguments which have been given to this custom function. First parameter can be accessed with args.evaluateParameter(0).</para>
	/// <para>Parameter 'args' provides a way to set the function's return value using setResult-method.</para>
	/// <para>It is also possible to nest methods but nesting methods must be done manually by calling the related method. </para>
	/// <para>For example to get the forecast of foo above, the expression should be "getforecast(foo)" and the delegate object should be something like this: </para>
    /// <para></para>
    /// <para>You can also have your custom functions to accept multiple values for one argument. These can be
    /// iterated by the function caller as this:
    /// 
    /// <example>
    /// "CUSTOMFUNCTION({Indicator2,duration='Current'};{Indicator1,duration='2MonthsPlus',statistic='Mean'};{\"string\";\"string two\"};{1,'2'})"
    /// </example>
    /// 
    /// <para>"args" object has useful, public methods getParametersLength() and evaluateParameter(). With these two methods this argument type can be iterated easily.</para>
    /// 
    /// 
    /// <para>Remember to call setResult-method to return a value, preferably the basic types: String, Double or DateTime.</para>
    /// </summary>
    public interface IFunctionArguments {
        /// <summary>
        /// Evaluate a parameter given to a function.
        /// </summary>
        /// <param name="index">Zero-index based parameter index.</param>
        /// <returns>Evaluated parameter as a String, DateTime, Double or a Boolean</returns>
        object evaluateParameter(int index);

        /// <summary>
        /// Retrieve count of arguments given to a function.
        /// </summary>
        /// <returns></returns>
        int getParametersLength();

        /// <summary>
        /// Get result that has been set with SELVANO's expression engine.
        /// </summary>
        /// <returns>Result inside a function as an object of a String, DateTime, Double or a Boolean</returns>
        object getResult();

        /// <summary>
        /// Set result that is given to SELVANO's expression engine as a function's result, for example an indicator's value.
        /// </summary>
        /// <param name="result">Result as an object of a String, DateTime, Double or a Boolean</param>
        void setResult(object result);
    }
}
