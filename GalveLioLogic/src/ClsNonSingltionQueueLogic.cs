using GalveLio.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;

namespace GalveLio.Logic
{
    public class ClsNonSingltionQueueLogic
    {
        public event EventHandler<ClsQResultArgs> evtOperationResult;
        public event EventHandler evtProgress;

        private bool blQRunning = false;
        private bool blFileQRunning = false;
        private List<ClsHeaderQueue> arrHeaderQueue;
        private List<ClsHeaderQueue> arrFileHeaderQueue;
        private bool isDirect = false;
        private String strQDataDirPath = "";
        private String strQDataFileName = "QData";
        private String strQFileDataFileName = "QFileData";
        private String strQDataFilePath = "";
        private String strQFileDataFilePath = "";
        private String strFileTempDir = "";
        private String strBaseUrl = "";
        private String strSessionId = "";
        private WebServiceAPI objWebServiceAPI = null;
        private bool blDeleteAfterSent = false;
        public bool isSignout = false;

        public ClsNonSingltionQueueLogic(String strQDataDirPath, String strFileTempDir, String strBaseURL, bool blDeleteAfterSent, bool isDirect = false)
        {
            objWebServiceAPI = new WebServiceAPI();
            this.strQDataDirPath = strQDataDirPath;
            objWebServiceAPI.evtProgress += ObjWebServiceAPI_evtProgress;
            this.blDeleteAfterSent = blDeleteAfterSent;
            this.strFileTempDir = strFileTempDir;
            this.isDirect = isDirect;
            updateBaseUrl(strBaseURL);
            initialize();
        }

