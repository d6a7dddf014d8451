using SELVANO.SELVANOSuite.SELVANOWebServices;
using System.Collections.Generic;
using System.IO;

namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    /// <summary>
    /// Wrapper around the suite web service. It can report its session id, and the passedsession
    /// sign-in mode reuses an existing session.
    /// </summary>
    public interface IWebServicesClient : System.IDisposable {
        string getAttributeAsString(
            string objectId,
            string attribute,
            string options
        );
        ResultSet queryObjects(
            string query,
            string criteria,
            string sortBy,
            string attributes,
            string options
        );

        string getPortalUrl(
            string objectId,
            string view,
            string options
        );
        /// <summary>
        /// Each attributes entry is an inner string array, presumably a name and a value.
        /// </summary>
        string createObject(
            string namespaceId,
            string typename,
            string name,
            string parentIds,
            string[][] attributes,
            string options
        );

        void setAttribute(
            string objectId,
            string attribute,
            string value,
            string options
        );

        /// <summary>
        /// objectIds is a single string, so several ids have to be packed into it.
        /// </summary>
        void setAttributes(
            string objectIds,
            string[][] attributes,
            string options
        );

        BinaryData getGraph(
            string objectIds,
            string options
        );

        /// <summary>
        /// Stream alternative to getGraph. The caller owns the returned stream and has to dispose
        /// it.
        /// </summary>
        Stream getGraphAsStream(
            string objectIds,
            string options
        );

        BinaryData getBinaryData(
            string objectId,
            string attribute,
            string options
        );

        void deleteObject(
            string objectId,
            string options
        );

        void setSCMeasureValuesForModel(
            string model,
            string[][] values,
            string options
        );

        string performObjectOperation(
            string objectId,
            string operation,
            string options
        );

        void setBinaryData(
            string objectIds,
            string attribute,
            BinaryData value,
            string options
        );

        string getWebServiceSessionId();
        /// <summary>
        /// Splits an attributes string, as passed to queryObjects, into separate attribute names.
        /// </summary>
        List<string> parseQueriedAttributes(string attributesAsString);
    }
}
