// Stand-in for SCClient, the COM automation client of the Metrics server, which is a Windows host
// program that cannot run here. Plain and in-process: it keeps what it is told in memory for the
// run and answers return codes (0 is success, anything else an error) as the real client does.
using System.Collections.Generic;

namespace SCClient
{
    public class SCApplication
    {
        internal const int ERROR = 1;
        private bool connected;
        private bool authenticated;
        private readonly Dictionary<int, SCModel> models = new Dictionary<int, SCModel>();

        public int ConnectToServer(string serverName, int port)
        {
            if (port <= 0) return ERROR;
            connected = true;
            return 0;
        }

        public int SetUIMode(int mode)
        {
            return 0;
        }

        public int Authenticate(string userName, string password, string domain)
        {
            if (!connected || string.IsNullOrEmpty(userName)) return ERROR;
            authenticated = true;
            return 0;
        }

        public int OpenModel(int modelId, out object model)
        {
            model = null;
            if (!authenticated || modelId <= 0) return ERROR;
            if (!models.ContainsKey(modelId)) models[modelId] = new SCModel(modelId);
            models[modelId].IsOpen = true;
            model = models[modelId];
            return 0;
        }

        public int GetModels(out object modelIds)
        {
            modelIds = new List<int>(models.Keys).ToArray();
            return authenticated ? 0 : ERROR;
        }

        public int Quit()
        {
            connected = authenticated = false;
            return 0;
        }
    }

    public class SCModel
    {
        public int Id { get; }
        public bool IsOpen { get; set; }
        /// <summary>What the model was told, one line a call, in order.</summary>
        public List<string> Calls { get; } = new List<string>();

        public SCModel(int id)
        {
            Id = id;
        }

        private int record(bool valid, string call)
        {
            if (!IsOpen || !valid) return SCApplication.ERROR;
            Calls.Add(call);
            return 0;
        }

        public int CloseModel()
        {
            if (!IsOpen) return SCApplication.ERROR;
            IsOpen = false;
            return 0;
        }

        public int RefreshDrillDown(int targetObjectId)
        {
            return record(targetObjectId >= 0, "RefreshDrillDown " + targetObjectId);
        }

        public int ApplyInheritanceProperties(int scorecardId, string applyParameter, int applyWholeChain)
        {
            return record(scorecardId > 0, "ApplyInheritanceProperties " + scorecardId + " " + applyParameter + " " + applyWholeChain);
        }

        public int Recalculate(int periodId, object date)
        {
            return record(periodId >= 0, "Recalculate " + periodId + " " + date);
        }
    }
}
