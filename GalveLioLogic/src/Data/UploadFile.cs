using System;

namespace GalveLio.Data
{
    /// <summary>
    /// One file of an operation that uploads several files
    /// </summary>
    [Serializable]
    public class UploadFile
    {
        public string FilePath = "";
        public string Filename = "";
        public string NewFilePath = null;
        public bool isFileAvailable = false;
    }
}
