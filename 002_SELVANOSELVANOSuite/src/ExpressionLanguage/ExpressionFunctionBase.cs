using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    /// <summary>
    /// Base class for an expression function
    /// </summary>
    public abstract class ExpressionFunctionBase
    {
        /// <summary>
        /// Namespace for all expression functions
        /// </summary>
        public const string EXPRESSION_LANGUAGE_FUNCTIONS_NAMESPACE = "SELVANO.SELVANOSuite.ExpressionLanguage.Functions";

        /// <summary>
        /// Reference to the context
        /// </summary>
        protected WebServicesExtensions.IContextManager context;

        /// <summary>
        /// Expected number of parameters
        /// </summary>
        protected int requiredNumberOfParameters;

        /// <summary>
        /// The evaluated parameters
        /// </summary>
        protected Object[] parameters;

        /// <summary>
        /// Expression context arguments
        /// </summary>
        protected IDictionary<string, object> contextArguments;


        /// <summary>
        /// Is this available in unsafe context
        /// </summary>
        private bool disallowedInUnsafeContext;

        /// <summary>
        /// Converts argument types to some other (int32 -> int)
        /// </summary>
        private static Dictionary<string, string> TYPE_CONVERSIONS;

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public abstract Object evaluate();


        /// <summary>
        /// Static constructor
        /// </summary>
        static ExpressionFunctionBase()
        {
            // Maps lower-cased CLR type names to the names used in parameterTypes, so Int16, Int32
            // and Int64 arguments all satisfy a declared "int".
            TYPE_CONVERSIONS = new Dictionary<string, string>();
            TYPE_CONVERSIONS.Add("int16", "int");
            TYPE_CONVERSIONS.Add("int32", "int");
            TYPE_CONVERSIONS.Add("int64", "int");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="arguments">Function argument</param>
        /// <param name="context">Context reference</param>
        /// <param name="contextArguments">Expression arguments</param>
        /// <param name="requiredNumberOfParameters">How many parameters in function</param>
        public ExpressionFunctionBase(IFunctionArguments arguments, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments, int requiredNumberOfParameters, string[] parameterTypes = null, bool disallowedInUnsafeContext = false)
        {
            this.context = context;
            this.requiredNumberOfParameters = requiredNumberOfParameters;
            this.disallowedInUnsafeContext = disallowedInUnsafeContext;

            // Checked before any argument is evaluated, so a disallowed function fails without
            // running its argument expressions. Only the exact string "true" marks the context
            // unsafe.
            if (context.getOptionalApplicationSetting(WebServicesExtensions.SELVANOWebServicesExtensionsContext.UNSAFE_CONTEXT_SETTING_NAME, "false") == "true" && this.disallowedInUnsafeContext)
            {
                throw new Exception("Function \"" + GetType().Name + "\" is not allowed to be used in an unsafe context");
            }

            // A null dictionary is replaced so subclasses can read contextArguments without null
            // checks.
            if (contextArguments == null)
            {
                this.contextArguments = new Dictionary<string, object>();
            }
            else
            {
                this.contextArguments = contextArguments;
            }

            //Evaluate base class function parameters
            parameters = new Object[arguments.getParametersLength()];
            // Every argument is evaluated here, eagerly and once, before the type checks;
            // evaluate() works only on these cached values.
            for (int i = 0; i < arguments.getParametersLength(); i++)
            {
                parameters[i] = arguments.evaluateParameter(i);
            }

            // Only a minimum is enforced: extra arguments are accepted and kept.
            if (parameters.Length < requiredNumberOfParameters)
                throw new Exception("Function \"" + GetType().Name + "\" doesn't have enough parameters.");

            //Test parameter types
            if (parameterTypes != null)
            {
                // Types are compared by lower-cased simple type name, e.g. a DateTime argument
                // against "datetime". Null arguments and arguments past parameterTypes.Length are
                // not checked. "object" accepts any non-array value and "object[]" any array;
                // other array declarations compare element names, so a byte[] matches "byte[]".
                for (int i = 0; i < parameterTypes.Length; i++)
                {
                    if (i < parameters.Length && parameters[i] != null)
                    {
                        var type = parameters[i].GetType().Name.ToLower();
                        var isArrayType = parameters[i].GetType().IsArray;
                        if ((!isArrayType && convertToBasicTypes(type) != parameterTypes[i].ToLower() && parameterTypes[i].ToLower() != "object") ||
                            (isArrayType && convertToBasicTypes(type.Replace("[]", "")) != parameterTypes[i].ToLower().Replace("[]", "") && parameterTypes[i].ToLower() != "object[]"))
                        {
                            throw new Exception("In function \"" + GetType().Name + "\" " + (i + 1) + ". parameter type must be of type \"" + parameterTypes[i].ToLower() + "\". Encountered type was \"" + type + "\".");
                        }
                    }
                }

                //If some parameters are missing, set nulls
                if (parameters.Length < parameterTypes.Length)
                {
                    // Pads optional slots with null up to parameterTypes.Length so evaluate() can
                    // index them. Example: three declared types and one argument give [argument,
                    // null, null].
                    var newArr = new object[parameterTypes.Length];
                    for (int i = 0; i < parameterTypes.Length; i++)
                    {
                        if (parameters.Length > i)
                        {
                            newArr[i] = parameters[i];
                        }
                        else
                        {
                            newArr[i] = null;
                        }
                    }
                    parameters = newArr;
                }
            }

        }

        /// <summary>
        /// Converts argument types to some other (int32 -> int)
        /// </summary>
        public static string convertToBasicTypes(string inputType)
        {
            // Null or empty input is returned unchanged; otherwise the name is lower-cased before
            // lookup, so "Int32" becomes "int" and "String" becomes "string".
            if (String.IsNullOrEmpty(inputType)) return inputType;
            inputType = inputType.ToLower();
            if (TYPE_CONVERSIONS.ContainsKey(inputType)) return TYPE_CONVERSIONS[inputType];
            return inputType;
        }

        /// <summary>
        /// Helper function for converting an object array to a string array (for example for dictionary functions)
        /// </summary>
        public static string[] convertObjectArrayToStringArray(object[] inputArray)
        {
            // Null maps to null and empty to empty. Any item that is not a string, null included,
            // throws, so every output element is a non-null string.
            if (inputArray == null) return null;
            if (inputArray.Length == 0) return new string[] { };
            var newArray = new string[inputArray.Length];
            for (int i = 0; i < inputArray.Length; i++)
            {
                if (!(inputArray[i] is String))
                    throw new Exception("Tried to convert an object array into string array and encountered an item which was not string");
                newArray[i] = (String)inputArray[i];
            }
            return newArray;
        }

    }
}
