/*
 * Holds two file-backed queues of ClsHeaderQueue items, one for plain service calls and one for
 * file uploads, and sends each queue's head item to a web service, one at a time per queue.
 * handleObject appends items, and each list is rewritten to its own binary file as it changes, so
 * pending work survives a restart. StartQueue launches one background thread per queue. Each
 * thread passes the gate in the InLock methods and then either verifies an already-attempted item
 * or sends it. A final answer reaches onOperationResult, which raises evtOperationResult, removes
 * the item, saves the file and starts a new thread for the next one.
 */
using GalveLio.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace GalveLio.Logic
{
    public class ClsQueueLogic
    {
        /// <summary>
        /// Raised with a null sender once an item gets a final answer. The args carry the raw
        /// response, the item, and IsVerify. The response is null when a file to upload was
        /// missing. IsVerify is true only when the verify call confirmed the item.
        /// </summary>
        public event EventHandler<ClsQResultArgs> evtOperationResult;
        public event EventHandler evtProgress;
        /// <summary>
        /// Pending plain calls in arrival order. Index 0 is the item being worked on, and it stays
        /// there until onOperationResult or a remove method takes it out. The list object itself is
        /// also the lock taken around its changes and file writes.
        /// </summary>
        private List<ClsHeaderQueue> arrHeaderQueue;
        private List<ClsHeaderQueue> arrFileHeaderQueue;
        /// <summary>
        /// Set when the head item is taken. Cleared when that item finishes, needs a retry, gets a
        /// nosession reply or hits an exception. While set, no second item of this queue is
        /// started; blFileQRunning plays the same role for the file queue.
        /// </summary>
        bool blQRunning = false;
        bool blFileQRunning = false;
        string strQDataDirPath = "";
        string strQDataFileName = "QData";
        string strQFileDataFileName = "QFileData";
        string strQDataFilePath = "";
        string strQFileDataFilePath = "";
        /// <summary>
        /// Folder for temporary copies of files being uploaded. File names are appended to it
        /// directly, so it is expected to end with a directory separator.
        /// </summary>
        string strFileTempDir = "";
        string strBaseUrl = "";
        string strSessionId = "";
        private WebServiceAPI objWebServiceAPI = null;
        /// <summary>
        /// When true, source files are deleted after the server reports status 1 for their upload.
        /// </summary>
        private bool blDeleteAfterSent = false;
        /// <summary>
        /// Single shared instance, created by GetInstance.
        /// </summary>
        static ClsQueueLogic objClsQueueLogic;
        /// <summary>
        /// When true, the InLock methods and ProcessQueue and ProcessFileQueue start no new item,
        /// though an item already being sent carries on.
        /// </summary>
        public bool isSignout = false;

        /// <summary>
        /// Held for the whole handling of one item on a queue thread. The fresh thread started
        /// after an item finishes therefore waits here until the previous thread has released it.
        /// </summary>
        private object objLockProcessQueue = new object();
        private object objLockProcessFileQueue = new object();

        /// <summary>
        /// Private, so instances come only from GetInstance. strQDataDirPath must be set before
        /// initialize runs, because initialize builds both queue file paths from it.
        /// </summary>
        private ClsQueueLogic(string strQDataDirPath, string strFileTempDir, string strBaseURL, bool blDeleteAfterSent)
        {
            objWebServiceAPI = new WebServiceAPI();
            this.strQDataDirPath = strQDataDirPath;
            objWebServiceAPI.evtProgress += ObjWebServiceAPI_evtProgress;
            this.blDeleteAfterSent = blDeleteAfterSent;
            this.strFileTempDir = strFileTempDir;
            updateBaseUrl(strBaseURL);
            initialize();
        }

        /// <summary>
        /// Passes progress from WebServiceAPI on unchanged, keeping the original sender. An
        /// exception thrown by a handler propagates back to the raiser.
        /// </summary>
        private void ObjWebServiceAPI_evtProgress(object sender, EventArgs e)
        {
            try
            {
                evtProgress?.Invoke(sender, e);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Creates the instance on the first call only. On later calls the arguments are ignored
        /// and the existing instance is returned, with its first paths and delete setting. The base
        /// URL can still be changed through updateBaseUrl.
        /// </summary>
        public static ClsQueueLogic GetInstance(string strQDataDirPath, string strFileTempDir, string strBaseUrl, bool blDeleteAfterSent)
        {
            if (objClsQueueLogic == null)
            {
                objClsQueueLogic = new ClsQueueLogic(strQDataDirPath, strFileTempDir, strBaseUrl, blDeleteAfterSent);
            }
            return objClsQueueLogic;
        }

        /// <summary>
        /// Loads both queues from disk. If a file is missing, unreadable or holds a rejected type,
        /// readQueueDataFromFile returns null. The queue then starts empty, and that empty list is
        /// written over the file.
        /// </summary>
        public void initialize()
        {
            try
            {
                // For example, a directory of C:/data gives C:/data/QData.txt and
                // C:/data/QFileData.txt.
                strQDataFilePath = strQDataDirPath + "/" + strQDataFileName + ".txt";
                strQFileDataFilePath = strQDataDirPath + "/" + strQFileDataFileName + ".txt";
                arrHeaderQueue = (List<ClsHeaderQueue>)readQueueDataFromFile(strQDataFilePath);
                if (arrHeaderQueue == null)
                {
                    arrHeaderQueue = new List<ClsHeaderQueue>();
                    writeQueueDataToFile(arrHeaderQueue, strQDataFilePath);
                }
                arrFileHeaderQueue = (List<ClsHeaderQueue>)readQueueDataFromFile(strQFileDataFilePath);
                if (arrFileHeaderQueue == null)
                {
                    arrFileHeaderQueue = new List<ClsHeaderQueue>();
                    writeQueueDataToFile(arrFileHeaderQueue, strQFileDataFilePath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Reads the shared connectivity value under its lock. The queue entry methods only start
        /// an item while it is nonzero.
        /// </summary>
        public static int getIntInternet()
        {
            lock (CommonStaticData.objLockUpdateInternet)
            {
                return CommonStaticData.internet;
            }
        }

        public static void setIntInternet(int Internet)
        {
            lock (CommonStaticData.objLockUpdateInternet)
            {
                CommonStaticData.internet = Internet;
            }
        }

        public void updateBaseUrl(string strBaseUrl)
        {
            this.strBaseUrl = strBaseUrl;
        }

        public void updateSessionId(string strSessionId) {
            this.strSessionId = strSessionId;
        }

        /// <summary>
        /// Routes the item by isFileUploading, appends it at the tail and rewrites that queue's
        /// file under the list lock. It does not start processing itself. The item is picked up by
        /// StartQueue or by the new thread started after the current item finishes.
        /// </summary>
        public void handleObject(ClsHeaderQueue objHeaderQueue )
        {
            try
            {
                if (! objHeaderQueue.isFileUploading)
                {
                    lock (arrHeaderQueue)
                    {
                        arrHeaderQueue.Add(objHeaderQueue);
                        writeQueueDataToFile(arrHeaderQueue, strQDataFilePath);
                    }
                }
                else
                {
                    lock (arrFileHeaderQueue)
                    {
                        arrFileHeaderQueue.Add(objHeaderQueue);
                        writeQueueDataToFile(arrFileHeaderQueue, strQFileDataFilePath);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Starts one short-lived thread per queue, and each thread exits at once if the gate
        /// fails. So this must be called again after items are queued while idle, after isSignout
        /// is cleared or after connectivity returns.
        /// </summary>
        public void StartQueue()
        {
            try
            {
                Thread t = new Thread(ProcessQueueInLock);
                t.IsBackground = true;
                t.Start();

                Thread t2 = new Thread(ProcessFileQueueInLock);
                t2.IsBackground = true;
                t2.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);

            }          
        }

        /// <summary>
        /// Sets the shared wait used before retrying after an empty service response. It is passed
        /// to Thread.Sleep, so it is in milliseconds.
        /// </summary>
        public void UpdateTimeout(int intNewTimeout)
        {
            try
            {
                CommonStaticData.intTimeOut = intNewTimeout;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);

            }
        }

        private void ProcessQueueInLock()
        {
            try
            {
                // The gate is checked first without the monitor, so an idle or busy queue returns
                // at once. It is checked again inside the monitor because another thread may have
                // taken the item between the two checks.
                if (getIntInternet() != 0 && !isSignout && !blQRunning && arrHeaderQueue.Count > 0)
                {
                    Monitor.Enter(objLockProcessQueue);
                    try
                    {
                        if (getIntInternet() != 0 && !isSignout && !blQRunning && arrHeaderQueue.Count > 0)
                        {                            
                            ProcessQueue();  
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                    // Released only after ProcessQueue has returned, which includes the whole
                    // network call and any retry sleep on this thread.
                    Monitor.Exit(objLockProcessQueue);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
           
        }


       

        /// <summary>
        /// Same double-checked entry as ProcessQueueInLock, but with the file queue's own monitor
        /// and flag, so file uploads and plain calls run in parallel.
        /// </summary>
        private void ProcessFileQueueInLock()
        {
            try
            {
                if (getIntInternet() != 0 && !isSignout && !blFileQRunning && arrFileHeaderQueue.Count > 0)
                {
                    Monitor.Enter(objLockProcessFileQueue);
                    try
                    {
                        if (getIntInternet() != 0 && !isSignout && !blFileQRunning && arrFileHeaderQueue.Count > 0)
                        {
                            ProcessFileQueue();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                    Monitor.Exit(objLockProcessFileQueue);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }

        }

        private void ProcessQueue()
        {
            try
            {
                if (getIntInternet() != 0 && !isSignout && !blQRunning && arrHeaderQueue.Count > 0)
                {
                    // Set before any network work, so the other entry points skip this queue until
                    // the item ends.
                    blQRunning = true;
                    ClsHeaderQueue objHeaderQueue = arrHeaderQueue[0];
                    if (objHeaderQueue.strVerifyId != null && objHeaderQueue.strVerifyId.Length > 0)
                    {
                        // intAttempt above zero means the item was sent at least once, possibly
                        // before a restart. In that case the server is first asked whether the
                        // item went through; a fresh item is sent directly.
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
                        // An item without a verify id cannot be verified. It is finished at once
                        // with a built-in status 0 response and removed, and the event still
                        // fires.
                        string strRes = "{\"status\":0,\"messages\":\"none\"}";
                        onOperationResult(objHeaderQueue, strRes, false);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        public void ProcessFileQueue()
        {
            try
            {
                // Mirror of ProcessQueue for the file queue. It repeats the full gate, so calling
                // it while blFileQRunning is set does nothing.
                if (getIntInternet() != 0 && !isSignout && !blFileQRunning && arrFileHeaderQueue.Count > 0 )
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
                        string strRes = "{\"status\":0,\"messages\":\"none\"}";
                        onOperationResult(objHeaderQueue, strRes, false);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Asks the verify endpoint whether the item's action already took effect, sending its
        /// type, action, object id (none for add) and verify id. Status 1 finishes the item with
        /// IsVerify true. A nosession reply only clears the running flag. Any other reply resends
        /// the item through doOperation.
        /// </summary>
        public void verifyOperation(ClsHeaderQueue objHeaderQueue)
        {
            try
            {
                string strOperation = objHeaderQueue.strOperation;
                string strRes = objWebServiceAPI.GetPost(strBaseUrl, "verify", strSessionId,
                    new string[] { "type", objHeaderQueue.strObjType, "action", objHeaderQueue.strOperation, "ref", (strOperation == "add") ? "none" : objHeaderQueue.strObjectId, "verify", objHeaderQueue.strVerifyId });
                if (strRes != null && strRes.Length > 0)
                {
                    Dictionary<string, object> objDres = objWebServiceAPI.GetServiceResponse(strRes);
                     int status = int.Parse(objDres["status"].ToString());
                    if (status == 1)
                    {
                        onOperationResult(objHeaderQueue, strRes, true);
                    }
                    else
                    {
                        // On nosession the item stays at the head with intAttempt unchanged, and
                        // no thread is started. The queue stays idle until StartQueue runs again,
                        // and the item is then verified again.
                        if (objDres.ContainsKey("messages") && !string.IsNullOrEmpty(objDres["messages"].ToString()) && objDres["messages"].ToString() == "nosession")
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
                    // No answer: wait intTimeOut, then hand off to a new thread. That thread
                    // verifies again because intAttempt is untouched here.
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
            catch (Exception e)
            {     
                Console.WriteLine(e.StackTrace + "  verifyOperation ");
                // On any exception only the running flag is cleared. The item stays at the head
                // and no retry thread is started.
                if (!objHeaderQueue.isFileUploading) blQRunning = false; else blFileQRunning = false;
            }
        }

        /// <summary>
        /// File items go to the multi-file uploader when LstUploadFile has entries, and to the
        /// single-file uploader otherwise. Plain items are posted to strApiName with the flattened,
        /// escaped parameters.
        /// </summary>
        public void doOperation(ClsHeaderQueue objHeaderQueue)
        {
            try
            {
                if (objHeaderQueue.isFileUploading)
                {
                    // intAttempt is raised and the file saved before the request. If the process
                    // stops mid-send, the reloaded item goes to verifyOperation rather than being
                    // sent again at once.
                    objHeaderQueue.intAttempt += 1;
                    objHeaderQueue.strStatus = "process";
                    writeQueueDataToFile(arrFileHeaderQueue, strQFileDataFilePath);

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
                    string[] strParamArr = GetArrFromDictionary(objHeaderQueue.objHashMapData);

                    objHeaderQueue.intAttempt += 1;
                    objHeaderQueue.strStatus = "process";
                    writeQueueDataToFile(arrHeaderQueue, strQDataFilePath);

                    string strRes = objWebServiceAPI.GetPost(strBaseUrl, objHeaderQueue.strApiName, strSessionId, strParamArr);
                    if (strRes != null && strRes.Length > 0)
                    {
                        Dictionary<string, object> objDres = objWebServiceAPI.GetServiceResponse(strRes);
                        int status = int.Parse(objDres["status"].ToString());
                        if (status == 1)
                        {
                            onOperationResult(objHeaderQueue, strRes, false);
                        }
                        else if (objDres.ContainsKey("messages") && objDres["messages"] != null && objDres["messages"].ToString().Length > 0 && objDres["messages"].ToString() == "nosession")
                        {
                            // On nosession the item stays at the head, and intAttempt is reset in
                            // memory, so the next run sends it again instead of verifying it. The
                            // file keeps the raised count until the next save. No thread is
                            // started, so the queue waits for StartQueue.
                            blQRunning = false;
                            objHeaderQueue.intAttempt = 0;
                        }
                        else
                        {
                            // Any other status is final: the item is reported and removed, so a
                            // call the server rejected is not retried.
                            onOperationResult(objHeaderQueue, strRes, false);
                        }
                    }
                    else
                    {
                        // An empty or null response counts as no answer. The thread waits
                        // intTimeOut, then hands off to a new thread, which verifies the item next
                        // because intAttempt is now above zero.
                        Thread.Sleep(CommonStaticData.intTimeOut);
                        blQRunning = false;
                        new Thread(ProcessQueueInLock) { IsBackground = true }.Start();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                // Exceptions only clear the running flag and leave the item at the head; a
                // response without a status key is one case.
                if (!objHeaderQueue.isFileUploading) blQRunning = false; else blFileQRunning = false;
            }
        }

        /// <summary>
        /// Flattens the dictionary into alternating key and escaped value, in the dictionary's
        /// enumeration order, with null values sent as empty strings. For example, {a: x&amp;y, b:
        /// null} gives [a, x%26y, b, ""]. A null dictionary makes it return null.
        /// </summary>
        private string[] GetArrFromDictionary(Dictionary<string, string> objDicParam)
        {
            try
            {
                List<string> lstKeys = new List<string>(objDicParam.Keys);
                string[] strArrParam = new string[lstKeys.Count * 2];
                // index steps by two over the output, and index / 2 maps back to the key. So key k
                // lands at position 2k and its value at 2k + 1.
                for (int index = 0; index < lstKeys.Count * 2; index += 2)
                {
                    strArrParam[index] = lstKeys[index / 2];
                    strArrParam[index + 1] = (objDicParam[strArrParam[index]] != null) ? (ReplaceSpecialCharToAscii(objDicParam[strArrParam[index]])) : "";
                }
                return strArrParam;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                return null;
            }
           
        }

        /// <summary>
        /// Percent-escapes nine characters by replacing each with % and its two-digit hex code. %
        /// is handled first, so the % signs inserted later are not escaped again: 50%&amp;x becomes
        /// 50%25%26x. Other characters pass through unchanged, and a null input throws from
        /// Replace.
        /// </summary>
        public static String ReplaceSpecialCharToAscii(String strOrgnalString)
        {
            try
            {
                String[] specialChars = { "%", "'", "\"", "&", "!", "+", "?", "#", "|" };
                String[] charASCII = { "25", "27", "22", "26", "21", "2B", "3F", "23", "7C" };
                // The two tables must stay the same length and in matching order. If their lengths
                // differ, the string is returned unchanged.
                if (specialChars.Length == charASCII.Length)
                {
                    for (int i = 0; i < specialChars.Length; i++)
                    {
                        strOrgnalString = strOrgnalString.Replace(specialChars[i], "%" + charASCII[i]);
                    }
                }
                return strOrgnalString;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Finishes an item: finds its index by strVerifyId, raises evtOperationResult, then
        /// removes that index and saves the file. Whatever happened above, it then clears the
        /// running flag and starts a new thread for the next item.
        /// </summary>
        public void onOperationResult(ClsHeaderQueue objHeaderQueue, String strResponse, Boolean blIsVerify)
        {
            try
            {
                List<ClsHeaderQueue> q = objHeaderQueue.isFileUploading ? arrFileHeaderQueue : arrHeaderQueue;
                int intPos = -1;
                lock (q)
                {
                    // If no item has the id, the loop ends with intPos equal to Count and nothing
                    // is removed below. The list lock is not held while the event handlers run.
                    for (intPos = 0; intPos < q.Count; intPos++)
                    {
                        if (q[intPos].strVerifyId == objHeaderQueue.strVerifyId)
                        {
                            break;
                        }
                    }
                }
                if (evtOperationResult != null)
                {
                    ClsQResultArgs objResult = new ClsQResultArgs();
                    objResult.strResult = strResponse;
                    objResult.objClsHeaderQueue = objHeaderQueue;
                    objResult.IsVerify = blIsVerify;
                    evtOperationResult(null, objResult);
                }
                lock (q)
                {
                    // For example, with three items and a match at 0, RemoveAt(0) leaves two, and
                    // the file is rewritten with those two.
                    if (intPos < q.Count)
                    {
                        q.RemoveAt(intPos);
                    }

                    writeQueueDataToFile(q, objHeaderQueue.isFileUploading ? strQFileDataFilePath : strQDataFilePath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            finally
            {
                // Runs even when an event handler or the file write throws, so one failing item
                // does not stop the chain of threads.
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
                
        /// <summary>
        /// Uploads a copy of the file placed in strFileTempDir, not the file itself, to a URL
        /// carrying the escaped parameters. Status 1 removes the copy and, with blDeleteAfterSent,
        /// the source. nosession leaves the item waiting with intAttempt reset, and any other
        /// status is final. An empty reply waits and retries through verify.
        /// </summary>
        private void startFileUpload(string strLocFilePath, string strApiName, Dictionary<string, string> objHashmapData, ClsHeaderQueue objHeaderQueue)
        {
            string strFileUploadApiResponse = null;
            try
            {
                if (File.Exists(strLocFilePath))
                {
                    string[] strArr = GetArrFromDictionary(objHashmapData);
                    String serviceUrl = objWebServiceAPI.GetURL(strBaseUrl, strApiName, strSessionId, strArr);

                    // An old copy with the same name is removed first, because File.Copy without
                    // overwrite throws when the target exists. If that delete fails, the copy
                    // throws and the catch below only clears the running flag.
                    string strNewFilePath = strFileTempDir + objHeaderQueue.strFileName;
                    if (File.Exists(strNewFilePath))
                    {
                        try
                        {
                            File.Delete(strNewFilePath);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.StackTrace);
                        }
                    }
                    File.Copy(strLocFilePath, strNewFilePath);
                    strFileUploadApiResponse = objWebServiceAPI.uploadFile(serviceUrl, strNewFilePath, getIntInternet(), objHeaderQueue);
                    if (strFileUploadApiResponse != null && strFileUploadApiResponse.Length > 0)
                    {
                        Dictionary<string, object> objDres = objWebServiceAPI.GetServiceResponse(strFileUploadApiResponse);
                        int status = int.Parse(objDres["status"].ToString());
                        if (status == 1)
                        {
                            if (File.Exists(strNewFilePath))
                            {
                                try
                                {
                                    File.Delete(strNewFilePath);
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.StackTrace);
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
                                    catch (Exception e)
                                    {
                                        Console.WriteLine(e.StackTrace);
                                    }                                    
                                }
                            }                        
                            onOperationResult(objHeaderQueue, strFileUploadApiResponse, false);
                        }
                        else if (objDres.ContainsKey("messages") && !string.IsNullOrEmpty(objDres["messages"].ToString()) && objDres["messages"].ToString() == "nosession")                                               
                        {

                            blFileQRunning = false;
                            objHeaderQueue.intAttempt = 0;
                        }
                        else
                        {
                            onOperationResult(objHeaderQueue, strFileUploadApiResponse, false);
                        }
                    }
                    else
                    {
                        Thread.Sleep(CommonStaticData.intTimeOut);
                        blFileQRunning = false;
                        new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                    }
                }
                else
                {
                    // The source file is gone, so the item cannot be sent. It is reported with a
                    // null response and removed.
                    onOperationResult(objHeaderQueue, strFileUploadApiResponse, false);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                // The item stays at the head and no retry thread starts. The next StartQueue
                // retries it through verify, since intAttempt was already raised.
                blFileQRunning = false;
            }
        }

        /// <summary>
        /// Copies every listed file into strFileTempDir, recording each copy in NewFilePath, and
        /// posts them all in one request together with objHashMapData. If any source is missing,
        /// nothing is sent and the item is finished with a null response. Results are handled as in
        /// startFileUpload, and a null byte result counts as an empty reply.
        /// </summary>
        private void startFilesUpload(ClsHeaderQueue objHeaderQueue)
        {
            string strResponse = null;
            try
            {
                Boolean blIsFileMissing = false;
                foreach (UploadFile uploadFile in objHeaderQueue.LstUploadFile)
                {
                    if (File.Exists(uploadFile.FilePath))
                    {
                        String strNewFilePath = strFileTempDir + uploadFile.Filename;
                        if (File.Exists(strNewFilePath))
                        {
                            // Unlike the single-file path, a failed delete or copy here sends the
                            // whole item to the catch below.
                            File.Delete(strNewFilePath);
                        }
                        File.Copy(uploadFile.FilePath, strNewFilePath);

                        uploadFile.NewFilePath = strNewFilePath;
                        uploadFile.isFileAvailable = true;
                    }
                    else
                    {
                        uploadFile.isFileAvailable = false;
                        blIsFileMissing = true;
                    }
                }

                if (blIsFileMissing == false)
                {
                    // For base B, api A and session S, the URL is B/A/S/.
                    byte[] bytResult = objWebServiceAPI.UploadFiles(strBaseUrl + "/" + objHeaderQueue.strApiName + "/" + strSessionId + "/",
                                                            objHeaderQueue.LstUploadFile, objHeaderQueue.objHashMapData);
                    if (bytResult != null)
                    {
                        strResponse = Encoding.UTF8.GetString(bytResult);
                        if (strResponse != null && strResponse.Length > 0)
                        {
                            Dictionary<string, object> objDres = objWebServiceAPI.GetServiceResponse(strResponse);
                            int status = int.Parse(objDres["status"].ToString());
                            if (status == 1)
                            {
                                // On success, each source is deleted if blDeleteAfterSent is set,
                                // and each temporary copy that exists is deleted.
                                foreach (UploadFile uploadFile in objHeaderQueue.LstUploadFile)
                                {
                                    if (blDeleteAfterSent && uploadFile.FilePath != null && File.Exists(uploadFile.FilePath))
                                    {
                                        File.Delete(uploadFile.FilePath);
                                    }

                                    if (uploadFile.NewFilePath != null && File.Exists(uploadFile.NewFilePath))
                                    {
                                        File.Delete(uploadFile.NewFilePath);
                                    }
                                }

                                onOperationResult(objHeaderQueue, strResponse, false);
                            }
                            else if (objDres.ContainsKey("messages") && !string.IsNullOrEmpty(objDres["messages"].ToString()) && objDres["messages"].ToString() == "nosession")
                            {
                                blFileQRunning = false;
                                objHeaderQueue.intAttempt = 0;
                            }
                            else
                            {
                                onOperationResult(objHeaderQueue, strResponse, false);
                            }
                        }
                        else
                        {
                            Thread.Sleep(CommonStaticData.intTimeOut);
                            blFileQRunning = false;
                            new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                        }
                    }
                    else
                    {
                        Thread.Sleep(CommonStaticData.intTimeOut);
                        blFileQRunning = false;
                        new Thread(ProcessFileQueueInLock) { IsBackground = true }.Start();
                    }

                }
                else
                {
                    onOperationResult(objHeaderQueue, strResponse, false);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                blFileQRunning = false;
            }
        }


        /// <summary>
        /// Deserializes one object from the file through QueueDataBinder. An IOException while the
        /// file exists, such as another open handle, is retried after 200 ms up to intTries more
        /// times, so six opens in all by default. A missing file, a rejected type or any other
        /// error returns null.
        /// </summary>
        private object readQueueDataFromFile(String strFilePath, int intTries = 5)
        {
            try
            {
                using (Stream stream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new QueueDataBinder();
                    object objBfr = formatter.Deserialize(stream);
                    return objBfr;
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

        /// <summary>
        /// Replaces the file with a serialization of the whole list, under the list's own lock;
        /// callers already holding that lock re-enter it. FileMode.Create truncates the file first.
        /// Errors are only logged, so the file can lag behind the in-memory list until the next
        /// successful save.
        /// </summary>
        public void writeQueueDataToFile(Object objQueueData, String strFilePath)
        {     
            try
            {
                lock (objQueueData)
                {
                    using (Stream stream = new FileStream(strFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(stream, objQueueData);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }
        
        /// <summary>
        /// Returns the queue's own list, not a copy. The same object is the lock used around its
        /// changes in this class.
        /// </summary>
        public List<ClsHeaderQueue> getArrHeaderQueueData(Boolean IsFileUpload)
        {
            if (!IsFileUpload)
                return arrHeaderQueue;
            else
            {
                return arrFileHeaderQueue;
            }
        }

        public void printLog(string tag, string message)
        {
            try
            {
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            
        }

        /// <summary>
        /// Removes the first item whose strVerifyId matches, whatever its status, even the head
        /// item being sent. A later result for that item finds no match in onOperationResult and
        /// removes nothing. The file is rewritten only when UpdateQueueFile is true, and exceptions
        /// are ignored.
        /// </summary>
        public void removeFromNonFileQueue(string strVerifyId, Boolean UpdateQueueFile = false)
        {            
            try
            {
                lock (arrHeaderQueue)
                {
                    ClsHeaderQueue objHead = null;
                    foreach (var objclsheader in arrHeaderQueue  )
                    {
                        if (objclsheader.strVerifyId == strVerifyId)
                        {
                            objHead = objclsheader;
                            break;
                        }
                  
                    }
                    if (objHead != null)
                    {
                        if (objHead.strStatus == "process")
                        {                        
                            arrHeaderQueue.Remove(objHead);
                        }
                        else
                        {
                            arrHeaderQueue.Remove(objHead);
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

        /// <summary>
        /// Any other matching item is removed, and the file at its strFilePath is deleted
        /// regardless of blDeleteAfterSent. Files in LstUploadFile are not touched. The file is
        /// saved only when UpdateQueueFile is true, and exceptions are ignored.
        /// </summary>
        public void removeFromFileQueue(string strVerifyId, Boolean UpdateQueueFile = false)
        {
            
            try
            {
                lock (arrFileHeaderQueue)
                {
                    ClsHeaderQueue objHead = null;
                    foreach (var objclsheader in arrFileHeaderQueue)
                    {
                        if (objclsheader.strVerifyId == strVerifyId)
                        {
                            objHead = objclsheader;
                            break;
                        }

                    }
                    if (objHead != null)
                    {
                        // An item in process status is not removed here. Only the running upload
                        // is cancelled through WebServiceAPI, and the item stays in the list.
                        if (objHead.strStatus == "process")
                        {                        
                            objWebServiceAPI.CancelUploading();
                        }
                        else
                        {
                            arrFileHeaderQueue.Remove(objHead);
                            try
                            {
                                if (File.Exists(objHead.strFilePath))
                                {
                                    File.Delete(objHead.strFilePath);
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.StackTrace);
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

            }
        }

        /// <summary>
        /// Used only when loading queue files. It resolves each type named in the stream and throws
        /// SerializationException for anything IsAllowed rejects, which makes readQueueDataFromFile
        /// return null.
        /// </summary>
        private sealed class QueueDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes an unresolvable name return null, and that null is rejected
                // the same way as a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Accepts an array by its element type. A generic type passes only when every type
            /// argument passes, and then its generic definition is judged too. For example,
            /// List&lt;ClsHeaderQueue&gt; passes: ClsHeaderQueue is in the data assembly, and
            /// List&lt;&gt; is a core-library type in System.Collections.Generic.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                    type = type.GetGenericTypeDefinition();
                }
                // Every type from the assembly that defines ClsHeaderQueue is accepted.
                if (type.Assembly == typeof(ClsHeaderQueue).Assembly)
                {
                    return true;
                }
                // Nullable<> can match only after the definition step above. So Nullable<int>
                // passes through its int argument and this check.
                if (type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Nullable<>))
                {
                    return true;
                }
                // Other core-library types are accepted only from the two collection namespaces.
                // Types from any other assembly or namespace are rejected.
                return type.Assembly == typeof(object).Assembly
                    && (type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections");
            }
        }
    }
}
