using System.Windows;
using System.Windows.Media;

namespace TelmeRel.Library
{
    /// <summary>
    /// The colours, thicknesses and fonts of the schedule controls
    /// </summary>
    public class StyleLibrary
    {
        private static StyleLibrary obStyleLibrary;

        public SolidColorBrush scbAppColor = new SolidColorBrush(Color.FromRgb(0x1E, 0x6F, 0xB8));
        public SolidColorBrush scbAppBGColor = new SolidColorBrush(Color.FromRgb(0xF3, 0xF5, 0xF8));
        public SolidColorBrush scbWhiteColor = Brushes.White;
        public SolidColorBrush scbTransprent = Brushes.Transparent;
        public SolidColorBrush scbGray = Brushes.Gray;
        public SolidColorBrush scbTextColor = new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33));
        public SolidColorBrush scbTitleTextColor = new SolidColorBrush(Color.FromRgb(0x1E, 0x6F, 0xB8));
        public SolidColorBrush scbColorSchedule1 = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));
        public SolidColorBrush scbColorSchedule2 = new SolidColorBrush(Color.FromRgb(0xF7, 0xF9, 0xFC));
        public SolidColorBrush scbColorSchedule3 = new SolidColorBrush(Color.FromRgb(0xE3, 0xEC, 0xF6));

        public Thickness DiaBdThickness = new Thickness(1);

        public FontFamily ffApp = new FontFamily("Segoe UI");
        public FontWeight fwBold = FontWeights.Bold;
        public FontWeight fwNormal = FontWeights.Normal;

        public double dbTitleFontSize = 20;
        public double dbContentFontSize = 14;
        public double dbMetaFontSize = 12;
        public double dbCounterFontSize = 10;

        public static StyleLibrary Instance()
        {
            if (obStyleLibrary == null)
            {
                obStyleLibrary = new StyleLibrary();
            }
            return obStyleLibrary;
        }
    }
}
