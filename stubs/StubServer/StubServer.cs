// Stand-in for the TelmeRel server: a small in-memory HTTP server (HttpListener on 127.0.0.1) that answers
// the operations the client sends (verify, addschedule, deleteschedule, schedules, and any other api with uploads).
// It keeps everything in memory but the uploaded files, which it saves under their file names in its folder.
// Start: mono StubServer.exe <port> <session> <upload folder>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace StubServer
{
    public class StubServer
    {
        private HttpListener obListener;
        private string strSession;
        private string strUploadDir;
        private readonly object obLock = new object();
        private readonly HashSet<string> setVerifyIds = new HashSet<string>();
        private readonly List<Dictionary<string, string>> lstSchedules = new List<Dictionary<string, string>>();
        private int intNextId = 1;

        public static void Main(string[] args)
        {
            StubServer obServer = new StubServer();
            obServer.Start(int.Parse(args[0]), args.Length > 1 ? args[1] : "", args.Length > 2 ? args[2] : ".");
            Console.WriteLine("TelmeRel stand-in server on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int intPort, string strSession, string strUploadDir)
        {
            this.strSession = strSession ?? "";
            this.strUploadDir = strUploadDir;
            Directory.CreateDirectory(strUploadDir);
            obListener = new HttpListener();
            obListener.Prefixes.Add("http://127.0.0.1:" + intPort + "/");
            obListener.Start();
            Thread obThread = new Thread(Listen);
            obThread.IsBackground = true;
            obThread.Start();
        }

        public void Stop()
        {
            try
            {
                obListener.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void Listen()
        {
            while (obListener.IsListening)
            {
                try
                {
                    HttpListenerContext obContext = obListener.GetContext();
                    ThreadPool.QueueUserWorkItem(delegate { Answer(obContext); });
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private void Answer(HttpListenerContext obContext)
        {
            string strAnswer;
            try
            {
                string[] strArrPath = obContext.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                string strApi = strArrPath.Length > 0 ? strArrPath[0] : "";
                string strRequestSession = strArrPath.Length > 1 ? strArrPath[1] : "";
                Dictionary<string, string> dicFields = ParsePairs(obContext.Request.Url.Query.TrimStart('?'));
                byte[] bytBody = ReadAll(obContext.Request.InputStream);
                string strContentType = obContext.Request.ContentType ?? "";
                if (strContentType.StartsWith("multipart/form-data"))
                {
                    ReadMultipart(bytBody, strContentType.Substring(strContentType.IndexOf("boundary=") + 9), dicFields);
                }
                else
                {
                    foreach (KeyValuePair<string, string> obPair in ParsePairs(Encoding.UTF8.GetString(bytBody)))
                    {
                        dicFields[obPair.Key] = obPair.Value;
                    }
                }
                if (strSession.Length > 0 && strRequestSession != strSession)
                {
                    strAnswer = Json(new Dictionary<string, object> { { "status", 0 }, { "messages", "nosession" } });
                }
                else
                {
                    lock (obLock)
                    {
                        strAnswer = Json(Operation(strApi, dicFields));
                    }
                }
            }
            catch (Exception ex)
            {
                strAnswer = Json(new Dictionary<string, object> { { "status", 0 }, { "messages", ex.Message } });
            }
            try
            {
                byte[] bytAnswer = Encoding.UTF8.GetBytes(strAnswer);
                obContext.Response.ContentType = "application/json";
                obContext.Response.ContentLength64 = bytAnswer.Length;
                obContext.Response.OutputStream.Write(bytAnswer, 0, bytAnswer.Length);
                obContext.Response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private Dictionary<string, object> Operation(string strApi, Dictionary<string, string> dicFields)
        {
            Dictionary<string, object> dicAnswer = new Dictionary<string, object> { { "status", 1 }, { "messages", "" } };
            string strVerify = Field(dicFields, "verify");
            switch (strApi)
            {
                case "verify":
                    dicAnswer["status"] = setVerifyIds.Contains(strVerify) ? 1 : 0;
                    return dicAnswer;
                case "addschedule":
                    string strId = (intNextId++).ToString();
                    lstSchedules.Add(new Dictionary<string, string>
                    {
                        { "id", strId }, { "title", Field(dicFields, "title") }, { "date", Field(dicFields, "date") },
                        { "time", Field(dicFields, "time") }, { "status", Field(dicFields, "status") },
                        { "type", Field(dicFields, "type") }, { "group", Field(dicFields, "group") }
                    });
                    dicAnswer["id"] = strId;
                    break;
                case "deleteschedule":
                    lstSchedules.RemoveAll(obSchedule => obSchedule["id"] == Field(dicFields, "id"));
                    break;
                case "schedules":
                    dicAnswer["schedules"] = lstSchedules.Where(obSchedule => Matches(obSchedule, dicFields)).ToList();
                    dicAnswer["types"] = Distinct("type");
                    dicAnswer["groups"] = Distinct("group");
                    return dicAnswer;
            }
            if (strVerify.Length > 0)
            {
                setVerifyIds.Add(strVerify);
            }
            return dicAnswer;
        }

        private bool Matches(Dictionary<string, string> obSchedule, Dictionary<string, string> dicFields)
        {
            DateTime dtDate;
            if (!DateTime.TryParseExact(obSchedule["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtDate)
                || dtDate.ToString("MM-yyyy") != Field(dicFields, "my"))
            {
                return false;
            }
            foreach (string strKey in new[] { "type", "group" })
            {
                string strWanted = Field(dicFields, strKey);
                if (strWanted.Length > 0 && strWanted != "none" && obSchedule[strKey] != strWanted)
                {
                    return false;
                }
            }
            switch (Field(dicFields, "filter"))
            {
                case "scheduled":
                case "complete":
                case "draft":
                    return obSchedule["status"] == Field(dicFields, "filter");
                case "outstanding":
                    return obSchedule["status"] == "scheduled" && dtDate < DateTime.Today;
                default:
                    return true;
            }
        }

        private List<Dictionary<string, string>> Distinct(string strKey)
        {
            return lstSchedules.Select(obSchedule => obSchedule[strKey]).Where(strValue => strValue.Length > 0).Distinct()
                .Select(strValue => new Dictionary<string, string> { { "id", strValue }, { "name", strValue } }).ToList();
        }

        private void ReadMultipart(byte[] bytBody, string strBoundary, Dictionary<string, string> dicFields)
        {
            Encoding obLatin = Encoding.GetEncoding("ISO-8859-1");
            string strBody = obLatin.GetString(bytBody);
            foreach (string strPart in strBody.Split(new[] { "--" + strBoundary.Trim('"') }, StringSplitOptions.None))
            {
                int intHeaderEnd = strPart.IndexOf("\r\n\r\n");
                if (intHeaderEnd < 0)
                {
                    continue;
                }
                string strHeaders = strPart.Substring(0, intHeaderEnd);
                string strContent = strPart.Substring(intHeaderEnd + 4);
                if (strContent.EndsWith("\r\n"))
                {
                    strContent = strContent.Substring(0, strContent.Length - 2);
                }
                string strName = HeaderValue(strHeaders, "name");
                string strFileName = HeaderValue(strHeaders, "filename");
                if (strFileName != null)
                {
                    File.WriteAllBytes(Path.Combine(strUploadDir, Path.GetFileName(strFileName)), obLatin.GetBytes(strContent));
                }
                else if (strName != null)
                {
                    dicFields[strName] = Encoding.UTF8.GetString(obLatin.GetBytes(strContent));
                }
            }
        }

        private static string HeaderValue(string strHeaders, string strKey)
        {
            int intStart = strHeaders.IndexOf(" " + strKey + "=\"");
            if (intStart < 0)
            {
                return null;
            }
            intStart += strKey.Length + 3;
            return strHeaders.Substring(intStart, strHeaders.IndexOf('"', intStart) - intStart);
        }

        private static Dictionary<string, string> ParsePairs(string strPairs)
        {
            Dictionary<string, string> dicPairs = new Dictionary<string, string>();
            foreach (string strPair in strPairs.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int intEqual = strPair.IndexOf('=');
                string strKey = intEqual < 0 ? strPair : strPair.Substring(0, intEqual);
                dicPairs[WebUtility.UrlDecode(strKey)] = intEqual < 0 ? "" : WebUtility.UrlDecode(strPair.Substring(intEqual + 1));
            }
            return dicPairs;
        }

        private static string Field(Dictionary<string, string> dicFields, string strKey)
        {
            string strValue;
            return dicFields.TryGetValue(strKey, out strValue) ? strValue : "";
        }

        private static byte[] ReadAll(Stream obStream)
        {
            using (MemoryStream msBody = new MemoryStream())
            {
                obStream.CopyTo(msBody);
                return msBody.ToArray();
            }
        }

        private static string Json(object obValue)
        {
            return new JavaScriptSerializer().Serialize(obValue);
        }
    }
}