        void ObjWebServiceAPI_evtProgress(object sender, EventArgs e)
        {
            try
            {
                if (evtProgress != null)
                    evtProgress(sender, e);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /**
         * To initialize request queue by loading the queue data file
         */
        public void initialize()
        {
            try
            {
                strQDataFilePath = strQDataDirPath + "/" + strQDataFileName + ".txt";
                strQFileDataFilePath = strQDataDirPath + "/" + strQFileDataFileName + ".txt";

                if (!isDirect)
                    arrHeaderQueue = (List<ClsHeaderQueue>)readQueueDataFromFile(strQDataFilePath);


                if (arrHeaderQueue == null)
                {
                    arrHeaderQueue = new List<ClsHeaderQueue>();
                    writeQueueDataToFile(arrHeaderQueue, strQDataFilePath);
                }

                if (!isDirect)
                    arrFileHeaderQueue = (List<ClsHeaderQueue>)readQueueDataFromFile(strQFileDataFilePath);
                
                if (arrFileHeaderQueue == null)
                {
                    arrFileHeaderQueue = new List<ClsHeaderQueue>();
                    writeQueueDataToFile(arrFileHeaderQueue, strQFileDataFilePath);
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /**
         * To get internet data on-off status
         */
        public static int getIntInternet()
        {
            lock (CommonStaticData.objLockUpdateInternet)
            {
                return CommonStaticData.internet;
            }
        }

        /**
         * To set internet data on-off status
         */
        public static void setIntInternet(int Internet)
        {
            lock (CommonStaticData.objLockUpdateInternet)
            {
                CommonStaticData.internet = Internet;
            }
        }

        /**
         * To update new base url
         */
        public void updateBaseUrl(String strBaseUrl)
        {
            this.strBaseUrl = strBaseUrl;
        }

        /**
         * To update new session id after successful login from any activity
         */
        public void updateSessionId(String strSessionId)
        {
            this.strSessionId = strSessionId;
        }

        /**
         * To handle multiple request to give to queue automatically
         */
        public void handleObject(ClsHeaderQueue objHeaderQueue)
        {
            try
            {
                if (!objHeaderQueue.isFileUploading)
                {
                    lock (arrHeaderQueue)
                    {
                        arrHeaderQueue.Add(objHeaderQueue);
                        if (!isDirect)
                            writeQueueDataToFile(arrHeaderQueue, strQDataFilePath);
                    }
                }
                else
                {
                    lock (arrFileHeaderQueue)
                    {
                        arrFileHeaderQueue.Add(objHeaderQueue);
                        if (!isDirect)
                            writeQueueDataToFile(arrFileHeaderQueue, strQFileDataFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /**
         * To start queue
         */
        public void StartQueue()
        {
            try
            {
                Thread queThread = new Thread(ProcessQueueInLock);
                queThread.IsBackground = true;
                queThread.Start();

                Thread fileQueThread = new Thread(ProcessFileQueueInLock);
                fileQueThread.IsBackground = true;
                fileQueThread.Start();

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }
        }

        /**
         * To update Timeout frequency
         */
        public void UpdateTimeout(int intNewTimeout)
        {
            try
            {
                CommonStaticData.intTimeOut = intNewTimeout;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /**
         * To process queue starting from very first request to process
         */
        private void ProcessQueueInLock()
        {
            try
            {
                if ((isDirect || getIntInternet() != 0) && (!isSignout && !blQRunning) && arrHeaderQueue.Count > 0)
                {
                    lock (objLockProcessQueue)
                    {
                        try
                        {
                            if ((isDirect || getIntInternet() != 0) && (!isSignout && !blQRunning) && arrHeaderQueue.Count > 0)
                            {
                                ProcessQueue();
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.StackTrace);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        private void ProcessFileQueueInLock()
        {
            try
            {
                if ((isDirect || getIntInternet() != 0) && (!isSignout && !blFileQRunning) && arrFileHeaderQueue.Count > 0)
                {
                    lock (objLockProcessFileQueue)
                    {
                        try
                        {
                            if ((isDirect || getIntInternet() != 0) && (!isSignout && !blFileQRunning) && arrFileHeaderQueue.Count > 0)
                            {
                                ProcessFileQueue();
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.StackTrace);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        Object objLockProcessQueue = new Object();
        Object objLockProcessFileQueue = new Object();

        /**
         * To process queue starting from very first request to process
         */
        private void ProcessQueue()
        {
            try
            {
                if ((isDirect || getIntInternet() != 0) && (!isSignout && !blQRunning) && arrHeaderQueue.Count > 0)
                {
                    blQRunning = true;
                    ClsHeaderQueue objHeaderQueue = arrHeaderQueue[0];
                    if (objHeaderQueue.strVerifyId != null && objHeaderQueue.strVerifyId.Length > 0)
                    {
                        if (objHeaderQueue.intAttempt > 0)
                        {
                            verifyOperation(objHeaderQueue);
                        }
                        else
                        {
                            doOperation(objHeaderQueue);
                        }
                    }
                    else
                    {
                        String strMessage = "{\"status\":0,\"messages\":\"none\"}";
                        onOperationResult(objHeaderQueue, strMessage, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /**
         * To process file queue starting from very first request to process
         */
        public void ProcessFileQueue()
        {
            try
            {
                if ((isDirect || getIntInternet() != 0) && (!isSignout && !blFileQRunning) && arrFileHeaderQueue.Count > 0)
                {
                    blFileQRunning = true;
                    ClsHeaderQueue objHeaderQueue = arrFileHeaderQueue[0];
                    if (objHeaderQueue.strVerifyId != null && objHeaderQueue.strVerifyId.Length > 0)
                    {
                        if (objHeaderQueue.intAttempt > 0)
                        {
                            verifyOperation(objHeaderQueue);
                        }
                        else
                        {
                            doOperation(objHeaderQueue);
                        }
                    }
                    else
                    {
                        String strMessage = "{\"status\":0,\"messages\":\"none\"}";                        
                        onOperationResult(objHeaderQueue, strMessage, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }


        /**
         * To check whether request is already in a success state or not
         * @param objHeaderQueue
         */
        public void verifyOperation(ClsHeaderQueue objHeaderQueue)
        {
            try
            {
                String strActivity = objHeaderQueue.strOperation;

                String strResult = objWebServiceAPI.GetPost(strBaseUrl, "verify", strSessionId, new string[] { "type", objHeaderQueue.strObjType, "action", objHeaderQueue.strOperation, "ref", strActivity == "add" ? "none" : objHeaderQueue.strObjectId, "verify", objHeaderQueue.strVerifyId });

                if (strResult != null && strResult.Length > 0)
                {
                    Dictionary<string, object> resultMap = objWebServiceAPI.GetServiceResponse(strResult);

                    int intStatus = int.Parse(resultMap["status"].ToString());

                    if (intStatus == 1)
                    {
                        onOperationResult(objHeaderQueue, strResult, true);
                    }
                    else
                    {
                        if (resultMap.ContainsKey("messages") && !String.IsNullOrEmpty(resultMap["messages"].ToString()) && resultMap["messages"].ToString() == "nosession")
                        {
                            if (!objHeaderQueue.isFileUploading)
                            {
                                blQRunning = false;
                            }
                            else
                            {
                                blFileQRunning = false;
                            }
                        }
                        else
                        {
                            doOperation(objHeaderQueue);
                        }
                    }
                }
                else
                {
                    Thread.Sleep(CommonStaticData.intTimeOut);
                    if (!objHeaderQueue.isFileUploading)
                    {
                        blQRunning = false;
                        new Thread(ProcessQueueInLock) { IsBackground = true }.Start();
                    }
                    else
                    {
                        blFileQRunning = false;
                        new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace + "  verifyOperation ");
                if (!objHeaderQueue.isFileUploading) blQRunning = false; else blFileQRunning = false;
            }
        }

        /**
         * To process the current request, it may be online and offline
         */
        public void doOperation(ClsHeaderQueue objHeaderQueue)
        {
            try
            {
                if (objHeaderQueue.isFileUploading)
                {
                    objHeaderQueue.intAttempt++;
                    objHeaderQueue.strStatus = "process";
                    writeQueueDataToFile(arrFileHeaderQueue, strQFileDataFilePath); // to write before upload

                    if (objHeaderQueue.LstUploadFile == null || objHeaderQueue.LstUploadFile.Count == 0)
                    {
                        startFileUpload(objHeaderQueue.strFilePath, objHeaderQueue.strApiName, objHeaderQueue.objHashMapData, objHeaderQueue);
                    }
                    else
                    {
                        startFilesUpload(objHeaderQueue);
                    }
                }
                else
                {
                    String[] strArrParam = GetArrFromDictionary(objHeaderQueue.objHashMapData);
                    objHeaderQueue.intAttempt++;
                    objHeaderQueue.strStatus = "process";
                    writeQueueDataToFile(arrHeaderQueue, strQDataFilePath); // to write before upload
                    String strResult = objWebServiceAPI.GetPost(strBaseUrl, objHeaderQueue.strApiName, strSessionId, strArrParam);
                    if (strResult != null && strResult.Length > 0)
                    {
                        Dictionary<string, object> resultMap = objWebServiceAPI.GetServiceResponse(strResult);
                        int intStatus = int.Parse(resultMap["status"].ToString());
                        if (intStatus == 1)
                        {
                            onOperationResult(objHeaderQueue, strResult, false);
                        }
                        else
                        {
                            if (resultMap.ContainsKey("messages") && !String.IsNullOrEmpty(resultMap["messages"].ToString()) && resultMap["messages"].ToString() == "nosession")
                            {
                                blQRunning = false;
                                objHeaderQueue.intAttempt = 0;
                            }
                            else
                            {
                                onOperationResult(objHeaderQueue, strResult, false);
                            }
                        }
                    }
                    else
                    {
                        if (!isDirect)
                        {
                            Thread.Sleep(CommonStaticData.intTimeOut);
                            blQRunning = false;
                            new Thread(ProcessQueueInLock) { IsBackground = true }.Start();
                        }
                        else
                        {
                            onOperationResult(objHeaderQueue, "", false);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                if (!objHeaderQueue.isFileUploading) blQRunning = false; else blFileQRunning = false;
            }
        }

        /**
         * To convert the configured parameters into key value pair
         */
        private String[] GetArrFromDictionary(Dictionary<String, String> objDicParam)
        {
            try
            {
                List<String> arrParamKey = new List<String>(objDicParam.Keys);
                String[] strArrParam = new string[arrParamKey.Count * 2];
                for (int i = 0; i < arrParamKey.Count * 2; i = i + 2)
                {
                    strArrParam[i] = arrParamKey[i / 2];
					strArrParam[i + 1] = objDicParam[strArrParam[i]] != null ? ReplaceSpecialCharToAscii(objDicParam[strArrParam[i]]) : "";
									  
                }
                return strArrParam;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /**
         * To replace some key words character which is not supported by PHP mysql
         * like "\"", "'", "&", "!"
         */
        public static String ReplaceSpecialCharToAscii(String strOrgnalString)
        {
            try
            {
                String[] arrStr = { "%", "'", "\"", "&", "!", "+", "?", "#", "|" };
                String[] arrAscii = { "25", "27", "22", "26", "21", "2B", "3F", "23", "7C" };
                if (arrStr.Length == arrAscii.Length)
                {
                    for (int i = 0; i < arrStr.Length; i++)
                    {
                        strOrgnalString = strOrgnalString.Replace(arrStr[i], "%" + arrAscii[i]);
                    }
                }

                return strOrgnalString;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /**
         * To handle response message
         */
        public void onOperationResult(ClsHeaderQueue objHeaderQueue, string strResponse, Boolean blIsVerify)
        {
            try
            {
                List<ClsHeaderQueue> tmpArrHeaderQueue = objHeaderQueue.isFileUploading ? arrFileHeaderQueue : arrHeaderQueue;
                
                int intIndex = -1;
                lock (tmpArrHeaderQueue)
                {
                    for (intIndex = 0; intIndex < tmpArrHeaderQueue.Count; intIndex++)
                    {
                        if (tmpArrHeaderQueue[intIndex].strVerifyId == objHeaderQueue.strVerifyId)
                        {
                            break;
                        }
                    }
                }
                if (evtOperationResult != null)
                {
                    ClsQResultArgs objClsQResultArgs = new ClsQResultArgs();
                    objClsQResultArgs.strResult = strResponse;
                    objClsQResultArgs.objClsHeaderQueue = objHeaderQueue;
                    objClsQResultArgs.IsVerify = blIsVerify;
                    evtOperationResult(null, objClsQResultArgs);
                }
                lock (tmpArrHeaderQueue)
                {
                    if (intIndex < tmpArrHeaderQueue.Count)
                    {
                        tmpArrHeaderQueue.RemoveAt(intIndex);
                    }

                    writeQueueDataToFile(tmpArrHeaderQueue, objHeaderQueue.isFileUploading ? strQFileDataFilePath : strQDataFilePath);
                }

                printLog("GalveLioTest", "success " + objHeaderQueue.strOperation);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            finally
            {
                if (!objHeaderQueue.isFileUploading)
                {
                    blQRunning = false;
                    new Thread(ProcessQueueInLock) { IsBackground = true }.Start();
                }
                else
                {
                    blFileQRunning = false;
                    new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                }
            }
        }


        /**
         * To start file upload online, which involves 2 phase
         * 1. file encryption if it is configured
         * 2. do upload
         */
        private void startFileUpload(String strLocFilePath, String strApiName,Dictionary<string, string> objHashmapData, ClsHeaderQueue objHeaderQueue)
        {
            String strResult = null;
            try
            {
                if (File.Exists(strLocFilePath))
                {
                    String[] strArrParam = GetArrFromDictionary(objHashmapData);
                    String strAPI = objWebServiceAPI.GetURL(strBaseUrl, strApiName, strSessionId, strArrParam);
                    String strNewFilePath = strFileTempDir + objHeaderQueue.strFileName;
                    try
                    {
                        if (System.IO.File.Exists(strNewFilePath))
                        {
                            System.IO.File.Delete(strNewFilePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                    


                    if (!objHeaderQueue.isEncrypt)
                        File.Copy(strLocFilePath, strNewFilePath);
                    else
                    {
                        QEncryptDecrypt.Encrypt(strLocFilePath, strNewFilePath, objHeaderQueue.strPassword);
                    }

                    strResult = objWebServiceAPI.uploadFile(strAPI, strNewFilePath, getIntInternet(),objHeaderQueue);

                    if (strResult != null && strResult.Length > 0)
                    {
                        Dictionary<string, object> resultMap = objWebServiceAPI.GetServiceResponse(strResult);

                        int intStatus = int.Parse(resultMap["status"].ToString());

                        if (intStatus == 1)
                        {
                            if (File.Exists(strNewFilePath))
                            {
                                try
                                {
                                    File.Delete(strNewFilePath);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.StackTrace);
                                }
                            }

                            if (blDeleteAfterSent)
                            {
                                if (File.Exists(strLocFilePath))
                                {
                                    try
                                    {
                                        File.Delete(strLocFilePath);
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(ex.StackTrace);
                                    }
                                }
                            }
                            onOperationResult(objHeaderQueue, strResult, false);
                        }
                        else
                        {
                            if (resultMap.ContainsKey("messages") && !String.IsNullOrEmpty(resultMap["messages"].ToString()) && resultMap["messages"].ToString() == "nosession")
                            {
                                blFileQRunning = false;
                                objHeaderQueue.intAttempt = 0;
                            }
                            else
                            {
                                onOperationResult(objHeaderQueue, strResult, false);
                            }

                        }
                    }
                    else
                    {
                        if (!isDirect)
                        {
                            Thread.Sleep(CommonStaticData.intTimeOut);
                            blFileQRunning = false;
                            new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                        }
                        else
                        {
                            onOperationResult(objHeaderQueue, "", false);
                        }
                    }
                }
                else
                {
                    onOperationResult(objHeaderQueue, strResult, false);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                blFileQRunning = false;
            }
        }

        /**
         * To start file uploads online, which involves 2 phase
         * 1. copy the files to the temp folder
         * 2. do upload
         */
        private void startFilesUpload(ClsHeaderQueue objHeaderQueue)
        {
            String strResult = null;
            try
            {
                bool blIsFileMissing = false;
                foreach (var item in objHeaderQueue.LstUploadFile)
                {
                    if (File.Exists(item.FilePath))
                    {
                        String strNewFilePath = strFileTempDir + item.Filename;
                        if (System.IO.File.Exists(strNewFilePath))
                        {
                            System.IO.File.Delete(strNewFilePath);
                        }
                        File.Copy(item.FilePath, strNewFilePath);
                        item.NewFilePath = strNewFilePath;
                        item.isFileAvailable = true;
                    }
                    else
                    {
                        item.isFileAvailable = false;
                        blIsFileMissing = true;
                    }
                }
                if (!blIsFileMissing)
                {
                    byte[] resultData = objWebServiceAPI.UploadFiles(strBaseUrl + "/" + objHeaderQueue.strApiName + "/" + strSessionId + "/", objHeaderQueue.LstUploadFile, objHeaderQueue.objHashMapData);
                    
                    if (resultData != null)
                    {
                        strResult = Encoding.UTF8.GetString(resultData);
                        if (strResult != null && strResult.Length > 0)
                        {
                            Dictionary<string, object> resultMap = objWebServiceAPI.GetServiceResponse(strResult);

                            int intStatus = int.Parse(resultMap["status"].ToString());

                            if (intStatus == 1)
                            {
                                foreach (var item in objHeaderQueue.LstUploadFile)
                                {
                                    if (blDeleteAfterSent && item.FilePath != null && File.Exists(item.FilePath))
                                    {
                                        File.Delete(item.FilePath);
                                    }

                                    if (item.NewFilePath != null && File.Exists(item.NewFilePath))
                                    {
                                        File.Delete(item.NewFilePath);
                                    }
                                }

                                onOperationResult(objHeaderQueue, strResult, false);
                            }
                            else
                            {
                                if (resultMap.ContainsKey("messages") && !String.IsNullOrEmpty(resultMap["messages"].ToString()) && resultMap["messages"].ToString() == "nosession")
                                {
                                    blFileQRunning = false;
                                    objHeaderQueue.intAttempt = 0;
                                }
                                else
                                {
                                    onOperationResult(objHeaderQueue, strResult, false);
                                }
                                

                            }
                        }
                        else
                        {
                            if (!isDirect)
                            {
                                Thread.Sleep(CommonStaticData.intTimeOut);
                                blFileQRunning = false;
                                new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                            }
                            else
                            {
                                onOperationResult(objHeaderQueue, "", false);
                            }
                        }
                    }
                    else
                    {
                        if (!isDirect)
                        {
                            Thread.Sleep(CommonStaticData.intTimeOut);
                            blFileQRunning = false;
                            new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                        }
                        else
                        {
                            onOperationResult(objHeaderQueue, "", false);
                        }
                    }
                }
                else
                {
                    onOperationResult(objHeaderQueue, strResult, false);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                blFileQRunning = false;
            }
        }

        /**
         * To read queue file from local folder
         */
        private object readQueueDataFromFile(String strFilePath, int intTries = 5)
        {
            try
            {
                using (Stream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Object objQueueData = new BinaryFormatter().Deserialize(fs);
                    return objQueueData;
                }
            }
            catch (IOException) when (intTries > 0 && File.Exists(strFilePath))
            {
                Thread.Sleep(200);
                return readQueueDataFromFile(strFilePath, intTries - 1);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /**
         * To write queue file on top of queue data file
         */
        public void writeQueueDataToFile(object objQueueData, String strFilePath)
        {
            try
            {
                if (!isDirect)
                {
                    lock (objQueueData)
                    {
                        using (Stream fs = new FileStream(strFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                        {
                            BinaryFormatter formatter = new BinaryFormatter();
                            formatter.Serialize(fs, objQueueData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /**
         * To get the loaded new request 
         */
        public List<ClsHeaderQueue> getArrHeaderQueueData(bool IsFileUpload)
        {
            if (!IsFileUpload)
                return arrHeaderQueue;
            else
                return arrFileHeaderQueue;
        }

        /**
         * To print Log
         */
        public void printLog(String tag, String message)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        public void removeFromNonFileQueue(String strVerifyId, bool UpdateQueueFile = false)
        {
            try
            {
                lock (arrHeaderQueue)
                {
                    ClsHeaderQueue queue = null;
                    foreach (ClsHeaderQueue item in arrHeaderQueue)
                    {
                        if (item.strVerifyId == strVerifyId)
                        {
                            queue = item;
                            break;

                        }
                    }

                    if (queue != null)
                    {
                        if (queue.strStatus == "process")
                        {
                            arrHeaderQueue.Remove(queue);
                        }
                        else
                        {
                            arrHeaderQueue.Remove(queue);
                        }
                        
                    }

                    if (UpdateQueueFile)
                    {
                        writeQueueDataToFile(arrHeaderQueue, strQDataFilePath);
                    }
                }
            }
            catch (Exception)
            {
                

            }
            
        }

        public void removeFromFileQueue(String strVerifyId,bool UpdateQueueFile=false)
        {
            try
            {
                lock (arrFileHeaderQueue)
                {
                    ClsHeaderQueue queue = null;
                    foreach (ClsHeaderQueue item in arrFileHeaderQueue)
                    {
                        if (item.strVerifyId == strVerifyId)
                        {
                            queue = item;
                            break;

                        }
                    }

                    if (queue!=null)
                    {
                        if (queue.strStatus == "process")
                        {
                            objWebServiceAPI.CancelUploading();
                        }
                        else
                        {
                            arrFileHeaderQueue.Remove(queue);

                            try
                            {
                                if (File.Exists(queue.strFilePath))
                                {
                                    File.Delete(queue.strFilePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.StackTrace);
                            }
                        
                        }
                    }
                
                    if (UpdateQueueFile)
                    {
                        writeQueueDataToFile(arrFileHeaderQueue, strQFileDataFilePath);
                    }
                }
            }
            catch (Exception)
            {
                return;

            }
        }
    }
}
