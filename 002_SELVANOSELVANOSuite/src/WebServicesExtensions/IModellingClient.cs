/*
 * Declares a disposable contract for editing models: open one by id, then create, read, write and
 * delete elements, and finally save or close without saving.
 */
namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    public interface IModellingClient : System.IDisposable {
        void openModel(int modelId);
        void saveModel();
        void closeModelWithoutSaving();
        int createElement (
            int modelId,
            string typename,
            string elementName,
            string parameters
        );
        /// <summary>
        /// Unlike createElement, which returns an int, createInstance returns a string.
        /// </summary>
        string createInstance (
            int modelId,
            int elementId,
            string parameters
        );
        /// <summary>
        /// value is typed object, matching getProperty's return type.
        /// </summary>
        void setProperty(
            int modelId,
            int elementId,
            string propertyName,
            object value
        );
        object getProperty(
            int modelId,
            int elementId,
            string propertyName
        );
        int deleteElement(
            int modelId, 
            int elementId, 
            string parameters
        );
        int getModelIdByName(string modelName);
    }
}
