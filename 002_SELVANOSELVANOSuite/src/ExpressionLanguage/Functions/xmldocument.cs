/*
 * Expression function that parses an XML string while validating it against an XML schema string,
 * and returns the result as an XDocument. One handler collects the schema and data problems
 * reported during reading into a list. Once the whole document has loaded, any collected entry
 * turns into a single exception. An optional third parameter adds context text to the error
 * messages.
 */
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;


/// <summary>Parses XML data and returns the data as XML document.</summary>
public class xmldocument : ExpressionFunctionBase
{
    /// <summary>
    /// Starts empty for each instance, and the engine creates a new instance for every function
    /// call.
    /// </summary>
    private List<string> xmlValidationErrors = new List<string>();

    static public XNamespace CONFIGURATION_XML_NAMESPACE = "http://www.vendor.example/NCalcExpressionLanguage";

    public xmldocument(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
        base(args, context, contextArguments, 2, new string[] { "string", "string", "string" }, false) { }

    /// <summary>
    /// 1. XML data as string.
    /// 2. XML schema to validate the data.
    /// </summary>
    public override object evaluate() 
    {
        string xmlData = (string)parameters[0];
        if(string.IsNullOrEmpty(xmlData))
            throw new Exception("XML data was empty in \"XmlDocument\" function");

        string xmlSchema = (string)parameters[1];
        if(string.IsNullOrEmpty(xmlSchema))
            throw new Exception("XML schema was empty in \"XmlDocument\" function");

        // Optional context text placed in error messages; it stays null when not given.
        string errorContext = null;
        if(parameters.Length > 2 && parameters[2] != null)
            errorContext = (string)parameters[2];

        ValidationEventHandler validationEventHandler = new ValidationEventHandler(ValidationEventHandler);

        XmlReader xmlSchemaReader = null;
        XmlReaderSettings settings;
        XmlSchema schema;
        try {
            xmlSchemaReader = XmlReader.Create(new StringReader(xmlSchema));
            settings = new XmlReaderSettings();
            // Problems found while compiling the schema go to the same handler and list as data
            // validation problems.
            schema = XmlSchema.Read(xmlSchemaReader, validationEventHandler);
            settings.Schemas.Add(schema);
        } catch(Exception ex) {
            throw new Exception("XML Schema reading failed in XmlDocument function. " + errorContext, ex);
        }

        settings.ValidationType = ValidationType.Schema;
        settings.ValidationEventHandler += validationEventHandler;
        settings.CloseInput = true;
        // Warnings are reported too, so a warning alone makes the function throw.
        settings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema |
            XmlSchemaValidationFlags.ProcessSchemaLocation |
            XmlSchemaValidationFlags.ReportValidationWarnings |
            XmlSchemaValidationFlags.ProcessIdentityConstraints;

        XmlReader xmlReaderInput = XmlReader.Create(new StringReader(xmlData));
        XmlReader xmlReader = XmlReader.Create(xmlReaderInput, settings);

        // Malformed XML is not a validation event; it surfaces as an exception from Load itself.
        XDocument xml = XDocument.Load(xmlReader);
        if(xmlValidationErrors.Count > 0) {
            // Entries are joined one per line after a leading dash, and each starts with its
            // severity.
            throw new Exception("Errors validating xml data in \"XmlDocument\" function. " +
                errorContext + " Following errors were encountered:\r\n- " +
                String.Join("\r\n- ", xmlValidationErrors.ToArray()));
        }

        return xml;
    }

    private void ValidationEventHandler(object sender, ValidationEventArgs e)
    {
        xmlValidationErrors.Add(e.Severity + " " + e.Message);
    }
}
