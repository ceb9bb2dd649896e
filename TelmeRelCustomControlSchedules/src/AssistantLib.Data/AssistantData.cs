using System.Collections.Generic;

namespace AssistantLib.Data
{
    /// <summary>
    /// One request of the assistant: the api, the parameters it posts, and values kept for the answer's handler
    /// </summary>
    public class AssistantData
    {
        public string strApiName = "";
        public Dictionary<string, string> parameters = new Dictionary<string, string>();
        public Dictionary<string, string> nonParameters = new Dictionary<string, string>();
    }
}
