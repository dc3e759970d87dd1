using Call911.General;

namespace Call911.GUI
{
    /// <summary>
    /// Counts the alert windows open.
    /// </summary>
    public class InfoNotice : Singleton<InfoNotice>
    {
        public int alertWindowCount;
        // pending #4
    }
}
