using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage {
	/// <summary>
	/// Interface for SELVANO expressions.
	/// </summary>
	public interface IExpression
	{
		/// <summary>
		/// Evaluate this IExpression
		/// </summary>
		/// <returns>Evaluated expression as String, DateTime or Double</returns>
		object Evaluate();

        /// <summary>
        /// Set expression arguments given with colon character, for example ":param1".
        /// </summary>
        /// <param name="arguments">Expression arguments</param>
        void setExpressionArguments(IDictionary<string, object> arguments);

        /// <summary>
        /// Check whether syntax errors exist.
        /// </summary>
        /// <returns>True if yes.</returns>
        bool HasErrors();

        /// <summary>
        /// Retrieve syntax errors as a string.
        /// </summary>
        /// <returns>Syntax errors as a string.</returns>
        string getError();
		
		/// <summary>
		/// Get expression as a string.
		/// </summary>
		/// <returns>Expression string.</returns>
		string getExpressionAsString();
	}
}
