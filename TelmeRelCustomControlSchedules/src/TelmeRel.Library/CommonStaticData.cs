using System.Collections.Generic;

namespace TelmeRel.Library
{
    public static class CommonStaticData
    {
        public static bool blDisplayException = false;

        public static string strImagePath = "pack://application:,,,/TelmeRelCustomControlSchedules;component/Images/";

        public static Dictionary<string, string> dicAllTexts = new Dictionary<string, string>()
        {
            { "confirmdeletealert", "Do you want to delete the selected schedules?" }
        };

        public static bool blUpdatePin = false;
    }
}
