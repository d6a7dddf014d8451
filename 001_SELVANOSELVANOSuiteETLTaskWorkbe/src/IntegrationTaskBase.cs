using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
    /// <summary>
    /// Base class for ETL Task Workbench tasks
    /// </summary>
    public abstract class IntegrationTaskBase
    {
        /// <summary>
        /// Init a ETL Task Workbench task
        /// </summary>
        public IntegrationTaskBase(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters)
        {
            this.configuration = configuration;
            this.context = context;
            // commonParameters must not be null, because the loop below reads its keys for each
            // header property.
            this.commonParameters = commonParameters;

            List<string> properties = new List<string>();
            foreach (XElement headerProperty in configuration.XPathSelectElements("integration:headerproperty", IntegrationConfiguration.namespaceManager))
            {
                // The arguments are rebuilt for every header property, so an expression sees the
                // common parameters plus the header properties declared above it. A header
                // property with the same name as a common parameter replaces it.
                Dictionary<string, object> args = new Dictionary<string, object>();
                foreach (string name in this.commonParameters.Keys)
                {
                    args.Add(name, this.commonParameters[name]);
                }
                foreach (string name in headerProperties.Keys)
                {
                    args[name] = headerProperties[name];
                }
                object value = null;
                // A duplicate is caught only when the second occurrence is read, so the first one
                // has already been evaluated by then.
                if (headerProperties.ContainsKey(headerProperty.Attribute("name").Value))
                    throw new Exception("Header property \"" + headerProperty.Attribute("name").Value + "\" appears two times.");
                if (headerProperty.Attribute("value") != null)
                    value = headerProperty.Attribute("value").Value;
                else if (headerProperty.Attribute("expression") != null)
                    try
                    {
                        value = this.context.getExpressionEngine()
                        .evaluateExpressionAsObject(headerProperty.Attribute("expression").Value, args);
                    } 
                    catch (Exception e)
                    {
                        throw new Exception("Error evaluating header property \"" + headerProperty.Attribute("name").Value + "\"", e);
                    }
                else
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined for header property \"" + headerProperty.Attribute("name").Value + "\"");
                headerProperties.Add(headerProperty.Attribute("name").Value, value);
                properties.Add(headerProperty.Attribute("name").Value + "=\"" + value + "\"");

            }
            this.context.getLogger().writeLog("Headerproperties(" + string.Join(", ", properties) + ")", LogLevel.Verbose);

            foreach (XElement rowProperty in configuration.XPathSelectElements("integration:rowproperty", IntegrationConfiguration.namespaceManager))
            {
                // The name attribute is required here, because a row property without one throws a
                // NullReferenceException.
                if (rowPropertyFormulas.ContainsKey(rowProperty.Attribute("name").Value))
                    throw new Exception("Row property \"" + rowProperty.Attribute("name").Value + "\" appears two times.");

                // A literal value is stored as a quoted expression so it evaluates to itself. For
                // example, the value a'b\c becomes 'a\'b\\c'. The backslash is escaped first so
                // that the backslash added for the quote is not doubled.
                if (rowProperty.Attribute("value") != null)
                    rowPropertyFormulas.Add(rowProperty.Attribute("name").Value,
                        //Replace occurrences with ' with \' and with \ with \\
                        "'" + rowProperty.Attribute("value").Value.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                else if (rowProperty.Attribute("expression") != null)
                    rowPropertyFormulas.Add(rowProperty.Attribute("name").Value,
                        //No escaping
                        rowProperty.Attribute("expression").Value);
                else
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined for row property \"" + rowProperty.Attribute("name").Value + "\"");
            }
        }

        /// <summary>
        /// Process the task
        /// </summary>
        public abstract void processTask ();

        /// <summary>
        /// Configuraiton of a task
        /// </summary>
        protected XElement configuration;

        /// <summary>
        /// Current context
        /// </summary>
        protected IContextManager context;

        /// <summary>
        /// Common parameters
        /// </summary>
        protected Dictionary<string, object> commonParameters;

        /// <summary>
        /// Header properties of a task
        /// </summary>
        protected Dictionary<string, object> headerProperties = new Dictionary<string, object>();

        /// <summary>
        /// Formulas to calculate row properties
        /// </summary>
        protected Dictionary<string, string> rowPropertyFormulas = new Dictionary<string, string>();

        /// <summary>
        ///  Values of row properties of a task
        /// </summary>
        protected Dictionary<string, object> rowProperties = new Dictionary<string, object>();

        /// <summary>
        /// Get a mandatory property as a string
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string getMandatoryPropertyAsString (string propertyName)
        {
            // Row properties win over header properties of the same name. A value that is present
            // but not a string throws, and so does null, because "is string" is false for null.
            object objectValue = null;
            //Try first finding a row property 
            if (rowProperties.ContainsKey(propertyName))
            {
                objectValue = rowProperties[propertyName];
                if (!(objectValue is string))
                    throw new Exception("Property value was not string in property \"" + propertyName + "\".");
                return (string)objectValue;
            }
            //If a row property was not found, then try finding a header property
            else if (headerProperties.ContainsKey(propertyName))
            {
                objectValue = headerProperties[propertyName];
                if (!(objectValue is string))
                    throw new Exception("Property value was not string in property \"" + propertyName + "\".");
                return (string)objectValue;
            }
            //properties do not contain property
            else
            {
                throw new Exception("Property \"" + propertyName + "\" was not found.");
            }
        }

        /// <summary>
        /// Get an optional property as a string, returns default value if property is not found
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string getOptionalPropertyAsString(string propertyName, string defaultValue="")
        {
            object objectValue = null;
            //Try first finding a row property 
            if (rowProperties.ContainsKey(propertyName))
            {
                objectValue = rowProperties[propertyName];
                if (!(objectValue is string))
                    throw new Exception("Property value was not string in property \"" + propertyName + "\".");
                return (string)objectValue;
            }
            //If a row property was not found, then try finding a header property
            else if(headerProperties.ContainsKey(propertyName))
            {
                objectValue = headerProperties[propertyName];
                if (!(objectValue is string))
                    throw new Exception("Property value was not string in property \"" + propertyName + "\".");
                return (string)objectValue;
            }
            //properties do not contain property
            else
            {
                // The default is used only when neither dictionary holds the name. A property that
                // is present with a null value throws instead.
                return defaultValue;
            }
        }

        /// <summary>
        /// Get an optional property as an int, returns default value if property is not found
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public int getOptionalPropertyAsInt(string propertyName, int defaultValue = 0)
        {
            object objectValue = null;
            //Try first finding a row property 
            if (rowProperties.ContainsKey(propertyName))
            {
                objectValue = rowProperties[propertyName];
                // The value must be a boxed int, so a long or a numeric string from the expression
                // engine throws rather than being converted.
                if (!(objectValue is int))
                    throw new Exception("Property value was not int in property \"" + propertyName + "\".");
                return (int)objectValue;
            }
            //If a row property was not found, then try finding a header property
            else if (headerProperties.ContainsKey(propertyName))
            {
                objectValue = headerProperties[propertyName];
                if (!(objectValue is int))
                    throw new Exception("Property value was not int in property \"" + propertyName + "\".");
                return (int)objectValue;
            }
            //properties do not contain property
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Get an optional property as a boolean, returns default value if property is not found
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public bool getOptionalPropertyAsBoolean(string propertyName, bool defaultValue = false)
        {
            object objectValue = null;
            //Try first finding a row property 
            if (rowProperties.ContainsKey(propertyName))
            {
                objectValue = rowProperties[propertyName];
                if (!(objectValue is System.Boolean))
                    throw new Exception("Property value was not boolean in property \"" + propertyName + "\".");
                return (bool)objectValue;
            }
            //If a row property was not found, then try finding a header property
            else if (headerProperties.ContainsKey(propertyName))
            {
                objectValue = headerProperties[propertyName];
                if (!(objectValue is System.Boolean))
                    throw new Exception("Property value was not boolean in property \"" + propertyName + "\".");
                return (bool)objectValue;
            }
            //properties do not contain property
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Get a optional property as an object, returns default value if property is not found
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public object getOptionalPropertyAsObject(string propertyName, object defaultValue = null)
        {
            //Try first finding a row property 
            if(rowProperties.ContainsKey(propertyName))
            {
                // Any type is returned unchecked, and a stored null is returned as null rather
                // than as the default value.
                return rowProperties[propertyName];
            }
            //If a row property was not found, then try finding a header property
            else if (headerProperties.ContainsKey(propertyName))
            {
                return headerProperties[propertyName];
            }
            //If property was not found, return default value
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Get an optional property as a data set, default value if data set does not exist
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DataSet getOptionalPropertyAsDataSet(string propertyName, DataSet defaultValue = null)
        {
            object objectValue = null;
            //Try first finding a row property 
            if (rowProperties.ContainsKey(propertyName))
            {
                objectValue = rowProperties[propertyName];
                if (!(objectValue is DataSet))
                    throw new Exception("Property value was not DataSet in property \"" + propertyName + "\".");
                return (DataSet)objectValue;
            }
            //If a row property was not found, then try finding a header property
            else if (headerProperties.ContainsKey(propertyName))
            {
                objectValue = headerProperties[propertyName];
                if (!(objectValue is DataSet))
                    throw new Exception("Property value was not DataSet in property \"" + propertyName + "\".");
                return (DataSet)objectValue;
            }
            //properties do not contain property
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Evaluate a value of all row properties
        /// </summary>
        /// <param name="inputArguments"></param>
        public Dictionary<string, object> evaluateRowProperties(Dictionary<string, object> inputArguments)
        {
            // Row properties from the previous row are dropped, so the getters see only this row's
            // values or the header properties.
            rowProperties = new Dictionary<string, object>();
            Dictionary<string, object> args = new Dictionary<string, object>();
            foreach (string key in headerProperties.Keys)
            {
                args[key] = headerProperties[key];
            }
            // Input arguments override header properties of the same name.
            foreach (string key in inputArguments.Keys)
            {
                args[key] = inputArguments[key];
            }
            List<string> properties = new List<string>();
            foreach (string key in rowPropertyFormulas.Keys)
            {
                object value = null;
                try
                {
                    // Formulas run in the dictionary's enumeration order, and each result is added
                    // to args, so a later formula can use an earlier row property.
                    value = context.getExpressionEngine().evaluateExpressionAsObject(rowPropertyFormulas[key], args);
                }
                catch (Exception e)
                {
                    throw new Exception("Error evaluating row property \"" + key + "\"",e);
                }
                rowProperties.Add(key, value);
                args[key] = value;
                properties.Add(key + "=\"" + value + "\"");
            }
            // The log text says "Headerproperties" although these are row properties.
            context.getLogger().writeLog("Headerproperties(" + string.Join(", ", properties) + ")", LogLevel.Verbose);
            // The returned arguments include the header properties, the inputs and every row
            // property.
            return args;
        }
    }
}
