using Call911.General;

namespace Call911.GUI
{
    /// <summary>
    /// Counts the alert windows open; downloads that show a message wait until none is.
    /// </summary>
    public class InfoNotice : Singleton<InfoNotice>
    {
        public int alertWindowCount;
    }
}
