using UnityEngine;

namespace Call911.Report
{
    /// <summary>
    /// The ringing phone: shows a new call until it is answered or missed.
    /// </summary>
    public class NewCallInd : MonoBehaviour
    {
        public Conversation ringing;

        public void newCall(Conversation conversation)
        {
            // pending #9
        }

        public void hideIndicator()
        {
            ringing = null;
            gameObject.SetActive(false);
        }
    }
}
