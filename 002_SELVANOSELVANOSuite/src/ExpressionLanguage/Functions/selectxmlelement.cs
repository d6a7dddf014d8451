/*
 * Expression function that runs an XPath query against an XDocument or XElement and returns the
 * first matching element, or null when none matches. Its four parameters are positional: the XML,
 * the query, and one namespace prefix and URI that the query may use. A null first parameter
 * returns null before any other check.
 */
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;


/// <summary>Selects a single XML element with an XPath query.</summary>
public class selectxmlelement : ExpressionFunctionBase
{
    public selectxmlelement(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
        base(args, context, contextArguments, 4, new string[] { "object", "string", "string", "string" }, false) { }

    /// <summary>
    /// 1. XML document or node.
    /// 2. XPath query to node or XML document
    /// </summary>
    public override object evaluate()
    {
        XElement xml = null;
        if(parameters[0] == null)
            return null;
        else {
            // The type is matched on its lowercased runtime type name. A document is queried from
            // its root element, so a document without a root fails the next check.
            if(parameters[0].GetType().Name.ToLower() == "xdocument")
                xml = ((XDocument)parameters[0]).Root;
            else if(parameters[0].GetType().Name.ToLower() == "xelement")
                xml = (XElement)parameters[0];
            else {
                throw new Exception("Type of first parameter is wrong in \"SelectXmlElement\" function");
            }
        }

        if(xml == null)
            throw new Exception("XML document or element was empty in \"SelectXmlElement\" function");

        string xPathQuery = (string)parameters[1];
        if(string.IsNullOrEmpty(xPathQuery))
            throw new Exception("XPath query was empty in \"SelectXmlElement\" function");

        // Prefix and URI are both required, even for queries that use no prefix.
        string namespacePrefix = (string)parameters[2];
        if(string.IsNullOrEmpty(namespacePrefix))
            throw new Exception("Namespace prefix query was empty in \"SelectXmlElement\" function");

        string namespaceUri = (string)parameters[3];
        if(string.IsNullOrEmpty(namespaceUri))
            throw new Exception("Namespace URI query was empty in \"SelectXmlElement\" function");

        // Only this single prefix is bound for the query.
        XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
        namespaceManager.AddNamespace(namespacePrefix, namespaceUri);

        return xml.XPathSelectElement(xPathQuery, namespaceManager);
    }
}
