using GalveLio.Data;
using GalveLio.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Xunit;

namespace GalveLioLogic.Tests
{
    public class QueueTests
    {
        private static readonly string strSingletonDir = Path.Combine(Path.GetTempPath(), "galvelio-singleton-" + Guid.NewGuid().ToString("N"));

        private static ClsQueueLogic Singleton(StubContext obStub)
        {
            Directory.CreateDirectory(strSingletonDir);
            ClsQueueLogic obQueue = ClsQueueLogic.GetInstance(strSingletonDir, obStub.TempDir, obStub.BaseUrl, false);
            obQueue.updateBaseUrl(obStub.BaseUrl);
            obQueue.updateSessionId(StubContext.Session);
            return obQueue;
        }

        /// <summary>
        /// Queues the operation, then 20 more while the queue runs
        /// </summary>
        private static void QueueWhileRunning(Action<ClsHeaderQueue> obHandle, Action obStart, string strTitle)
        {
            obHandle(StubContext.AddSchedule("v-send", strTitle));
            obStart();
            for (int i = 0; i < 20; i++)
            {
                obHandle(StubContext.AddSchedule("v-more" + i, "more"));
                obStart();
            }
        }

        [Fact]
        public void QueuedOperationIsSentAndLeavesTheQueue()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsQueueLogic obQueue = Singleton(obStub);
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                List<int> lstDepths = new List<int>();
                EventHandler<ClsQResultArgs> obDepth = (sender, e) => { lock (lstDepths) lstDepths.Add(new StackTrace().FrameCount); };
                obQueue.evtOperationResult += obDepth;
                try
                {
                    string strTitle = "Tom & Jerry's + #1 | x = 100%41 é";
                    QueueWhileRunning(obQueue.handleObject, obQueue.StartQueue, strTitle);

                    ClsQResultArgs obResult = obResults.Wait();
                    Assert.Equal("v-send", obResult.objClsHeaderQueue.strVerifyId);
                    Assert.False(obResult.IsVerify);
                    Assert.Equal("1", new WebServiceAPI().GetServiceResponse(obResult.strResult)["status"].ToString());
                    Assert.True(StubContext.WaitUntil(() => obQueue.getArrHeaderQueueData(false).Count == 0));
                    Assert.Equal(new[] { strTitle }.Concat(Enumerable.Repeat("more", 20)), obStub.Titles());
                    Assert.Empty(new ClsNonSingltionQueueLogic(strSingletonDir, obStub.TempDir, obStub.BaseUrl, false).getArrHeaderQueueData(false));
                    // each operation is sent from a fresh stack, not one level deeper than the one before
                    lock (lstDepths) Assert.Single(lstDepths.Distinct());
                }
                finally
                {
                    obQueue.evtOperationResult -= obResults.OnResult;
                    obQueue.evtOperationResult -= obDepth;
                }
            }
        }

        [Fact]
        public void RetriedOperationIsVerifiedBeforeItIsSentAgain()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsNonSingltionQueueLogic obFirst = obStub.NewQueue();
                ResultCollector obSent = new ResultCollector();
                obFirst.evtOperationResult += obSent.OnResult;
                obFirst.handleObject(StubContext.AddSchedule("v-retry", "once"));
                obFirst.StartQueue();
                obSent.Wait();

                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                ClsHeaderQueue obRetry = StubContext.AddSchedule("v-retry", "once");
                obRetry.intAttempt = 1;
                obQueue.handleObject(obRetry);
                obQueue.StartQueue();

                Assert.True(obResults.Wait().IsVerify);
                Assert.Equal(new[] { "once" }, obStub.Titles());
            }
        }

        [Fact]
        public void OperationsAddedWhileTheQueueRunsAreAllSentAndSaved()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                List<int> lstDepths = new List<int>();
                obQueue.evtOperationResult += (sender, e) => { lock (lstDepths) lstDepths.Add(new StackTrace().FrameCount); };
                QueueWhileRunning(obQueue.handleObject, obQueue.StartQueue, "first");

                Assert.True(StubContext.WaitUntil(() => obQueue.getArrHeaderQueueData(false).Count == 0));
                Assert.Equal(new[] { "first" }.Concat(Enumerable.Repeat("more", 20)), obStub.Titles());
                Assert.Empty(obStub.NewQueue().getArrHeaderQueueData(false));
                lock (lstDepths) Assert.Single(lstDepths.Distinct());
            }
        }

        [Fact]
        public void UnreadableReplyLeavesOperationForTheNextStart()
        {
            using (StubContext obStub = new StubContext())
            {
                HttpListener obBusy = new HttpListener();
                string strBusyUrl = "http://127.0.0.1:" + StubContext.FreePort();
                obBusy.Prefixes.Add(strBusyUrl + "/");
                obBusy.Start();
                ThreadPool.QueueUserWorkItem(delegate
                {
                    HttpListenerContext obContext = obBusy.GetContext();
                    byte[] bytPage = System.Text.Encoding.UTF8.GetBytes("<html>busy</html>");
                    obContext.Response.OutputStream.Write(bytPage, 0, bytPage.Length);
                    obContext.Response.Close();
                });
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                obQueue.updateBaseUrl(strBusyUrl);
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                obQueue.handleObject(StubContext.AddSchedule("v-busy", "busy"));
                obQueue.StartQueue();
                Thread.Sleep(500);
                obBusy.Close();
                Assert.Empty(obResults.lstResults);

                obQueue.updateBaseUrl(obStub.BaseUrl);
                obQueue.StartQueue();
                Assert.Equal("v-busy", obResults.Wait().objClsHeaderQueue.strVerifyId);
                Assert.Equal(new[] { "busy" }, obStub.Titles());
            }
        }

        /// <summary>
        /// Holds the file open for a moment, as another reader or writer of it would
        /// </summary>
        private static void LockBriefly(string strPath)
        {
            FileStream fsLocked = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.None);
            new Thread(() => { Thread.Sleep(300); fsLocked.Dispose(); }).Start();
        }

        [Fact]
        public void OfflineQueueSurvivesRestartAndIsSentOnline()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsQueueLogic obSingleton = Singleton(obStub);
                ClsQueueLogic.setIntInternet(0);
                ClsNonSingltionQueueLogic obOffline = new ClsNonSingltionQueueLogic(strSingletonDir, obStub.TempDir, obStub.BaseUrl, false);
                obOffline.updateSessionId(StubContext.Session);
                obOffline.handleObject(StubContext.AddSchedule("v-offline", "later"));
                obOffline.StartQueue();
                Thread.Sleep(300);
                Assert.Empty(obStub.Titles());

                LockBriefly(Path.Combine(strSingletonDir, "QData.txt"));
                Assert.Single(new ClsNonSingltionQueueLogic(strSingletonDir, obStub.TempDir, obStub.BaseUrl, false).getArrHeaderQueueData(false));
                LockBriefly(Path.Combine(strSingletonDir, "QData.txt"));
                obSingleton.initialize();
                Assert.Equal("v-offline", obSingleton.getArrHeaderQueueData(false).Single().strVerifyId);

                ResultCollector obResults = new ResultCollector();
                obSingleton.evtOperationResult += obResults.OnResult;
                try
                {
                    ClsQueueLogic.setIntInternet(1);
                    obSingleton.StartQueue();
                    Assert.Equal("v-offline", obResults.Wait().objClsHeaderQueue.strVerifyId);
                    Assert.Equal(new[] { "later" }, obStub.Titles());
                }
                finally
                {
                    obSingleton.evtOperationResult -= obResults.OnResult;
                }
            }
        }

        [Fact]
        public void ServerDownQueueWaitsAndSendsWhenItIsUp()
        {
            using (StubContext obStub = new StubContext(false))
            {
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                obQueue.UpdateTimeout(300);
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                obQueue.handleObject(StubContext.AddSchedule("v-down", "after"));
                obQueue.StartQueue();
                Thread.Sleep(700);
                Assert.Empty(obResults.lstResults);
                Assert.True(obQueue.getArrHeaderQueueData(false).Single().intAttempt > 0);

                obStub.Start();
                Assert.Equal("v-down", obResults.Wait().objClsHeaderQueue.strVerifyId);
                Assert.Equal(new[] { "after" }, obStub.Titles());
            }
        }

        [Fact]
        public void UnknownSessionKeepsOperationUntilSessionIsUpdated()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                obQueue.updateSessionId("expired");
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                ClsHeaderQueue obOperation = StubContext.AddSchedule("v-session", "kept");
                obQueue.handleObject(obOperation);
                obQueue.StartQueue();
                Assert.True(StubContext.WaitUntil(() => obOperation.strStatus == "process" && obOperation.intAttempt == 0));
                Assert.Same(obOperation, obQueue.getArrHeaderQueueData(false).Single());
                Assert.Empty(obResults.lstResults);

                obQueue.updateSessionId(StubContext.Session);
                obQueue.StartQueue();
                Assert.Equal("v-session", obResults.Wait().objClsHeaderQueue.strVerifyId);
                Assert.Equal(new[] { "kept" }, obStub.Titles());
            }
        }

        private static ClsHeaderQueue FileOperation(string strVerifyId, string strPath)
        {
            return new ClsHeaderQueue
            {
                isFileUploading = true, strVerifyId = strVerifyId, strOperation = "add", strObjType = "file", strApiName = "uploadfile",
                strFilePath = strPath, strFileName = Path.GetFileName(strPath),
                objHashMapData = new Dictionary<string, string> { { "verify", strVerifyId } }
            };
        }

        [Fact]
        public void FileIsUploadedWithProgressAndLocalCopiesRemoved()
        {
            using (StubContext obStub = new StubContext())
            {
                byte[] bytContent = Enumerable.Range(0, 200000).Select(i => (byte)(i % 251)).ToArray();
                string strPath = obStub.SourceFile("photo.bin", bytContent);
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue(true);
                List<int> lstProgress = new List<int>();
                obQueue.evtProgress += (sender, e) => lstProgress.Add(((ProgressChangedEventArgs)e).ProgressPercentage);
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                obQueue.handleObject(FileOperation("v-file", strPath));
                obQueue.StartQueue();

                Assert.Equal("1", new WebServiceAPI().GetServiceResponse(obResults.Wait().strResult)["status"].ToString());
                Assert.Equal(bytContent, File.ReadAllBytes(Path.Combine(obStub.UploadDir, "photo.bin")));
                Assert.Equal(100, lstProgress.Last());
                Assert.False(File.Exists(obStub.TempDir + "photo.bin"));
                Assert.False(File.Exists(strPath));
                Assert.True(obStub.Verified("v-file"));
            }
        }

        [Fact]
        public void EncryptedFileReachesServerEncryptedWithThePassword()
        {
            using (StubContext obStub = new StubContext())
            {
                byte[] bytContent = System.Text.Encoding.UTF8.GetBytes("secret notes of the schedule");
                string strPath = obStub.SourceFile("notes.txt", bytContent);
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                ClsHeaderQueue obOperation = FileOperation("v-enc", strPath);
                obOperation.isEncrypt = true;
                obOperation.strPassword = "pa55";
                obQueue.handleObject(obOperation);
                obQueue.StartQueue();
                obResults.Wait();

                byte[] bytServer = File.ReadAllBytes(Path.Combine(obStub.UploadDir, "notes.txt"));
                Assert.NotEqual(bytContent, bytServer);
                Assert.Equal(bytContent, Decrypt(bytServer, "pa55"));
                Assert.True(File.Exists(strPath));
            }
        }

        private static byte[] Decrypt(byte[] bytData, string strPassword)
        {
            using (Rfc2898DeriveBytes obKey = new Rfc2898DeriveBytes(strPassword, bytData.Take(16).ToArray(), 10000))
            using (Aes obAes = Aes.Create())
            {
                obAes.Key = obKey.GetBytes(32);
                obAes.IV = bytData.Skip(16).Take(16).ToArray();
                return obAes.CreateDecryptor().TransformFinalBlock(bytData, 32, bytData.Length - 32);
            }
        }

        [Fact]
        public void SeveralFilesAreUploadedWithTheirFields()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                ClsHeaderQueue obOperation = FileOperation("v-files", "");
                obOperation.LstUploadFile = new List<UploadFile>
                {
                    new UploadFile { FilePath = obStub.SourceFile("a.txt", new byte[] { 1, 2, 3 }), Filename = "a.txt" },
                    new UploadFile { FilePath = obStub.SourceFile("b.txt", new byte[] { 4, 5 }), Filename = "b.txt" }
                };
                obQueue.handleObject(obOperation);
                obQueue.StartQueue();
                obResults.Wait();

                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(obStub.UploadDir, "a.txt")));
                Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(obStub.UploadDir, "b.txt")));
                Assert.True(obStub.Verified("v-files"));
                // the queue was made with blDeleteAfterSent false: the user's files stay
                Assert.True(obOperation.LstUploadFile.All(obFile => File.Exists(obFile.FilePath)));
            }
        }

        [Fact]
        public void FileQueueGoesOnAfterACopyThatFailed()
        {
            using (StubContext obStub = new StubContext())
            {
                Directory.Delete(obStub.TempDir);
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                ClsHeaderQueue obOperation = FileOperation("v-copy", "");
                obOperation.LstUploadFile = new List<UploadFile> { new UploadFile { FilePath = obStub.SourceFile("d.txt", new byte[] { 7 }), Filename = "d.txt" } };
                obQueue.handleObject(obOperation);
                obQueue.StartQueue();
                Thread.Sleep(300);
                Assert.Empty(obResults.lstResults);

                Directory.CreateDirectory(obStub.TempDir);
                obQueue.StartQueue();
                obResults.Wait();
                Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(obStub.UploadDir, "d.txt")));
            }
        }

        [Fact]
        public void UploadOfMissingFileEndsWithResult()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                obQueue.handleObject(FileOperation("v-missing", Path.Combine(obStub.Root, "gone.bin")));
                obQueue.StartQueue();

                Assert.Equal("v-missing", obResults.Wait().objClsHeaderQueue.strVerifyId);
                Assert.True(StubContext.WaitUntil(() => obQueue.getArrHeaderQueueData(true).Count == 0));
                Assert.False(obStub.Verified("v-missing"));
            }
        }

        [Fact]
        public void RemoveTakesItemsOutOfBothQueuesAndTheirFiles()
        {
            using (StubContext obStub = new StubContext())
            {
                ClsQueueLogic.setIntInternet(0);
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue();
                string strPath = obStub.SourceFile("c.bin", new byte[] { 9 });
                obQueue.handleObject(StubContext.AddSchedule("v-keep", "keep"));
                obQueue.handleObject(StubContext.AddSchedule("v-drop", "drop"));
                obQueue.handleObject(FileOperation("v-file-drop", strPath));

                obQueue.removeFromNonFileQueue("v-drop", true);
                obQueue.removeFromFileQueue("v-file-drop", true);

                Assert.False(File.Exists(strPath));
                ClsNonSingltionQueueLogic obReloaded = obStub.NewQueue();
                Assert.Equal("v-keep", obReloaded.getArrHeaderQueueData(false).Single().strVerifyId);
                Assert.Empty(obReloaded.getArrHeaderQueueData(true));
            }
        }

        [Fact]
        public void DirectQueueWritesNoFileAndAnswersAtOnceWithoutServer()
        {
            using (StubContext obStub = new StubContext(false))
            {
                ClsNonSingltionQueueLogic obQueue = obStub.NewQueue(false, true);
                ResultCollector obResults = new ResultCollector();
                obQueue.evtOperationResult += obResults.OnResult;
                obQueue.handleObject(StubContext.AddSchedule("v-direct", "direct"));
                obQueue.StartQueue();

                Assert.Equal("", obResults.Wait(3000).strResult);
                Assert.Empty(Directory.GetFiles(obStub.QueueDir));
            }
        }
    }
}
