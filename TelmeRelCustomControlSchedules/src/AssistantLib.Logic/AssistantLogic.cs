using AssistantLib.Data;
using GalveLio.Data;
using GalveLio.Logic;
using System;
using System.Collections.Generic;
using System.Threading;

namespace AssistantLib.Logic
{
    /// <summary>
    /// Sends requests to the server on a worker thread and hands each answer on with its request
    /// </summary>
    public class AssistantLogic
    {
        public event Action<string, AssistantData> evtResponse;

        private string strBaseUrl;
        private string strSessionId;

        public AssistantLogic(string strBaseUrl, string strSessionId)
        {
            this.strBaseUrl = strBaseUrl;
            this.strSessionId = strSessionId;
        }

        public void SendRequest(AssistantData obAssistantData)
        {
            try
            {
                Thread obThread = new Thread(delegate ()
                {
                    try
                    {
                        List<string> lstPairs = new List<string>();
                        foreach (KeyValuePair<string, string> obParameter in obAssistantData.parameters)
                        {
                            lstPairs.Add(obParameter.Key);
                            lstPairs.Add(ClsQueueLogic.ReplaceSpecialCharToAscii(obParameter.Value ?? ""));
                        }
                        string strResult = new WebServiceAPI().GetPost(strBaseUrl, obAssistantData.strApiName, strSessionId, lstPairs.ToArray());
                        evtResponse?.Invoke(strResult, obAssistantData);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                });
                obThread.IsBackground = true;
                obThread.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
