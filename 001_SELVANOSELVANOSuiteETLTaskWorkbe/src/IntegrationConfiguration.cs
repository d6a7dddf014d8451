using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
    /// <summary>
    /// Class for reading an ETL Workbench configuration XML file
    /// </summary>
    public class IntegrationConfiguration : IEnumerable
    {
        /// <summary>
        /// XML namespace that must be used in a configuration file
        /// </summary>
        public static XNamespace CONFIGURATION_XML_NAMESPACE = "http://schemas.etlworkbench.example/ETLTaskWorkbench";

        /// <summary>
        /// Namespace manager used to handle XML namespaces in parsing
        /// </summary>
        public static XmlNamespaceManager namespaceManager;

        /// <summary>
        /// Init the namespace manager
        /// </summary>
        static IntegrationConfiguration()
        {
            namespaceManager = new XmlNamespaceManager(new NameTable());
            // XPath queries in the tasks use the "integration" prefix, which is bound here to the
            // configuration namespace.
            namespaceManager.AddNamespace("integration", CONFIGURATION_XML_NAMESPACE.ToString());
        }

        /// <summary>
        /// Read a XML configuration file
        /// </summary>
        public IntegrationConfiguration(string configurationFileContents)
        {
            // Schema problems are gathered by the handler instead of thrown, so every error is
            // reported together after loading.
            ValidationEventHandler validationEventHandler = new ValidationEventHandler(ValidationEventHandler);

            XmlReader schemaReader = XmlReader.Create(new StringReader(Properties.Resources.IntegrationConfigurationSchema));
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(CONFIGURATION_XML_NAMESPACE.NamespaceName, schemaReader);
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationEventHandler += validationEventHandler;
            settings.CloseInput = true;
            // Inline and schemaLocation schemas are honoured as well as the embedded one, and
            // warnings are recorded as errors too, so a warning alone still makes the file
            // invalid.
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation | XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints;

            XmlReader settingsReader = XmlReader.Create(new StringReader(configurationFileContents));
            XmlReader validatingReader = XmlReader.Create(settingsReader, settings);

            // Loading pulls the whole document through the validating reader, so
            // xmlValidationErrors is complete once Load returns.
            this.configuration = XDocument.Load(validatingReader);
            if (xmlValidationErrors.Count > 0)
                throw new Exception("Configuration file is not valid:\r\n- " + string.Join("\r\n- ",xmlValidationErrors.ToArray()));

            foreach (XAttribute setting in configuration.Root.Attributes())
            {
                // Every attribute on the root element becomes a setting keyed by its local name,
                // so names that differ only by namespace would collide and throw on Add.
                this.settings.Add(setting.Name.LocalName, setting.Value);
            }
            // Each child element of the root is treated as a task, in document order, and that
            // includes the commonparameters element.
            tasks = configuration.Root.Elements().ToArray();
        }

        /// <summary>
        /// Validation errors
        /// </summary>
        private List<string> xmlValidationErrors = new List<string>();

        /// <summary>
        /// Our validation event handler - it records any validation errors
        /// </summary>
        private void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            xmlValidationErrors.Add(e.Severity + " " + e.Message);
        }

        /// <summary>
        /// This method returns an implementation of IEnumerator so that our container can be used with a foreach
        /// construct.  The GetEnumerator() method simply creates an instance of our enumerator (defined below)
        /// and returns it
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// This method returns an ImportConfigurationEnum to be precise. The same as IEnumerator, except has the
        /// benefit of type safety
        /// </summary>
        public ImportConfigurationEnum GetEnumerator()
        {
            // Each call gives a fresh enumerator over the same array, so several foreach loops can
            // run at once without interfering.
            return new ImportConfigurationEnum(tasks);
        }

        /// <summary>
        /// The array whih contain all the tasks parsed in the configuration file passed to the constructor
        /// </summary>
        private XElement[] tasks;

        /// <summary>
        /// Get settings (not tasks) in a configuration file
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> getSettings()
        {
            return settings;
        }

        /// <summary>
        /// Settings in a configuration file
        /// </summary>
        private Dictionary<string, string> settings = new Dictionary<string, string>();

        /// <summary>
        /// Gets a setting value
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns></returns>
        public string getMandatorySetting(string settingName)
        {
            // A missing setting throws, while getOptionalSetting returns null instead.
            if (!settings.ContainsKey(settingName))
                throw new Exception("Setting \"" + settingName + "\" was not found.");
            return settings[settingName];
        }

        /// <summary>
        /// Gets a setting value
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns></returns>
        public string getOptionalSetting(string settingName)
        {
            if (settings.ContainsKey(settingName))
                return settings[settingName];
            return null;
        }

        /// <summary>
        /// Just reads an attribute and handles null values
        /// </summary>
        /// <param name="element"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static string getXmlAttribute(XElement element, string attribute)
        {
            // A missing attribute comes back as an empty string, so callers cannot tell it apart
            // from an attribute that is present but empty.
            if (element.Attribute(attribute) == null)
                return "";
            return element.Attribute(attribute).Value;
        }

        /// <summary>
        /// Parameters are evaluated in document order, and each expression sees the parameters
        /// defined before it. A duplicate name throws on Add, and a parameter with no name
        /// attribute throws a NullReferenceException. This method must run before
        /// getCommonParameters, which otherwise returns null.
        /// </summary>
        public void readCommonParameters (IContextManager context)
        {
            commonParameters = new Dictionary<string, object>();
            foreach (XElement element in configuration.Root.XPathSelectElements("integration:commonparameters/integration:parameter", namespaceManager))
            {
                if (element.Attribute("value") != null)
                    commonParameters.Add(element.Attribute("name").Value, element.Attribute("value").Value);
                else if (element.Attribute("expression") != null)
                    commonParameters.Add(element.Attribute("name").Value,
                        context.getExpressionEngine().evaluateExpressionAsObject(element.Attribute("expression").Value, commonParameters));
                else
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined in common parameters. Parameter name \"" + element.Attribute("name").Value + "\"");
            }
        }

        /// <summary>
        /// Returns null until readCommonParameters has been called.
        /// </summary>
        public Dictionary<string, object> getCommonParameters ()
        {
            return commonParameters;
        }

        private Dictionary<string, object> commonParameters;

        /// <summary>
        /// The parsed configuration document
        /// </summary>
        private XDocument configuration;

    }

    /// <summary>
    /// Declaration for our enumerator class.  Enumerators must implement IEnumerator
    /// and usually provide a type-safe Current property as well
    /// </summary>
    public class ImportConfigurationEnum : IEnumerator
    {

        public ImportConfigurationEnum(XElement[] tasks)
        {
            this.tasks = tasks;
        }

        /// <summary>
        /// The enumerator keeps a list of all tasks in the configuration
        /// </summary>
        private XElement[] tasks;

        /// <summary>
        /// Current position of the enumerator in the list of tasks
        /// </summary>
        private int position = -1;

        /// <summary>
        /// Movers the enumerator to the next position
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // Once past the end, MoveNext keeps returning false and position keeps growing, and
            // Current then throws InvalidOperationException.
            position++;
            return (position < tasks.Length);
        }

        /// <summary>
        /// Resets the enumerator to the beginning
        /// </summary>
        public void Reset()
        {
            position = -1;
        }

        /// <summary>
        /// Non-generic Current property of the enumerator, returns the task at the current position
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                // This accessor has no try/catch, so outside the valid range it throws
                // IndexOutOfRangeException rather than InvalidOperationException.
                return tasks[position];
            }
        }

        /// <summary>
        /// The just defines the Current property of the enumerator object. If the enumerator is not
        /// positioned on a task, an InvalidOperationException is thrown
        /// </summary>
        public XElement Current
        {
            get
            {
                try
                {
                    return tasks[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }

}
