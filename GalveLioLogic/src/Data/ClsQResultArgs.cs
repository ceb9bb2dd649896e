using System;

namespace GalveLio.Data
{
    /// <summary>
    /// The result of a queued operation
    /// </summary>
    public class ClsQResultArgs : EventArgs
    {
        public string strResult;
        public ClsHeaderQueue objClsHeaderQueue;
        public bool IsVerify;
    }
}
