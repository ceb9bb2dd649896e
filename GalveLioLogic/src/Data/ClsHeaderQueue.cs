using System;
using System.Collections.Generic;

namespace GalveLio.Data
{
    /// <summary>
    /// One operation waiting in the request queue
    /// </summary>
    [Serializable]
    public class ClsHeaderQueue
    {
        public bool isFileUploading = false;
        public string strVerifyId = "";
        public int intAttempt = 0;
        public string strOperation = "";
        public string strObjType = "";
        public string strObjectId = "";
        public string strStatus = "";
        public string strApiName = "";
        public Dictionary<string, string> objHashMapData = new Dictionary<string, string>();
        public string strFilePath = "";
        public string strFileName = "";
        public bool isEncrypt = false;
        public string strPassword = "";
        public List<UploadFile> LstUploadFile = null;
    }
}
