using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace GalveLio.Data
{
    /// <summary>
    /// HTTP calls of the request queue to the TelmeRel server
    /// </summary>
    public class WebServiceAPI
    {
        public event EventHandler evtProgress;

        private HttpWebRequest obUploadRequest = null;
        private bool blCancelUpload = false;

        /// <summary>
        /// To build the operation url: base/api/session?key=value&amp;key=value
        /// </summary>
        public string GetURL(string strBaseUrl, string strApiName, string strSessionId, string[] strArrParam)
        {
            string strUrl = strBaseUrl + "/" + strApiName;
            try
            {
                if (!string.IsNullOrEmpty(strSessionId))
                {
                    strUrl = strUrl + "/" + strSessionId;
                }
                string strQuery = JoinPairs(strArrParam);
                if (strQuery.Length > 0)
                {
                    strUrl = strUrl + "?" + strQuery;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return strUrl;
        }

        /// <summary>
        /// To post the pairs as a form body; returns the answer text, "" on any failure
        /// </summary>
        public string GetPost(string strBaseUrl, string strApiName, string strSessionId, string[] strArrParam)
        {
            try
            {
                string strUrl = GetURL(strBaseUrl, strApiName, strSessionId, null);
                byte[] bytBody = Encoding.UTF8.GetBytes(JoinPairs(strArrParam));
                HttpWebRequest obRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                obRequest.Method = "POST";
                obRequest.Timeout = 30000;
                obRequest.ContentType = "application/x-www-form-urlencoded";
                obRequest.ContentLength = bytBody.Length;
                using (Stream obStream = obRequest.GetRequestStream())
                {
                    obStream.Write(bytBody, 0, bytBody.Length);
                }
                return Encoding.UTF8.GetString(ReadResponse(obRequest));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// To read a JSON answer of the server
        /// </summary>
        public Dictionary<string, object> GetServiceResponse(string strResponse)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(strResponse);
        }

        /// <summary>
        /// To upload one file as multipart/form-data, raising evtProgress while it is sent; "" when offline, failed or cancelled
        /// </summary>
        public string uploadFile(string strUrl, string strFilePath, int intInternet, ClsHeaderQueue objHeaderQueue)
        {
            try
            {
                if (intInternet == 0)
                {
                    return "";
                }
                List<UploadFile> lstFile = new List<UploadFile>();
                lstFile.Add(new UploadFile() { NewFilePath = strFilePath, Filename = Path.GetFileName(strFilePath), isFileAvailable = true });
                byte[] bytResult = PostMultipart(strUrl, lstFile, null, objHeaderQueue);
                return bytResult == null ? "" : Encoding.UTF8.GetString(bytResult);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// To upload every available file (its NewFilePath, under its Filename) and the fields in one multipart post; null on failure
        /// </summary>
        public byte[] UploadFiles(string strUrl, List<UploadFile> lstUploadFile, Dictionary<string, string> objFields)
        {
            return PostMultipart(strUrl, lstUploadFile, objFields, null);
        }

        /// <summary>
        /// To stop the upload in flight
        /// </summary>
        public void CancelUploading()
        {
            try
            {
                blCancelUpload = true;
                if (obUploadRequest != null)
                {
                    obUploadRequest.Abort();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private byte[] PostMultipart(string strUrl, List<UploadFile> lstUploadFile, Dictionary<string, string> objFields, ClsHeaderQueue objHeaderQueue)
        {
            try
            {
                blCancelUpload = false;
                string strBoundary = "----GalveLio" + DateTime.Now.Ticks.ToString("x");
                byte[] bytNewLine = Encoding.UTF8.GetBytes("\r\n");
                HttpWebRequest obRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                obRequest.Method = "POST";
                obRequest.Timeout = 300000;
                obRequest.ContentType = "multipart/form-data; boundary=" + strBoundary;
                obRequest.SendChunked = true;
                obUploadRequest = obRequest;
                using (Stream obStream = obRequest.GetRequestStream())
                {
                    if (objFields != null)
                    {
                        foreach (KeyValuePair<string, string> obField in objFields)
                        {
                            WriteText(obStream, "--" + strBoundary + "\r\nContent-Disposition: form-data; name=\"" + obField.Key + "\"\r\n\r\n" + obField.Value + "\r\n");
                        }
                    }
                    foreach (UploadFile obFile in lstUploadFile)
                    {
                        if (!obFile.isFileAvailable)
                        {
                            continue;
                        }
                        WriteText(obStream, "--" + strBoundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + obFile.Filename + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                        using (FileStream fsFile = new FileStream(obFile.NewFilePath, FileMode.Open, FileAccess.Read))
                        {
                            byte[] bytBuffer = new byte[65536];
                            long lngSent = 0;
                            int intRead;
                            while ((intRead = fsFile.Read(bytBuffer, 0, bytBuffer.Length)) > 0)
                            {
                                if (blCancelUpload)
                                {
                                    obRequest.Abort();
                                    return null;
                                }
                                obStream.Write(bytBuffer, 0, intRead);
                                lngSent += intRead;
                                if (objHeaderQueue != null && evtProgress != null)
                                {
                                    evtProgress(objHeaderQueue, new ProgressChangedEventArgs((int)(lngSent * 100 / Math.Max(1, fsFile.Length)), obFile.Filename));
                                }
                            }
                        }
                        obStream.Write(bytNewLine, 0, bytNewLine.Length);
                    }
                    WriteText(obStream, "--" + strBoundary + "--\r\n");
                }
                return blCancelUpload ? null : ReadResponse(obRequest);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
            finally
            {
                obUploadRequest = null;
            }
        }

        private static void WriteText(Stream obStream, string strText)
        {
            byte[] bytText = Encoding.UTF8.GetBytes(strText);
            obStream.Write(bytText, 0, bytText.Length);
        }

        private static byte[] ReadResponse(HttpWebRequest obRequest)
        {
            using (WebResponse obResponse = obRequest.GetResponse())
            using (Stream obStream = obResponse.GetResponseStream())
            using (MemoryStream msResult = new MemoryStream())
            {
                obStream.CopyTo(msResult);
                return msResult.ToArray();
            }
        }

        private static string JoinPairs(string[] strArrParam)
        {
            StringBuilder sbPairs = new StringBuilder();
            if (strArrParam != null)
            {
                for (int i = 0; i + 1 < strArrParam.Length; i += 2)
                {
                    if (sbPairs.Length > 0)
                    {
                        sbPairs.Append("&");
                    }
                    sbPairs.Append(strArrParam[i]).Append("=").Append(strArrParam[i + 1]);
                }
            }
            return sbPairs.ToString();
        }
    }
}
