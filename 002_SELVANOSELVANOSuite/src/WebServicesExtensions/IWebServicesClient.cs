using System;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Dispose to release Web Serivices connection.
    /// </summary>
    public partial interface IWebServicesClient : IDisposable
    {
        /// <summary>
        /// Get object attribute as string
        /// </summary>
        /// <param name="objectId">SELVANO ObjectId, for example an indicator</param>
        /// <param name="attribute">Object's attribute, for example "Unit"</param>
        /// <param name="options">Options</param>
        /// <returns>String value of the object's attribute</returns>
        string getAttributeAsString(string objectId, string attribute, string options);

        /// <summary>
        /// Performs a SELVANO query written in SELVANO query language.
        /// </summary>
        /// <param name="query">The query expression</param>
        /// <param name="criteria">Criteria names separated by a pipe character '|', for example "Parent(Id = \"1234\")|Parent(Unit = \"euro\"). Can also be an empty string.</param>
        /// <param name="sortBy">Attribute name to sort by, for example "Name"</param>
        /// <param name="attributes">Comma-separated attribute names to retrieve, for example "Name, Id"</param>
        /// <param name="options">Options</param>
        /// <returns>Web Services' result set type, a table like object</returns>
        ResultSet queryObjects(string query, string criteria, string sortBy, string attributes, string options);

        /// <summary>
        /// Returns portal link to provided SELVANO object.
        /// </summary>
        /// <param name="objectId">SELVANO ObjectId</param>
        /// <param name="view">View "Indicator" or "Management", with indicator</param>
        /// <param name="options">Options</param>
        /// <returns>Web browser URL as string.</returns>
        string getPortalUrl(string objectId, string view, string options);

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
        string createObject(string namespaceId, string typename, string name, string parentIds, string[][] attributes, string options);

        /// <summary>
        /// Sets attribute value
        /// </summary>
        /// <param name="objectId">Target object id</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="value">Value</param>
        /// <param name="options">Options, for example "locale=en,overwrite=true"</param>
        void setAttribute(string objectId, string attribute, string value, string options);

        /// <summary>
        /// Sets attribute value(s)
        /// </summary>
        /// <param name="objectIds">One or more object ids.</param>
        /// <param name="attributes">Attribute names and attribute values. [attribute_ind_i,0] for attribute names and [attribute_ind_i,1] for attribute values    </param>
        /// <param name="options">Options, for example "locale=en,overwrite=true"</param>
        void setAttributes(string objectIds, string[][] attributes, string options);

        /// <summary>
        /// Get object attribute as binary data
        /// </summary>
        /// <param name="objectId">SELVANO ObjectId, for example an indicator</param>
        /// <param name="attribute">Object's attribute, for example "Unit"</param>
        /// <param name="options">Options</param>
        /// <returns></returns>
        BinaryData getBinaryData(string objectId, string attribute, string options);
        
        /// <summary>
        /// Create graph image or data accompanied with false colors which is suitable for passing as a parameter to "setBinaryData".
        /// </summary>
        /// <param name="objectId">Id of the object whose graph is being retrieved</param>
        /// <param name="options">Options</param>
        /// <returns></returns>
        BinaryData getGraph(string objectId, string options);

        /// <summary>
        /// Create graph image or data accompanied with false colors which is suitable for passing as a parameter to "setBinaryData".
        /// </summary>
        /// <param name="objectId">Id of the object whose graph is being retrieved</param>
        /// <param name="options">Options</param>
        /// <returns></returns>
        System.IO.Stream getGraphAsStream(string objectId, string options);

        /// <summary>
        /// Delete an object
        /// </summary>
        /// <param name="objectId">Object id</param>
        /// <param name="options">Options</param>
        void deleteObject(string objectId, string options);

        /// <summary>
        /// Add a set of measure results for provided calculation model
        /// </summary>
        /// <param name="model">Calculation model id.</param>
        /// <param name="values">Measure values to insert. [value_ind_i][0] - Measure Id tag, [value_ind_i][1] - Target Id tag, [value_ind_i][2] - time segment, [value_ind_i][3] - value</param>
        /// <param name="options">Options affecting how the setting of values is done. Options separated by & character. Available options: locale (i.e. locale=en-US), validateresults (true or false).</param>
        void setSCMeasureValuesForModel(string model, string[][] values, string options);
        
        /// <summary>
        /// Perform procedure, report or chart operations such as validating or recalculating the procedure.
        /// </summary>
        /// <param name="objectId">Object id (procedure)</param>
        /// <param name="operation">Operation name</param>
        /// <param name="options">Options</param>
        /// <returns></returns>
        string performObjectOperation(string objectId, string operation, string options);
        
        /// <summary>
        /// Set parameter as binary data
        /// </summary>
        /// <param name="objectIds">object ids</param>
        /// <param name="attribute">"WsCaption" for captions, "WsEvent" for events, "MainParameterMetricWId" for parameters </param>
        /// <param name="value">each different type of setAttribute value should be validated against a specific xsd schema: captions against schema-parameter-caption.xsd, events against schema-parameter-event.xsd, parameters against schema-parameter.xsd</param>
        /// <param name="options">options</param>
        void setBinaryData(string objectIds, string attribute, BinaryData value, string options);

        /// <summary>
        /// Retrieve Web Services session id.
        /// </summary>
        /// <returns></returns>
        string getWebServiceSessionId();

        /// <summary>
        /// Strings given to QueryObjects are often of format "Node] Id as imid, Name". This method parses the attributes to a list. The above example would be parsed like this: {"imid","Name"}
        /// </summary>
        /// <param name="attributesAsString"></param>
        /// <returns></returns>
        System.Collections.Generic.List<string> parseQueriedAttributes(string attributesAsString);
    }
}
