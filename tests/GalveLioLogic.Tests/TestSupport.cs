using GalveLio.Data;
using GalveLio.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalveLioLogic.Tests
{
    /// <summary>
    /// A stand-in server on a free port, and the folders of one test
    /// </summary>
    public sealed class StubContext : IDisposable
    {
        public const string Session = "s1";
        public readonly int Port = FreePort();
        public readonly string Root = Path.Combine(Path.GetTempPath(), "galvelio-" + Guid.NewGuid().ToString("N"));
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public string UploadDir { get { return Path.Combine(Root, "server"); } }
        public string QueueDir { get { return Path.Combine(Root, "queue"); } }
        public string TempDir { get { return Path.Combine(Root, "temp") + "/"; } }
        private StubServer.StubServer obServer;

        public StubContext(bool blStart = true)
        {
            Directory.CreateDirectory(QueueDir);
            Directory.CreateDirectory(TempDir);
            ClsQueueLogic.setIntInternet(1);
            CommonStaticData.intTimeOut = 200;
            if (blStart) Start();
        }

        public void Start()
        {
            obServer = new StubServer.StubServer();
            obServer.Start(Port, Session, UploadDir);
        }

        public ClsNonSingltionQueueLogic NewQueue(bool blDeleteAfterSent = false, bool isDirect = false)
        {
            ClsNonSingltionQueueLogic obQueue = new ClsNonSingltionQueueLogic(QueueDir, TempDir, BaseUrl, blDeleteAfterSent, isDirect);
            obQueue.updateSessionId(Session);
            return obQueue;
        }

        public string SourceFile(string strName, byte[] bytContent)
        {
            string strPath = Path.Combine(Root, strName);
            File.WriteAllBytes(strPath, bytContent);
            return strPath;
        }

        /// <summary>
        /// The titles of December 2026 on the server
        /// </summary>
        public List<string> Titles()
        {
            WebServiceAPI obApi = new WebServiceAPI();
            string strRes = obApi.GetPost(BaseUrl, "schedules", Session, new[] { "my", "12-2026", "filter", "all", "type", "none", "group", "none" });
            List<string> lstTitles = new List<string>();
            foreach (object obSchedule in (IEnumerable)obApi.GetServiceResponse(strRes)["schedules"])
                lstTitles.Add(((Dictionary<string, object>)obSchedule)["title"].ToString());
            return lstTitles;
        }

        public bool Verified(string strVerifyId)
        {
            WebServiceAPI obApi = new WebServiceAPI();
            string strRes = obApi.GetPost(BaseUrl, "verify", Session, new[] { "type", "schedule", "action", "add", "ref", "none", "verify", strVerifyId });
            return obApi.GetServiceResponse(strRes)["status"].ToString() == "1";
        }

        public static ClsHeaderQueue AddSchedule(string strVerifyId, string strTitle)
        {
            return new ClsHeaderQueue
            {
                strVerifyId = strVerifyId, strOperation = "add", strObjType = "schedule", strApiName = "addschedule",
                objHashMapData = new Dictionary<string, string> { { "title", strTitle }, { "date", "2026-12-11" }, { "time", "10:00" }, { "status", "scheduled" }, { "verify", strVerifyId } }
            };
        }

        public static bool WaitUntil(Func<bool> obCondition, int intMs = 10000)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(intMs);
            while (!obCondition())
            {
                if (DateTime.Now > dtEnd) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        public static int FreePort()
        {
            TcpListener obListener = new TcpListener(IPAddress.Loopback, 0);
            obListener.Start();
            int intPort = ((IPEndPoint)obListener.LocalEndpoint).Port;
            obListener.Stop();
            return intPort;
        }

        public void Dispose()
        {
            if (obServer != null) obServer.Stop();
            ClsQueueLogic.setIntInternet(1);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Collects the results a queue reports
    /// </summary>
    public sealed class ResultCollector
    {
        public readonly List<ClsQResultArgs> lstResults = new List<ClsQResultArgs>();

        public void OnResult(object sender, ClsQResultArgs e)
        {
            lock (lstResults) lstResults.Add(e);
        }

        public ClsQResultArgs Wait(int intMs = 10000)
        {
            Assert.True(StubContext.WaitUntil(() => { lock (lstResults) return lstResults.Count > 0; }, intMs), "no result");
            lock (lstResults) return lstResults[0];
        }
    }
}
