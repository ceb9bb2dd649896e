namespace GalveLio.Data
{
    public static class CommonStaticData
    {
        public static object objLockUpdateInternet = new object();

        /// <summary>
        /// 1 = online, 0 = offline
        /// </summary>
        public static int internet = 1;

        /// <summary>
        /// The wait in ms before a failed operation is tried again
        /// </summary>
        public static int intTimeOut = 5000;
    }
}
