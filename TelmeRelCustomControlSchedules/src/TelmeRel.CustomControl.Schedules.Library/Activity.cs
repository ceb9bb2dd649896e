namespace TelmeRel.CustomControl.Schedules.Library
{
    /// <summary>
    /// One schedule of a day
    /// </summary>
    public class Activity
    {
        public string strId = "";
        public string strTitle = "";

        /// <summary>
        /// yyyy-MM-dd
        /// </summary>
        public string date = "";
        public string strTime = "";
        public string strStatus = "scheduled";

        /// <summary>
        /// "live" = on the server, "queue" = waiting in the queue
        /// </summary>
        public string strQueueStatus = "live";
        public string strQueueOperation = "";
    }
}
