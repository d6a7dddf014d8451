/*
 * Returns one attribute value from the first element an XPath query selects inside an XDocument or
 * XElement. The query runs with a namespace manager that holds exactly one prefix-to-URI binding,
 * which resolves prefixed names in the XPath. A null first parameter gives null, a missing element
 * or attribute gives "", and a wrong input type or any empty string parameter throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// XML Element function
    /// </summary>
    public class selectxmlattribute : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public selectxmlattribute(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 5, new string[] { "object", "string", "string", "string", "string" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            XElement xe = null;
            if (parameters[0] == null) return null;

            // The check compares the runtime type's simple name in lower case, so only types named
            // XDocument or XElement pass.
            if (parameters[0].GetType().Name.ToLower() == "xdocument")
                xe = ((XDocument)parameters[0]).Root;
            else if (parameters[0].GetType().Name.ToLower() == "xelement")
                xe = (XElement)parameters[0];
            else
                throw new Exception("Type of first parameter is wrong in \"SelectXmlAttribute\" function");

            // An XDocument with no root element has a null Root and ends up here.
            if (xe == null) throw new Exception("XML document or element was empty in \"SelectXmlAttribute\" function");

            string xpath = (string)parameters[1];
            if (String.IsNullOrEmpty(xpath)) throw new Exception("XPath query was empty in \"SelectXmlAttribute\" function");

            string ns = (string)parameters[2];
            // The prefix and URI are both required, even when the XPath uses no prefix.
            if (String.IsNullOrEmpty(ns)) throw new Exception("Namespace prefix query was empty in \"SelectXmlAttribute\" function");

            string uri = (string)parameters[3];
            if (String.IsNullOrEmpty(uri)) throw new Exception("Namespace URI query was empty in \"SelectXmlAttribute\" function");

            string attribute = (string)parameters[4];
            if (String.IsNullOrEmpty(attribute)) throw new Exception("Attribute name was empty in \"SelectXmlAttribute\" function");

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            // For example, prefix "a" bound to a namespace URI lets the XPath "//a:item" match
            // item elements in that namespace.
            nsmgr.AddNamespace(ns, uri);
            XElement selelement = xe.XPathSelectElement(xpath, nsmgr);
            if (selelement == null) return "";

            // The name string is converted to an XName, so a plain name matches only an attribute
            // with no namespace.
            XAttribute selattribute = selelement.Attribute(attribute);
            if (selattribute == null) return "";

            return selattribute.Value;
        }
    }
}
