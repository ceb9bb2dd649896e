namespace VisualPanel
{
    public class VisualPanelData
    {
        public string strId = "";
        public string strName = "";
        public string strImagePath = "";
        public string strMessageCounter = "";
    }
}
