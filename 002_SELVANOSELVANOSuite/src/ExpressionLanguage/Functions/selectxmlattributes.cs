/*
 * Collects one attribute value from every element an XPath query selects inside an XDocument or
 * XElement and returns them as an object array. The query runs with a namespace manager holding
 * one prefix-to-URI binding. A null first parameter gives null, and a wrong input type or any
 * empty string parameter throws. Selected elements that lack the attribute still take a slot,
 * holding "". The array therefore has one entry per selected element and is empty when nothing
 * matches.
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
    public class selectxmlattributes : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public selectxmlattributes(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 5, new string[] { "object", "string", "string", "string", "string" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            XElement xe = null;
            if (parameters[0] == null) return null;

            // Only runtime types whose simple name is XDocument or XElement, compared in lower
            // case, are accepted.
            if (parameters[0].GetType().Name.ToLower() == "xdocument")
                xe = ((XDocument)parameters[0]).Root;
            else if (parameters[0].GetType().Name.ToLower() == "xelement")
                xe = (XElement)parameters[0];
            else
                throw new Exception("Type of first parameter is wrong in \"SelectXmlAttributes\" function");

            // A document without a root element has a null Root and throws here.
            if (xe == null) throw new Exception("XML document or element was empty in \"SelectXmlAttributes\" function");

            string xpath = (string)parameters[1];
            if (String.IsNullOrEmpty(xpath)) throw new Exception("XPath query was empty in \"SelectXmlAttributes\" function");

            string ns = (string)parameters[2];
            if (String.IsNullOrEmpty(ns)) throw new Exception("Namespace prefix query was empty in \"SelectXmlAttributes\" function");

            string uri = (string)parameters[3];
            if (String.IsNullOrEmpty(uri)) throw new Exception("Namespace URI query was empty in \"SelectXmlAttributes\" function");

            string attribute = (string)parameters[4];
            if (String.IsNullOrEmpty(attribute)) throw new Exception("Attribute name was empty in \"SelectXmlAttributes\" function");

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace(ns, uri);
            // ToArray runs the selection once and keeps the elements in the order the XPath query
            // yields them.
            XElement[] selelements = xe.XPathSelectElements(xpath, nsmgr).ToArray();
            List<object> attributevalues = new List<object>();
            for (int i = 0 ; i < selelements.Length ; i++)
            {
                // A plain attribute name converts to an XName with no namespace, so namespaced
                // attributes are not found this way.
                XAttribute selattribute = selelements[i].Attribute(attribute);
                string val;
                // Filling "" keeps positions aligned with elements: three item elements where only
                // the second lacks the attribute give {"x", "", "z"}.
                if (selattribute == null)
                    val = "";
                else
                    val = selattribute.Value;

                attributevalues.Add(val);
            }
            // The result is an object array of strings, not a string array.
            return attributevalues.ToArray();
        }
    }
}
