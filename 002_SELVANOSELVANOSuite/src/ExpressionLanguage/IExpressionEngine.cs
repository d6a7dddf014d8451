using System;
using System.Collections;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage {
	/// <summary>
	/// Expression engine which can evaluate expressions written in SELVANO Expression language. Evaluated 
	/// expressions can be for example string concatenation, addition, substraction and 
	/// many kind of math functions. 
	/// 
	/// Example: "SUMOF(Indicator1,duration=\"2MonthsPlus\")"
	/// </summary>
	public interface IExpressionEngine
	{
        /// <summary>
        /// Evaluate expression as an object.
        /// </summary>
        /// <param name="inputString">Expression as a string.</param>
        /// <param name="arguments">Parameters when exposed in the expression by a colon character as in ":param1".</param>
        /// <returns>Evaluated expression as String, DateTime, Double or Boolean</returns>
        object evaluateExpressionAsObject(string inputString, IDictionary<string, object> arguments = null);

        /// <summary>
        /// Evaluate given IExpression instance.
        /// </summary>
        /// <param name="expression">Expression instance.</param>
        /// <param name="arguments">Parameters when exposed in the expression by a colon character as in ":param1".</param>
        /// <returns>Evaluated expression as String, DateTime, Double or Boolean. </returns>
        object evaluateExpression(IExpression expression, IDictionary<string, object> arguments = null);

        /// <summary>
        /// Evaluate expression and convert to string.
        /// </summary>
        /// <param name="expression">Expression as a string.</param>
        /// <param name="arguments">Parameters when exposed in the expression by a colon character as in ":param1".</param>
        /// <returns>Evaluated expression as a string.</returns>
        string evaluateExpressionAsString(string expression, IDictionary<string, object> arguments = null);

        /// <summary>
        /// Evaluate expression and convert to DateTime.
        /// </summary>
        /// <param name="expression">Expression as a string.</param>
        /// <param name="arguments">Parameters when exposed in the expression by a colon character as in ":param1".</param>
        /// <returns>Evaluated expression as DateTime.</returns>
        DateTime evaluateExpressionAsDate(string expression, IDictionary<string, object> arguments = null);

        /// <summary>
        /// Evaluate expression and convert to boolean.
        /// </summary>
        /// <param name="expression">Expression as a string.</param>
        /// <param name="arguments">Parameters when exposed in the expression by a colon character as in ":param1".</param>
        /// <returns>Evaluated expression as a boolean.</returns>
        Boolean evaluateExpressionAsBoolean(string expression, IDictionary<string, object> arguments = null);

        /// <summary>
        /// Evaluate expression and convert to integer.
        /// </summary>
        /// <param name="expression">Expression as a string.</param>
        /// <param name="arguments">Parameters when exposed in the expression by a colon character as in ":param1".</param>
        /// <returns>Evaluated expression as an integer.</returns>
        Int64 evaluateExpressionAsInteger(string expression, IDictionary<string, object> arguments = null);

        /// <summary>
        /// Convert a string to IExpression instance.
        /// </summary>
        /// <param name="inputString">Expression as a string.</param>
        /// <returns>Converted IExpression instance.</returns>
        IExpression convertToExpression(string inputString);	

		/// <summary>
		/// <para>Use delegate object to define your own custom functions.</para>
		/// 
		/// <para>Remember to use ToLower() in your string comparison functions since all function names are lowercase in input because of Expression Engine's case sensitivity.</para>
		/// 
		/// <example>
		/// <code>void extensions(string name, IFunctionArguments args, IDictionary contextArguments)
		///{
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
		///}
		///</code>
		///</example>
		/// <para>Parameter 'name' is function's name.</para>
		/// <para>Parameter 'args' contains the arguments which have been given to this custom function. First parameter can be accessed with args.evaluateParameter(0).</para>
		/// <para>Parameter 'args' provides a way to set the function's return value using setResult-method.</para>
		/// <para>It is also possible to nest methods but nesting methods must be done manually by calling the related method. </para>
		/// <para>For example to get the forecast of foo, 
		/// the expression should be "getforecast(foo)" and the delegate object should be something like this: </para>
		/// 
		/// <example>
		///<code>if (name == "getforecast")
		///{
	    ///	 string indicatorId = (string) args.evaluateParameter(0); // "foo"
		///	 string expression = "TREND(" + indicatorId + ")";
		///	 object returnObject = evaluateExpressionAsObject(expression);
		///	 args.setResult(returnObject);
		///}
		///</code>
		///</example>
		///
		/// <para>You can also have your custom functions to accept multiple values for one argument. These can then be
		/// iterated by the function caller as this:
		/// 
		/// <example>
		/// "CUSTOMFUNCTION({Indicator2,duration='Current'};{Indicator1,duration='2MonthsPlus',statistic='Mean'};{\"string\";\"string two\"};{1,'2'})"
		/// </example>
		/// 
		/// <para>"args" object has useful, public methods getParametersLength() and evaluateParameter(). With these two methods this argument type can be iterated easily.</para>
		/// 
		/// 
		/// </para>
		/// <para>Remember to call setResult-method to return a value, preferably the basic types: String, Double or DateTime.</para>
		/// </summary>
		void evaluateAdditionalFunction(string name, IFunctionArguments args, IDictionary<string, object> contextArguments);
	}
}
