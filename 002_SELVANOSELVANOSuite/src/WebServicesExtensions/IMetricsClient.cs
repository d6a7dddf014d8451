/*
 * Declares a disposable client contract for metrics models addressed by integer id;
 * getModelIdByName maps a model name to that id for the other calls.
 */
namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    public interface IMetricsClient : System.IDisposable {
        void openModel(int modelId);
        void refreshDrillDown(
            int modelId, int targetObjectId);
        void applyInheritanceProperties(
            int modelId, int scorecardId, string applyParameter, int applyWholeChain);
        void recalculate(
            int modelId, int periodId, object date);
        int getModelIdByName(string modelName);
    }
}
