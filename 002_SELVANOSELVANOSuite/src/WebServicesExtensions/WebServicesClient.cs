using SELVANO.SELVANOSuite.SELVANOWebServices;
using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Linq;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// A wrapper class to Web Services client "ServiceClient" which encapsulates Web Services method calls to be used in custom components.
    /// The main purpose of this class is to simplify Web Service authentication, like the authentication related to default database connection,
    /// and also provide some basic logging support for debugging purposes.
    /// </summary>
    public class WebServicesClient : IWebServicesClient
    {
        /// <summary>
        /// The client is created lazily. Every public call checks this field for null and runs
        /// authenticate first, so null means no connection has been made yet, or the last sign-in
        /// failed and is to be tried again.
        /// </summary>
        private ServiceClient webServiceClient;
        /// <summary>
        /// This is either passed to the constructor or filled by Authenticate. It is sent as the
        /// first argument of every service call and written into every verbose log line.
        /// </summary>
        private string webServiceSessionId;
        private IContextManager context;
        private WCFSecurityMode wcfSecurityMode;
        private SELVANOAuthenticationMode selvanoAuthenticationMode;

        /// <summary>
        /// Initialize Web Services client
        /// </summary>
        /// <param name="context">Context manager instance</param>
        /// <param name="wcfSecurityMode">WCF security mode. See the SELVANO User's Guide for how to use the suitable settings.</param>
        /// <param name="selvanoAuthenticationMode">SELVANO security mode. The session id is given only in special cases like SELVANO Web Forms.</param>
        /// <param name="webServiceSessionId">SELVANO Web Serivices session identifier.</param>
        /// <param name="webServiceAddress">SELVANO Web Serivices network address.</param>
        /// <param name="username">Account username used to connect to SELVANO Web Serivices.</param>
        /// <param name="password">Account password used to connect to SELVANO Web Serivices.</param>
        /// <param name="webServiceEndpointName">SELVANO Web Serivices endpoint name.</param>
        public WebServicesClient(IContextManager context, WCFSecurityMode wcfSecurityMode, SELVANOAuthenticationMode selvanoAuthenticationMode, string webServiceSessionId, string webServiceAddress, string username, string password, string webServiceEndpointName)
        {
            // The constructor makes no network call. Connection and sign-in are deferred until the
            // first service method or getWebServiceSessionId runs.
            this.context = context;
            this.wcfSecurityMode = wcfSecurityMode;
            this.selvanoAuthenticationMode = selvanoAuthenticationMode;
            this.webServiceSessionId = webServiceSessionId;
            this.webServiceAddress = webServiceAddress;
            this.username = username;
            this.password = password;
            this.webServiceEndpointName = webServiceEndpointName;
        }

        /// <summary>
        /// These connection settings are read only by authenticate, when the client is first
        /// created.
        /// </summary>
        private string webServiceAddress;
        private string username;
        private string password;
        private string webServiceEndpointName;

        /// <summary>
        /// Creates the client, applies the security mode to its binding, then obtains or checks the
        /// session id. The binding must be set before Authenticate, because that is the first call
        /// sent over it.
        /// </summary>
        private void authenticate()
        {
            // Both checks run before any client is created, so an empty setting fails without
            // touching the network.
            if (string.IsNullOrEmpty(webServiceEndpointName))
                throw new Exception("Configured SELVANO Web Services endpoint name is empty");
            if (string.IsNullOrEmpty(webServiceAddress))
                throw new Exception("Configured SELVANO Web Services address is empty");
            
            // There is no endpoint configuration file: the binding is built here, with quotas large
            // enough for big result sets, and the address is the configured one.
            WSHttpBinding binding = new WSHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            webServiceClient = new ServiceClient(binding, new EndpointAddress(webServiceAddress));
            
            // A mode matching none of the four values keeps the binding's default security.
            if (wcfSecurityMode == WCFSecurityMode.none)
                binding.Security.Mode = SecurityMode.None;
            else if (wcfSecurityMode == WCFSecurityMode.message)
                binding.Security.Mode = SecurityMode.Message;
            else if (wcfSecurityMode == WCFSecurityMode.transport)
                binding.Security.Mode = SecurityMode.Transport;
            else if (wcfSecurityMode == WCFSecurityMode.transportwithmessagecredential)
                binding.Security.Mode = SecurityMode.TransportWithMessageCredential;

            // Sign-in happens only in password mode when no session id was given. A session id
            // already supplied is used as it is, and modes other than these two neither sign in
            // nor check the id.
            if (selvanoAuthenticationMode == SELVANOAuthenticationMode.password && string.IsNullOrEmpty(webServiceSessionId))
            {
                try
                {
                    webServiceSessionId = webServiceClient.Authenticate(username, password);
                }
                catch (Exception ex)
                {
                    webServiceClient = null;
                    // The original exception is kept as the inner exception. The message shows the
                    // username and address but not the password.
                    throw new Exception("Error in Web Services' Authenticate method. There may be a problem with authentication method or user crendentials. Check also that SELVANO Web Services is up and running. \r\nUsername: " +
                        username + "\r\nAddress: " + webServiceAddress,
                        ex);
                }
            }
            else if (selvanoAuthenticationMode == SELVANOAuthenticationMode.passedsession)
            {
                // In passedsession mode the caller must supply the id, because this client never
                // obtains one itself.
                if (string.IsNullOrEmpty(webServiceSessionId))
                {
                    webServiceClient = null;
                    throw new Exception("SELVANO Web services' session id is not passed as a parameter.");
                }
            }
        }

        /// <summary>
        /// Close web service connection. If you don't explicitly wish to close the connection, you should use the instance "using" clause to ensure that the connection is closed.
        /// </summary>
        public void Dispose()
        {
            // The client stays null when no service method was ever called, so there is nothing to
            // close.
            if (webServiceClient != null)
            {
                // Any error from Close is discarded, so Dispose never throws; a client that cannot
                // close (a faulted one) is aborted instead.
                try
                {
                    webServiceClient.Close();
                }
                catch (Exception e)
                {
                    webServiceClient.Abort();
                }
            }
        }

        /// <summary>
        /// Get object attribute as string
        /// </summary>
        /// <param name="objectId">SELVANO ObjectId, for example an indicator</param>
        /// <param name="attribute">Object's attribute, for example "Unit"</param>
        /// <param name="options">Options, for example "locale=en-US"</param>
        /// <returns></returns>
        public string getAttributeAsString(string objectId, string attribute, string options)
        {
            // The first call creates the client and signs in. Later calls reuse the same client
            // and session id.
            if (webServiceClient == null)
                authenticate();
            string value;
            try
            {
                value = webServiceClient.GetAttributeAsString(webServiceSessionId, objectId, attribute, options);
            }
            catch (Exception ex)
            {
                // Any service failure is rethrown with the call's parameters in the message and
                // the original exception as inner.
                throw new Exception(
               "Error in Web Services GetAttributeAsString with parameters: objectid=\"" + objectId + "\", attribute=\"" + attribute + "\", options=\"" + options + "\"",
                        ex);
            }
            // A null from the service becomes an empty string, so callers and the log never
            // receive null.
            if (value == null)
                value = "";
            // The log is written only after a successful call. A failed call shows up only in the
            // thrown exception.
            context.getLogger().writeLog(
                    "Web Services GetAttributeAsString: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectId + "\", attribute=\"" + attribute + "\", options=\""+options+"\", returnvalue=\"" + value + "\"",
                    LogLevel.Verbose);
            return value;
        }

        /// <summary>
        /// Performs a SELVANO query written in SELVANO query language.
        /// </summary>
        /// <param name="query">The query expression</param>
        /// <param name="criteria">Criteria names separated by a pipe character '|', for example "Parent(Id = \"1234\")|Parent(Unit = \"euro\"). Can also be an empty string.</param>
        /// <param name="sortBy">Attribute name to sort by, for example "Name"</param>
        /// <param name="attributes">Comma-separated attribute names to retrieve, for example "Name, Id"</param>
        /// <param name="options">Options for example "locale=en-US"</param>
        /// <returns></returns>
        public ResultSet queryObjects(string query, string criteria, string sortBy, string attributes, string options)
        {
            // Same lazy sign-in as every other service method.
            if (webServiceClient == null)
                authenticate();
            ResultSet resultSet;
            try
            {
                resultSet = webServiceClient.QueryObjects(webServiceSessionId, query, criteria, sortBy, attributes, options);
            }
            catch (Exception ex)
            {
                // The address in this message is the one given to the constructor.
                throw new Exception(
                "Error in Web Services QueryObjects with parameters: query=\"" + query +
                "\", criteria=\"" + criteria +
                "\", sortBy=\"" + sortBy +
                "\", attributes=\"" + attributes + "\"" +
                    ", options=\"" + options + "\"" +
                "\r\nAddress: " + webServiceAddress,
                        ex);
            }
            // The whole result set is formatted into the log line on every successful call.
            context.getLogger().writeLog(
                    "Web Services QueryObjects: sessionid=\"" + webServiceSessionId + "\", query=\"" + query + "\", criteria=\"" + criteria + "\", sortBy=\"" + sortBy +
                        "\", attributes=\"" + attributes +  "\", options=\"" + options + "\", returnvalue=\"" + showQueryObjectsResultAsString(resultSet) + "\"",
                    LogLevel.Verbose);
            return resultSet;
        }

        /// <summary>
        /// Returns portal link to provided SELVANO object.
        /// </summary>
        /// <param name="objectId">SELVANO ObjectId</param>
        /// <param name="view">View "Indicator" or "Management", with indicator</param>
        /// <param name="options">options</param>
        /// <returns>Web browser URL as string.</returns>
        public string getPortalUrl(string objectId, string view, string options)
        {
            if (webServiceClient == null)
                authenticate();
            string url = null;
            try
            {
                // The service result is returned as is, including null.
                url = webServiceClient.GetPortalUrl(webServiceSessionId, objectId, view, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Error in Web Services GetPortalUrl with parameters: objectid=\"" + objectId +
                            "\", view=\"" + view + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services GetPortalUrl: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectId +
                       "\", view=\"" + view + "\", options=\"" + options + "\" returnvalue=\"" + url + "\"",
                    LogLevel.Verbose);
            return url;
        }

        /// <summary>
        /// Create SELVANO object or objects of which ids have been given.
        /// </summary>
        /// <param name="namespaceId">namespace of the created object</param>
        /// <param name="typename">type of the created object should be</param>
        /// <param name="name">name of the created object should be</param>
        /// <param name="parentIds">parent ids separated by newline character</param>
        /// <param name="attributes">    [attribute_ind_i][0] for attribute name (such as HasParent)          [attribute_ind_i][1] for attribute value (probably SELVANO object id) </param>
        /// <param name="options">Options, for example "forceCreationToNamespaceById=true"</param>
        /// <returns>New object's Id</returns>
        public string createObject(string namespaceId, string typename, string name, string parentIds, string[][] attributes, string options)
        {
            if (webServiceClient == null)
                authenticate();
            string objectid=null;
            try
            {
                // The attributes array is sent to the service but left out of the error message
                // and the log.
                objectid = webServiceClient.CreateObject(webServiceSessionId, namespaceId, typename, name, parentIds, attributes, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Error in Web Services CreateObject with parameters: namespaceid=\"" + namespaceId +
                            "\", typename=\"" + typename + "\", name=\"" + name + "\", parentIds=\"" + parentIds + "\", options=\"" + options + "\"",
                        ex);
            }
            // The new object's id is not included in this log line.
            context.getLogger().writeLog(
                    "Web Services CreateObject: sessionid=\"" + webServiceSessionId + "\", namespaceid=\"" + namespaceId + "\", typename=\"" + typename +
                    "\", name=\"" + name + "\", parentIds=\""+parentIds+"\", options=\"" + options + "\"",
                    LogLevel.Verbose);
            return objectid;
        }

        /// <summary>
        /// Sets attribute value
        /// </summary>
        /// <param name="objectId">Target object id</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="value">Value</param>
        /// <param name="options">Options, for example "locale=en,overwrite=true"</param>
        public void setAttribute(string objectId, string attribute, string value, string options)
        {
            if (webServiceClient == null)
                authenticate();
            try
            {
                // The value passed here is written in full into both the error message and the
                // log.
                webServiceClient.SetAttribute(webServiceSessionId, objectId, attribute, value, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Error in Web Services SetAttribute with parameters: objectid=\"" + objectId +
                            "\", attribute=\"" + attribute + "\", value=\"" + value + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services SetAttribute: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectId + "\", attribute=\"" + attribute + "\", value=\"" + value + "\", options=\"" + options + "\"",
                    LogLevel.Verbose);
        }

        /// <summary>
        /// Sets attribute value(s)
        /// </summary>
        /// <param name="objectIds">One or more object ids.</param>
        /// <param name="attributes">Attribute names and attribute values. [attribute_ind_i,0] for attribute names and [attribute_ind_i,1] for attribute values    </param>
        /// <param name="options">Options, for example "locale=en,overwrite=true"</param>
        public void setAttributes(string objectIds, string[][] attributes, string options)
        {
            if (webServiceClient == null)
                authenticate();
            try
            {
                // The attribute names and values are sent but not logged; only the object ids and
                // options are.
                webServiceClient.SetAttributes(webServiceSessionId, objectIds, attributes, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Error in Web Services SetAttributes with parameters: objectid=\"" + objectIds + "\"" +
                            ", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services SetAttributes: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectIds + "\", options=\"" + options + "\"",
                    LogLevel.Verbose);
        }

        /// <summary>
        /// Get object attribute as binary data
        /// </summary>
        /// <param name="objectId">SELVANO ObjectId, for example an indicator</param>
        /// <param name="attribute">Object's attribute, for example "Unit"</param>
        /// <param name="options">Options, for example "page=1"</param>
        /// <returns></returns>
        public BinaryData getBinaryData(string objectId, string attribute, string options)
        {
            if (webServiceClient == null)
                authenticate();
            BinaryData value;
            try
            {
                // The service result is returned unchanged and is not null-checked, unlike
                // getAttributeAsString.
                value = webServiceClient.GetBinaryData(webServiceSessionId, objectId, attribute, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
               "Error in Web Services GetBinaryData with parameters: objectid=\"" + objectId + "\", attribute=\"" + attribute + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services GetBinaryData: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectId + "\", attribute=\"" + attribute + ", options=\""+options+"\"",
                    LogLevel.Verbose);
            return value;
        }

        /// <summary>
        /// Create graph image or data accompanied with false colors which is suitable for passing as a parameter to "setBinaryData".
        /// </summary>
        /// <param name="objectId">Id of the object whose graph is being retrieved</param>
        /// <param name="options">Options like "&width=460&height=300".</param>
        /// <returns></returns>
        public BinaryData getGraph(string objectId, string options)
        {
            if (webServiceClient == null)
                authenticate();
            BinaryData value;
            try
            {
                // The binary result is returned unchanged and is not written to the log.
                value = webServiceClient.GetGraph(webServiceSessionId, objectId, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
               "Error in Web Services GetGraph with parameters: objectid=\"" + objectId + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services GetGraph: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectId + ", options=\"" + options + "\"",
                    LogLevel.Verbose);
            return value;
        }

        /// <summary>
        /// Create graph image or data accompanied with false colors which is suitable for passing as a parameter to "setBinaryData".
        /// </summary>
        /// <param name="objectId">Id of the object whose graph is being retrieved</param>
        /// <param name="options">Options like "&width=460&height=300".</param>
        /// <returns>Stream</returns>
        public System.IO.Stream getGraphAsStream(string objectId, string options)
        {
            if (webServiceClient == null)
                authenticate();
            System.IO.Stream value;
            try
            {
                // The stream is handed to the caller, who then owns it. The error and log messages
                // use the name GetGraph, the same as getGraph.
                value = webServiceClient.GetGraphAsStream(webServiceSessionId, objectId, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
               "Error in Web Services GetGraph with parameters: objectid=\"" + objectId + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services GetGraph: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectId + ", options=\"" + options + "\"",
                    LogLevel.Verbose);
            return value;
        }

        /// <summary>
        /// Delete an object
        /// </summary>
        /// <param name="objectId">Object id</param>
        /// <param name="options">Options</param>
        public void deleteObject(string objectId, string options)
        {
            if (webServiceClient == null)
                authenticate();
            try
            {
                // The object is deleted on the service side; this method returns nothing to
                // confirm it.
                webServiceClient.DeleteObject(webServiceSessionId, objectId, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
               "Error in Web Services DeleteObject with parameters: objectid=\"" + objectId + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services DeleteObject: sessionid=\"" + webServiceSessionId + "\", objectid=\"" + objectId + "\", options=\"" + options + "\"",
                    LogLevel.Verbose);
        }

        /// <summary>
        /// Add a set of measure results for provided calculation model
        /// </summary>
        /// <param name="model">Calculation model id.</param>
        /// <param name="values">Measure values to insert. [value_ind_i][0] - Measure Id tag, [value_ind_i][1] - Target Id tag, [value_ind_i][2] - time segment, [value_ind_i][3] - value</param>
        /// <param name="options">Options affecting how the setting of values is done. Options separated by & character. Available options: locale (i.e. locale=en-US), validateresults (true or false).</param>
        public void setSCMeasureValuesForModel(string model, string[][] values, string options)
        {
            if (webServiceClient == null)
                authenticate();
            try
            {
                // The values array is sent but not logged; only the model and options are.
                webServiceClient.SetSCMeasureValuesForModel(webServiceSessionId, model, values, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
               "Error in Web Services SetSCMeasureValuesForModel with parameters: model=\"" + model + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services SetSCMeasureValuesForModel: sessionid=\"" + webServiceSessionId + "\", model=\"" + model + "\", options=\"" + options + "\"",
                    LogLevel.Verbose);
        }

        /// <summary>
        /// Perform procedure operations such as validating or recalculating the procedure.
        /// </summary>
        /// <param name="objectId">Object id (procedure)</param>
        /// <param name="operation">Operation name</param>
        /// <param name="options">Options</param>
        /// <returns></returns>
        public string performObjectOperation(string objectId, string operation, string options)
        {
            if (webServiceClient == null)
                authenticate();
            string result=null;
            try
            {
                // The result string is returned but not included in the log line.
                result = webServiceClient.PerformObjectOperation(webServiceSessionId, objectId, operation, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
               "Error in Web Services PerformObjectOperation with parameters: objectId=\"" + objectId + "\", operation=\"" + operation + "\", options=\"" + options + "\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services PerformObjectOperation: sessionid=\"" + webServiceSessionId + "\", objectId=\"" + objectId + "\", operation=\"" + operation + "\", options=\"" + options + "\"",
                    LogLevel.Verbose);
            return result;
        }

        /// <summary>
        /// Set parameter as binary data
        /// </summary>
        /// <param name="objectIds">object ids</param>
        /// <param name="attribute">"WsCaption" for captions, "WsEvent" for events, "MainParameterMetricWId" for parameters </param>
        /// <param name="value">each different type of setAttribute value should be validated against a specific xsd schema: captions against schema-parameter-caption.xsd, events against schema-parameter-event.xsd, parameters against schema-parameter.xsd</param>
        /// <param name="options">options</param>
        public void setBinaryData(string objectIds, string attribute, BinaryData value, string options)
        {
            if (webServiceClient == null)
                authenticate();
            try
            {
                // The binary value is sent but not logged.
                webServiceClient.SetBinaryData(webServiceSessionId, objectIds, attribute, value, options);
            }
            catch (Exception ex)
            {
                throw new Exception(
               "Error in Web Services SetBinaryData with parameters: objectId=\"" + objectIds + "\", attribute=\"" + attribute + "\", options=\""+options+"\"",
                        ex);
            }
            context.getLogger().writeLog(
                    "Web Services SetBinaryData: sessionid=\"" + webServiceSessionId + "\", objectId=\"" + objectIds + "\", attribute=\"" + attribute + "\", options=\"" + options + "\"",
                    LogLevel.Verbose);
        }

        /// <summary>
        /// Formats a result set for logging as Id(Name="v", ...) entries joined by '|'. For
        /// example, two rows give "1(Name=\"A\")|2(Name=\"B\")". Both an empty result and a null
        /// ChildElements give "".
        /// </summary>
        private static string showQueryObjectsResultAsString(ResultSet resultSet)
        {
            List<string> resultList = new List<string>();
            if (resultSet.ChildElements == null || resultSet.ChildElements.Length == 0)
                return "";
            foreach (ResultObject oneResult in resultSet.ChildElements)
            {
                List<string> attributeList = new List<string>();
                // A row with no values still appears, as "Id()".
                if (oneResult.ChildElements != null && oneResult.ChildElements.Length > 0)
                    foreach (ValueElement el in oneResult.ChildElements)
                    {
                        string value = el.Value;
                        // A null value is written as an empty quoted string.
                        if (value == null)
                            value = "";
                        // CRLF inside a value is replaced so each logged row stays on one line.
                        attributeList.Add(el.Name + "=\"" + value.Replace("\r\n","<linebreak>") + "\"");
                    }
                resultList.Add(oneResult.Id + "(" + String.Join(", ", attributeList) + ")");
            }
            return String.Join("|",resultList);
        }

        /// <summary>
        /// Retrieve Web Services session id.
        /// </summary>
        /// <returns></returns>
        public string getWebServiceSessionId()
        {
            // This may trigger sign-in, and so a network call, when no other method has run yet.
            if (webServiceClient == null)
                authenticate();
            return webServiceSessionId;
        }

        /// <summary>
        /// Strings given to QueryObjects are often of format "Node] Id as imid, Name". This method parses the attributes to a list. The above example would be parsed like this: {"imid","Name"}
        /// </summary>
        /// <param name="attributesAsString"></param>
        /// <returns></returns>
        public List<string> parseQueriedAttributes(string attributesAsString)
        {
            // Walks the string left to right, taking one entry per comma or parenthesized group.
            // For example, "Name, Id(as=\"imid\"), Unit" gives {"Name","imid","Unit"}, and
            // "Sum(x)" gives {"Sum"}. An empty string gives an empty list.
            int pos = 0;
            List<string> attributeList = new List<string>();
            while (pos < attributesAsString.Length)
            {
                int nextParenthesis = attributesAsString.IndexOf("(", pos);
                int nextComma = attributesAsString.IndexOf(",", pos);
                // With no comma or parenthesis left, the rest of the string is the last entry.
                if (nextParenthesis == -1 && nextComma == -1)
                {
                    attributeList.Add(attributesAsString.Substring(pos).Trim());
                    pos = attributesAsString.Length;
                }
                else if ((nextComma != -1 && nextComma < nextParenthesis) || nextParenthesis == -1)
                {
                    attributeList.Add(attributesAsString.Substring(pos, nextComma - pos).Trim());
                    pos = nextComma + 1;
                }
                else
                {
                    // A parenthesis comes first. The alias inside as="..." is used if present,
                    // otherwise the name before the parenthesis.
                    int closingParenthesis = attributesAsString.IndexOf(")", nextParenthesis);
                    string internalList = attributesAsString.Substring(nextParenthesis + 1, closingParenthesis - nextParenthesis - 1);
                    if (internalList.Contains("as=\""))
                    {
                        int asIndexBegin = internalList.IndexOf("as=\"") + 4;
                        int asIndexEnd = internalList.IndexOf("\"", asIndexBegin);
                        attributeList.Add(internalList.Substring(asIndexBegin,asIndexEnd - asIndexBegin).Trim());
                    }
                    else
                    {
                        attributeList.Add(attributesAsString.Substring(pos,nextParenthesis - pos).Trim());
                    }
                    // Adding 2 skips the closing parenthesis and the one separator character after
                    // it.
                    pos = closingParenthesis + 2;
                }
            }
            return attributeList;
        }
    }
}
