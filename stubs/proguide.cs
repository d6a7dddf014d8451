// Stand-in for proguide, the COM client program of the process-modelling server, a Windows host
// program that cannot run here. Plain and in-process: models live in memory for the run. The
// server's own elements cannot be seen from here, so an element id it has not created itself is
// taken as an element of the server model. Return codes: 0 is success, anything else an error.
using System.Collections.Generic;

namespace proguide
{
    public enum UIMode
    {
        None,
        Normal
    }

    public class PGApplication
    {
        internal const int ERROR = 1;
        private bool connected;
        private bool authenticated;
        private readonly Dictionary<int, PGModel> models = new Dictionary<int, PGModel>();

        public int ConnectToServer(string serverName, int port)
        {
            if (port <= 0) return ERROR;
            connected = true;
            return 0;
        }

        public int SetUIMode(UIMode mode)
        {
            return 0;
        }

        public int Authenticate(string userName, string password, string domain)
        {
            if (!connected || string.IsNullOrEmpty(userName)) return ERROR;
            authenticated = true;
            return 0;
        }

        public int OpenServerModel(int modelId, out object model)
        {
            model = null;
            if (!authenticated || modelId <= 0) return ERROR;
            if (!models.ContainsKey(modelId)) models[modelId] = new PGModel(modelId);
            models[modelId].IsOpen = true;
            model = models[modelId];
            return 0;
        }

        /// <summary>Open models as rows of 14 columns: id in column 1, name in column 9.</summary>
        public int GetServerModels(out object serverModels)
        {
            object[,] rows = new object[models.Count, 14];
            int i = 0;
            foreach (PGModel model in models.Values)
            {
                rows[i, 1] = model.Id;
                rows[i, 9] = "Model " + model.Id;
                i++;
            }
            serverModels = rows;
            return authenticated ? 0 : ERROR;
        }

        public int Quit(int save)
        {
            connected = authenticated = false;
            return 0;
        }
    }

    public class PGModel
    {
        private int nextElementId = 1000;
        private readonly Dictionary<int, Dictionary<string, object>> elements = new Dictionary<int, Dictionary<string, object>>();
        private readonly HashSet<int> deleted = new HashSet<int>();

        public int Id { get; }
        public bool IsOpen { get; set; }
        public int SaveCount { get; private set; }

        public PGModel(int id)
        {
            Id = id;
        }

        private Dictionary<string, object> element(int elementId)
        {
            if (!IsOpen || elementId <= 0 || deleted.Contains(elementId)) return null;
            if (!elements.ContainsKey(elementId)) elements[elementId] = new Dictionary<string, object>();
            return elements[elementId];
        }

        public int CloseModel(int save)
        {
            if (!IsOpen) return PGApplication.ERROR;
            if (save == 1) SaveCount++;
            IsOpen = false;
            return 0;
        }

        public int CreateElement(string typeName, string name, string parameters, ref object elementId)
        {
            if (!IsOpen || string.IsNullOrEmpty(typeName)) return PGApplication.ERROR;
            int id = nextElementId++;
            elements[id] = new Dictionary<string, object> { { "typename", typeName }, { "name", name }, { "parameters", parameters } };
            elementId = id;
            return 0;
        }

        public int CreateInstance(int elementId, string parameters, ref object fullName)
        {
            if (element(elementId) == null) return PGApplication.ERROR;
            fullName = "PG." + Id + "." + elementId + "." + nextElementId++;
            return 0;
        }

        public int SetProperty(int elementId, string propertyName, object value)
        {
            Dictionary<string, object> properties = element(elementId);
            if (properties == null) return PGApplication.ERROR;
            properties[propertyName] = value;
            return 0;
        }

        public int GetProperty(int elementId, string propertyName, out object value)
        {
            value = null;
            Dictionary<string, object> properties = element(elementId);
            if (properties == null) return PGApplication.ERROR;
            properties.TryGetValue(propertyName, out value);
            return 0;
        }

        public int DeleteElement(int elementId, string parameters)
        {
            if (element(elementId) == null) return PGApplication.ERROR;
            elements.Remove(elementId);
            deleted.Add(elementId);
            return 0;
        }

        public int SaveModel()
        {
            if (!IsOpen) return PGApplication.ERROR;
            SaveCount++;
            return 0;
        }
    }
}
