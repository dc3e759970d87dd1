using UnityEngine;

namespace Call911.Report
{
    /// <summary>
    /// A report's window: the call's dialogue, then what happens on site.
    /// </summary>
    public class ReportWindow : MonoBehaviour
    {
        public ReportInstance report;
        public TalkDetailsPanel talkDetailsPanel;
        public OnSiteDetailsPanel onSiteDetailsPanel;

        public void showReportDetailsPanel()
        {
            // pending #10
        }
    }

    /// <summary>
    /// The dialogue of a call and the answers the operator can give.
    /// </summary>
    public class TalkDetailsPanel : MonoBehaviour
    {
        /// <summary>
        /// Draws the operator back to the call that is still going on.
        /// </summary>
        public void remind()
        {
            // pending #9
        }

        /// <summary>
        /// Shows only the answers and close buttons the call's state allows.
        /// </summary>
        public void checkCloseButtons()
        {
            // pending #9
        }
    }

    /// <summary>
    /// The report's elements on site and the team members working on them.
    /// </summary>
    public class OnSiteDetailsPanel : MonoBehaviour
    {
    }
}
