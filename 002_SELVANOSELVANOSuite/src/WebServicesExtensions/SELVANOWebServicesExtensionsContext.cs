/*
 * Holds the application settings for one run and the service objects built from them, and gives
 * expression functions typed access to both. The constructor writes missing defaults into the
 * settings dictionary and validates and parses the WCF security and authentication modes. After
 * parsing, it creates only the services named in enabledContextServices; the web services client
 * depends on the parsed modes. Service getters throw when their service was not created, except
 * the expression engine getter. Static helpers convert, display and compare values, clean file
 * names and XML text, merge dictionaries and crop images, and Dispose releases the created
 * clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using System.Security;
using System.Drawing;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    public class SELVANOWebServicesExtensionsContext : IContextManager, IDisposable
    {
        #region CONSTANTS
        public const string WEB_SERVICE_ENDPOINT_NAME = "WSHttpBinding_IService";
        public const string EXPRESSION_LANGUAGE_VERSION = "1.5.0 (2016-02-28)";
        /// <summary>
        /// removeInvalidFileNameChars removes every character in this string.
        /// </summary>
        public const string ILLEGAL_CHARACTERS_IN_FILENAMES = "/\\?*:|\"<>";
        public const string DEFAULT_DATEFORMAT = "dd-MM-yyyy";
        /// <summary>
        /// A custom .NET date pattern in ISO 8601 order with milliseconds and a UTC offset.
        /// </summary>
        public const string XML_DATEFORMAT = "yyyy-MM-ddTHH:mm:ss.fffzzz";
        public const string DEFAULT_IMAGE_FORMAT = "png";

        /// <summary>
        /// These are the keys into contextSettings; each also appears in DEFAULT_PARAMETERS, so
        /// each exists once the constructor has run.
        /// </summary>
        public const string APPLICATION_VERSION_SETTING_NAME = "applicationversion";
        public const string APPLICATION_EXPRESSION_FUNCTIONS_NAMESPACE_SETTING_NAME = "applicationexpressionfunctionsnamespace";
        /// <summary>
        /// This key and PASSWORD_SETTING_NAME are the two that the applicationsetting expression
        /// function refuses to return.
        /// </summary>
        public const string SELVANO_WEB_SERVICES_SESSION_ID_SETTING_NAME = "webservicesessionid";
        public const string SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME = "qprwebserviceaddress";
        public const string WCF_SECURITY_MODE_SETTING_NAME = "wcfsecuritymode";
        public const string SELVANO_AUTHENTICATION_MODE_SETTING_NAME = "qprauthenticationmode";
        public const string USERNAME_SETTING_NAME = "username";
        public const string PASSWORD_SETTING_NAME = "password";
        public const string LOGGING_MODE_SETTING_NAME = "loggingmode";
        public const string UNSAFE_CONTEXT_SETTING_NAME = "unsafecontext";

        /// <summary>
        /// These are the services the caller asked for; the constructor creates a service only when
        /// it appears here.
        /// </summary>
        protected ContextService[] enabledContextServices;
        /// <summary>
        /// Parsed once from the wcfsecuritymode setting in the constructor and passed to each
        /// WebServicesClient that initWebServicesClient builds.
        /// </summary>
        protected WCFSecurityMode wcfSecurityMode;
        /// <summary>
        /// Parsed once from the qprauthenticationmode setting in the constructor and also passed to
        /// each WebServicesClient.
        /// </summary>
        protected SELVANOAuthenticationMode selvanoAuthenticationMode;

        /// <summary>
        /// Name and default value pairs, ten rows of two columns. The constructor adds a row only
        /// when the caller did not supply that key, so a supplied empty string still wins over the
        /// default.
        /// </summary>
        public static readonly string[,] DEFAULT_PARAMETERS = { { APPLICATION_VERSION_SETTING_NAME, EXPRESSION_LANGUAGE_VERSION },
                                                           { WCF_SECURITY_MODE_SETTING_NAME, "none" }, {SELVANO_AUTHENTICATION_MODE_SETTING_NAME, "password" }, 
                                                         {APPLICATION_EXPRESSION_FUNCTIONS_NAMESPACE_SETTING_NAME,""},
                                                          {USERNAME_SETTING_NAME, "" }, { PASSWORD_SETTING_NAME, "" },
                                                        { SELVANO_WEB_SERVICES_SESSION_ID_SETTING_NAME, "" }, {SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME, ""},
                                                          {LOGGING_MODE_SETTING_NAME, "error" }, { UNSAFE_CONTEXT_SETTING_NAME, "false"}
                                                         };
        #endregion

        #region MEMBER VARIABLES
        // Services   
        protected ILogger logger = null;
        protected IFileStore fileStore = null;
        protected IWebServicesClient webServiceClient = null;
        protected IModellingClient modellingClient = null;
        protected IMetricsClient metricsClient = null;
        /// <summary>
        /// Unlike the other service getters, getExpressionEngine returns this field even while it
        /// is null.
        /// </summary>
        protected IExpressionEngine expressionEngine = null;
        // Settings
        protected Dictionary<string, string> contextSettings = new Dictionary<string, string>();

        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// enabledContextServices must not be null, because Contains is called on it once the
        /// settings are validated.
        /// </summary>
        public SELVANOWebServicesExtensionsContext(Dictionary<string, string> applicationParameters, ContextService[] enabledContextServices)
        {
            // The dictionary is stored by reference, not copied, so the defaults added below and
            // later setApplicationSetting calls also change the caller's dictionary.
            contextSettings = applicationParameters;
            this.enabledContextServices = enabledContextServices;
            // Get all defaults to parameters
            for (int i = 0; i < DEFAULT_PARAMETERS.Length / 2; i++)
            {
                // Length of a two-dimensional array counts all cells, so Length / 2 is the row
                // count, 10 here.
                if (!contextSettings.ContainsKey(DEFAULT_PARAMETERS[i, 0])) contextSettings.Add(DEFAULT_PARAMETERS[i, 0], DEFAULT_PARAMETERS[i, 1]);
            }
            // Checks for settings that cannot be checked elsewhere without logically duplicating the switch with two copies
            // The check runs before the switch so an unknown value fails with a message instead of
            // falling into the notconfigured default.
            if (!(new string[] { "none", "message", "transport", "transportwithmessagecredential", "notconfigured" }).Contains(getMandatoryApplicationSetting(WCF_SECURITY_MODE_SETTING_NAME).ToLower()))
            {
                throw new Exception(@"wcfsecuritymode is not configured properly. It must be one of following: none, message, transport, transportwithmessagecredential, notconfigured. Found value is " + getMandatoryApplicationSetting(WCF_SECURITY_MODE_SETTING_NAME));
            }
            // Matching uses the lowercased value, so "Message" becomes message; "notconfigured"
            // reaches the default branch because the check above admitted it.
            switch (getMandatoryApplicationSetting(WCF_SECURITY_MODE_SETTING_NAME).ToLower())
            {
                case "none":
                    wcfSecurityMode = WCFSecurityMode.none;
                    break;
                case "message":
                    wcfSecurityMode = WCFSecurityMode.message;
                    break;
                case "transport":
                    wcfSecurityMode = WCFSecurityMode.transport;
                    break;
                case "transportwithmessagecredential":
                    wcfSecurityMode = WCFSecurityMode.transportwithmessagecredential;
                    break;
                default:
                    wcfSecurityMode = WCFSecurityMode.notconfigured;
                    break;

            }
            // This is the same validate-then-switch pattern; fixedcredentials passes this check
            // and takes the switch's default branch, which sets password mode.
            if (!(new string[] { "password", "windows", "passedsession","fixedcredentials" }).Contains(getMandatoryApplicationSetting(SELVANO_AUTHENTICATION_MODE_SETTING_NAME).ToLower()))
                throw new Exception(@"qprauthenticationmode is not configured properly. It must be one of following: password, windows, passedsession, fixedcredentials. Found value is " + getMandatoryApplicationSetting(SELVANO_AUTHENTICATION_MODE_SETTING_NAME));
            switch (getMandatoryApplicationSetting(SELVANO_AUTHENTICATION_MODE_SETTING_NAME).ToLower())
            {
                case "password":
                    selvanoAuthenticationMode = SELVANOAuthenticationMode.password;
                    break;
                case "windows":
                    selvanoAuthenticationMode = SELVANOAuthenticationMode.windows;
                    break;
                case "passedsession":
                    selvanoAuthenticationMode = SELVANOAuthenticationMode.passedsession;
                    break;
                default:
                    selvanoAuthenticationMode = SELVANOAuthenticationMode.password;
                    break;
            }
            // Windows authentication is refused only with security mode none or transport;
            // message, transportwithmessagecredential and notconfigured pass.
            if (selvanoAuthenticationMode == SELVANOAuthenticationMode.windows && (wcfSecurityMode == WCFSecurityMode.none || wcfSecurityMode == WCFSecurityMode.transport))
                throw new Exception(@"When qprauthenticationmode is ""windows"", wcfsecuritymode must be ""message"".");

            // Initialize context services
            if (enabledContextServices.Contains(ContextService.WebServices))
                initWebServicesClient();
            // Modelling, metrics and expression engine services receive this context while the
            // constructor is still running. The logger is created last, so getLogger would throw
            // if one of them asked for it during its own construction.
            if (enabledContextServices.Contains(ContextService.ModelingClient))
                modellingClient = new ModellingClient(this);
            if (enabledContextServices.Contains(ContextService.MetricsClient))
                metricsClient = new MetricsClient(this);
            // The engine receives the functions namespace setting, which is an empty string unless
            // configured.
            if (enabledContextServices.Contains(ContextService.ExpressionEngine))
                expressionEngine = new ExpressionEngine(this, getMandatoryApplicationSetting(APPLICATION_EXPRESSION_FUNCTIONS_NAMESPACE_SETTING_NAME));
            if (enabledContextServices.Contains(ContextService.Logger))
                logger = new MemoryLogger(this);
        }
        #endregion

        #region CONTEXT METHODS

        // Services
        public void initWebServicesClient()
        {
            // Session id, address, user name and password are read from the current settings on
            // each call. Calling this again after setApplicationSetting therefore builds a client
            // from the new values and replaces the field.
            webServiceClient = new WebServicesClient(this, wcfSecurityMode, selvanoAuthenticationMode,
                getMandatoryApplicationSetting(SELVANO_WEB_SERVICES_SESSION_ID_SETTING_NAME),
                getMandatoryApplicationSetting(SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME),
                getMandatoryApplicationSetting(USERNAME_SETTING_NAME),
                getMandatoryApplicationSetting(PASSWORD_SETTING_NAME),
                WEB_SERVICE_ENDPOINT_NAME);
        }

        /// <summary>
        /// Alias of getModellingClient, with the same error when the service is absent.
        /// </summary>
        public IModellingClient getModelingClient()
        {
            return getModellingClient();
        }

        public object getService(ContextService service)
        {
            // Any value not listed falls through to getFileStore, which throws while fileStore is
            // null.
            switch (service)
            {
                case ContextService.WebServices: return getWebServicesClient();
                case ContextService.MetricsClient: return getMetricsClient();
                case ContextService.ModelingClient: return getModellingClient();
                case ContextService.Logger: return getLogger();
                case ContextService.ExpressionEngine: return getExpressionEngine();
                default: return getFileStore();
            }
        }
        /// <summary>
        /// This getter and the ones after it throw rather than return null when their service was
        /// not created in the constructor.
        /// </summary>
        public ILogger getLogger()
        {
            if (logger == null) throw new Exception("Logger service is not available for this context.");
            return logger;
        }
        public IFileStore getFileStore()
        {
            if (fileStore == null) throw new Exception("File stores service is not available for this context.");
            return fileStore;
        }
        public IWebServicesClient getWebServicesClient()
        {
            if (webServiceClient == null) throw new Exception("Web Services service is not available for this context.");
            return webServiceClient;
        }
        /// <summary>
        /// Returns null when the ExpressionEngine service was not enabled, so callers that use it
        /// directly, such as addcolumn, need that service.
        /// </summary>
        public IExpressionEngine getExpressionEngine()
        {
            return expressionEngine;
        }

        public IModellingClient getModellingClient()
        {
            if (modellingClient == null) throw new Exception("Modeling Client service is not available for this context.");
            return modellingClient;
        }

        public IMetricsClient getMetricsClient()
        {
            if (metricsClient == null) throw new Exception("Metrics Client service is not available for this context.");
            return metricsClient;
        }

        // Settings
        public string getParameterValueAsString(string parameterName, bool errorIfEmpty = false)
        {
            // A missing parameter reads as an empty string; with errorIfEmpty, both a missing and
            // an empty value throw.
            string value = getOptionalApplicationSetting(parameterName, "");
            if (errorIfEmpty && string.IsNullOrEmpty(value)) throw new Exception("Parameter \"" + parameterName + "\" was not given.");
            return value;
        }

        public Int64 getParameterValueAsInteger(string parameterName, bool errorIfEmpty = false)
        {
            string value = getParameterValueAsString(parameterName, errorIfEmpty);
            // An empty value gives 0; otherwise parsing uses the invariant culture, so "42" gives
            // 42, while "4.2" or "1,000" throw a FormatException.
            return string.IsNullOrEmpty(value) ? 0 : Int64.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public double? getParameterValueAsDouble(string parameterName, bool errorIfEmpty = false)
        {
            string value = getParameterValueAsString(parameterName, errorIfEmpty);
            // An empty value gives null rather than 0, so an unset value and zero differ; "1.5"
            // parses as 1.5 in any culture.
            if (string.IsNullOrEmpty(value)) return null;
            return double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public string getParameterValueAsMultiple(string parameterName, bool errorIfEmpty = false)
        {
            // Returns the raw value with its {}{}{} separators still in place.
            return getParameterValueAsString(parameterName, errorIfEmpty);
        }

        /// <summary>
        /// Multiple selections are separated by '{}{}{}' in the raw value.
        /// </summary>
        public List<string> getParameterValueAsMultipleList(string parameterName, bool errorIfEmpty = false)
        {
            string value = getParameterValueAsString(parameterName, errorIfEmpty);
            if (string.IsNullOrEmpty(value)) return new List<string>();
            // StringSplitOptions.None keeps empty items, so "a{}{}{}b" gives [a, b] and "a{}{}{}"
            // gives [a, ""].
            return value.Split(new string[] { "{}{}{}" }, StringSplitOptions.None).ToList();
        }

        public string getParameterValueAsQuotedMultipleString(string parameterName, bool errorIfEmpty = false)
        {
            // Each item is wrapped in double quotes and the items are joined with commas, so
            // "a{}{}{}b" becomes "a","b" and an empty value becomes an empty string. Quotes inside
            // items are kept as they are.
            return string.Join(",", getParameterValueAsMultipleList(parameterName, errorIfEmpty).Select(item => "\"" + item + "\""));
        }

        public IExpression getParameterValueAsExpression(string parameterName, bool errorIfEmpty = false)
        {
            // A missing or empty parameter is passed to convertToExpression as an empty string
            // unless errorIfEmpty is set.
            return getExpressionEngine().convertToExpression(getParameterValueAsString(parameterName, errorIfEmpty));
        }

        public List<string> getParameterSetAsMultipleList(string elementName)
        {
            // Always passes errorIfEmpty as false, so a missing element yields an empty list.
            return getParameterValueAsMultipleList(elementName);
        }

        public int? getTriggerModelVersion()
        {
            // triggermodelversion has no default, so an absent or empty setting gives null; any
            // other value is parsed as an invariant-culture int and throws if it is not numeric.
            string value = getOptionalApplicationSetting("triggermodelversion");
            if (string.IsNullOrEmpty(value)) return null;
            return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public string getApplicationSetting(string settingName)
        {
            // Behaves like getOptionalApplicationSetting with no default, giving null for a
            // missing key.
            return getOptionalApplicationSetting(settingName);
        }

        public string getMandatoryNotEmptyApplicationSetting(string settingName)
        {
            // Throws for a missing key through getMandatoryApplicationSetting, and also for a key
            // whose value is null or empty.
            string result = getMandatoryApplicationSetting(settingName);
            if (string.IsNullOrEmpty(result)) throw new Exception("Setting \"" + settingName + "\" is empty although it must contain a value.");
            return result;
        }
        public string getMandatoryApplicationSetting(string settingName)
        {
            // Only a missing key throws; an empty value, such as the default username, is
            // returned.
            if (!contextSettings.ContainsKey(settingName)) throw new Exception("Setting \"" + settingName + "\" is not found. This is probably an error in the application configuration.");
            return contextSettings[settingName];
        }

        public string getOptionalApplicationSetting(string settingName, string defaultValue = null)
        {
            // A stored value is returned even when it is empty; defaultValue applies only to a
            // missing key.
            if (contextSettings.ContainsKey(settingName)) return contextSettings[settingName];
            return defaultValue;
        }
        public void setApplicationSetting(string name, string value)
        {
            // Adds or overwrites the value; because the dictionary is shared, the caller sees the
            // change, and later mandatory lookups, such as in initWebServicesClient, read the new
            // value.
            contextSettings[name] = value;
        }

        public Dictionary<string, string> getApplicationSettings()
        {
            // This is a copy, so changes to the returned dictionary do not reach the context's
            // settings.
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string key in contextSettings.Keys)
            {
                result.Add(key, contextSettings[key]);
            }
            return result;
        }

        public string getApplicationVersion()
        {
            // Reads the indexer directly; the constructor default puts EXPRESSION_LANGUAGE_VERSION
            // here unless applicationParameters supplied its own applicationversion.
            return contextSettings[APPLICATION_VERSION_SETTING_NAME];
        }
        public string getExpressionLanguageVersion()
        {
            return EXPRESSION_LANGUAGE_VERSION;
        }
        #endregion
        #region PUBLIC STATIC HELPER METHODS
        public static string removeInvalidFileNameChars(string input)
        {
            if (input == null) return null;
            string result = "";
            // A character is kept only when it is absent from ILLEGAL_CHARACTERS_IN_FILENAMES, so
            // "a/b?.txt" becomes "ab.txt"; a null input returns null.
            for (int i = 0; i < input.Length; i++)
            {
                if (!ILLEGAL_CHARACTERS_IN_FILENAMES.Contains(Convert.ToString(input[i])))
                {
                    result += input[i];
                }
            }
            return result;
        }

        public static string removeInvalidXMLChars(string input)
        {
            return System.Text.RegularExpressions.Regex.Replace(input, @"[\u0000-\u0008\u000B\u000C\u000E-\u001F]", "");
        }
        public static string getValueFromDictionary(Dictionary<string, string> dictionary, string key)
        {
            string value;
            // A missing key and a stored null both return null.
            if (dictionary.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
        /// <summary>
        /// On duplicate keys the value from dictionary1 wins, so {a:1} merged with {a:2, b:3} gives
        /// {a:1, b:3}; a null dictionary2 returns a copy of dictionary1.
        /// </summary>
        public static Dictionary<TKey, TValue> mergeDictionaries<TKey, TValue>(Dictionary<TKey, TValue> dictionary1, Dictionary<TKey, TValue> dictionary2)
        {
            Dictionary<TKey, TValue> newDictionary = new Dictionary<TKey, TValue>();
            foreach (TKey key in dictionary1.Keys)
            {
                newDictionary.Add(key, dictionary1[key]);
            }
            if (dictionary2 == null) return newDictionary;
            foreach (TKey key in dictionary2.Keys)
            {
                if (!newDictionary.ContainsKey(key))
                {
                    newDictionary.Add(key, dictionary2[key]);
                }
            }
            return newDictionary;
        }
        public static Bitmap cropImage(Bitmap image, Color backgroundColor)
        {
            // int.MinValue marks a bound that has not been found yet; each scan stops at the first
            // column or row holding a pixel unlike backgroundColor.
            int xMin = int.MinValue, xMax = int.MinValue, yMin = int.MinValue, yMax = int.MinValue;
            // Left
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    // Color.Equals also compares whether a color is named, and GetPixel returns
                    // unnamed colors, so backgroundColor must come from Color.FromArgb for
                    // background pixels to match.
                    if (!(image.GetPixel(x, y).Equals(backgroundColor)))
                    {
                        xMin = x;
                        break;
                    }
                }
                if (xMin != int.MinValue) break;
                // If the left scan reaches the last column without a hit, the whole image is
                // background and null is returned, so the three later scans always find their
                // bound.
                if (x == image.Width - 1) { return null; }
            }
            // Right
            for (int x = image.Width - 1; x >= xMin; x--)
            {
                // The right scan can stop at xMin because that column is known to hold a
                // foreground pixel.
                for (int y = 0; y < image.Height; y++)
                {
                    if (!(image.GetPixel(x, y).Equals(backgroundColor)))
                    {
                        xMax = x;
                        break;
                    }
                }
                if (xMax != int.MinValue) break;
            }
            // Top
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (!(image.GetPixel(x, y).Equals(backgroundColor)))
                    {
                        yMin = y;
                        break;
                    }
                }
                if (yMin != int.MinValue) break;
            }
            // Bottom
            for (int y = image.Height - 1; y >= yMin; y--)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (!(image.GetPixel(x, y).Equals(backgroundColor)))
                    {
                        yMax = y;
                        break;
                    }
                }
                if (yMax != int.MinValue) break;
            }
            // Bounds are inclusive, hence the + 1. With foreground pixels at (1,2) and (3,1), xMin
            // 1, xMax 3, yMin 1 and yMax 2 give a 3 by 2 rectangle at (1,1). Clone returns a new
            // bitmap and leaves image unchanged.
            return image.Clone(new Rectangle(xMin, yMin, xMax - xMin + 1, yMax - yMin + 1), image.PixelFormat);
        }
        public static string convertObjectToString(object input, string dateFormat)
        {
            // Null becomes an empty string, whereas presentObjectAsString shows [null].
            if (input == null)
            {
                return "";
            }
            if (input is DateTime)
            {
                return ((DateTime)input).ToString(dateFormat);
            }
            if (input is string)
            {
                return (string)input;
            }
            if (input is bool)
            {
                return ((bool)input ? "true" : "false");
            }
            if (input is Int16 || input is Int32 || input is Int64 || input is Decimal || input is Double || input is Single)
            {
                // Numbers use the invariant culture, so 1.5 always renders with a dot.
                return Convert.ToString(input, System.Globalization.CultureInfo.InvariantCulture);
            }
            // Arrays are converted element by element and joined with commas, without brackets, so
            // [1, "a", null] gives "1,a,".
            if (input.GetType().IsArray)
            {
                List<object> list = new List<object>();
                foreach (object value in (Array)input)
                {
                    list.Add(convertObjectToString(value, dateFormat));
                }
                return String.Join(",", list.ToArray());
            }
            // Any other type, for example char, byte or a DataSet, throws instead of falling back
            // to ToString.
            throw new Exception("Tried to convert an object of type \"" + input.GetType().Name + "\" into a string which cannot be done impliciply. Please convert the value into a string using one of the conversion functions.");
        }

        /// <summary>
        /// Produces the display form of a value. Unlike convertObjectToString, it quotes strings,
        /// brackets arrays, shows null as [null], formats DataSet and DataSetRow with the date
        /// format, and falls back to ToString for other types. For example, [1, "a", null] gives
        /// [1,"a",[null]].
        /// </summary>
        public static string presentObjectAsString(object input, string dateFormat)
        {
            if (input == null)
            {
                return "[null]";
            }
            if (input is DateTime)
            {
                return ((DateTime)input).ToString(dateFormat);
            }
            if (input is string)
            {
                return "\"" + (string)input + "\"";
            }
            if (input is bool)
            {
                return (bool)input ? "true" : "false" ;
            }
            if (input is DataSet)
            {
                return ((DataSet)input).ToString(dateFormat);
            }
            if (input is DataSetRow)
            {
                return ((DataSetRow)input).ToString(dateFormat);
            }
            if (input is Int16 || input is Int32 || input is Int64 || input is Decimal || input is Double || input is Single)
            {
                return Convert.ToString(input, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (input.GetType().IsArray)
            {
                List<object> list = new List<object>();
                foreach (object value in (Array)input)
                {
                    list.Add(presentObjectAsString(value, dateFormat));
                }
                return "[" + String.Join(",", list.ToArray()) + "]";
            }
            return input.ToString();
        }

        /// <summary>
        /// Returns a negative, zero or positive result like CompareTo, and null sorts before any
        /// value.
        /// </summary>
        public static Int32 compareObjects(object sortValueA, object sortValueB)
        {
            if (sortValueA == null && sortValueB == null)
            {
                return 0;
            }
            if (sortValueA == null)
            {
                return -1;
            }
            if (sortValueB == null)
            {
                return 1;
            }
            // Primitive values must map to the same name through
            // ExpressionFunctionBase.convertToBasicTypes; non-primitive values, including string,
            // decimal and DateTime, must have exactly the same type.
            if (sortValueA.GetType().IsPrimitive && ExpressionFunctionBase.convertToBasicTypes(sortValueA.GetType().Name) != ExpressionFunctionBase.convertToBasicTypes(sortValueB.GetType().Name))
            {
                throw new Exception("Values cannot be compared as values are of different types \"" + sortValueA.GetType() + "\" and \"" + sortValueB.GetType() + "\"");
            }
            if (!sortValueA.GetType().IsPrimitive && sortValueA.GetType() != sortValueB.GetType())
            {
                throw new Exception("Values cannot be compared as values are of different types \"" + sortValueA.GetType() + "\" and \"" + sortValueB.GetType() + "\"");
            }
            if (sortValueA is string)
            {
                // String.CompareTo is culture-sensitive and uses the current culture.
                return ((string)sortValueA).CompareTo((string)sortValueB);
            }
            if (sortValueA is Int16 || sortValueA is Int32 || sortValueA is Int64)
            {
                // Int16, Int32 and Int64 all widen to Int64, so a short and a long compare by
                // value whenever the type check above lets them through.
                return Convert.ToInt64(sortValueA, System.Globalization.CultureInfo.InvariantCulture).CompareTo(
                    Convert.ToInt64(sortValueB, System.Globalization.CultureInfo.InvariantCulture));
            }
            if (sortValueA is Decimal)
            {
                return Convert.ToDecimal(sortValueA, System.Globalization.CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(sortValueB, System.Globalization.CultureInfo.InvariantCulture));
            }
            if (sortValueA is Double)
            {
                return Convert.ToDouble(sortValueA, System.Globalization.CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(sortValueB, System.Globalization.CultureInfo.InvariantCulture));
            }
            if (sortValueA is DateTime)
            {
                return ((DateTime)sortValueA).CompareTo((DateTime)sortValueB);
            }
            // Types not handled above, such as bool, compare as equal.
            return 0;
        }

        #endregion
        #region DISPOSE

        /// <summary>
        /// Disposes the web services, modelling, metrics and logger services that were created;
        /// each null check skips a service that was not enabled.
        /// </summary>
        public void Dispose()
        {
            if (webServiceClient != null) webServiceClient.Dispose();
            if (modellingClient != null) modellingClient.Dispose();
            if (metricsClient != null) metricsClient.Dispose();
            if (logger != null) logger.Dispose();
        }
        #endregion
    }
}
