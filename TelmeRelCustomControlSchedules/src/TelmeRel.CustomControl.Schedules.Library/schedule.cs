using System.Collections.Generic;

namespace TelmeRel.CustomControl.Schedules.Library
{
    /// <summary>
    /// The schedules of one day
    /// </summary>
    public class schedule
    {
        public string strDate = "";
        public List<Activity> lstDateActivity = new List<Activity>();
    }
}
