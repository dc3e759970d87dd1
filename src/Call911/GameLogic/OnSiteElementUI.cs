using UnityEngine;
using UnityEngine.UI;

namespace Call911.GameLogic
{
    /// <summary>
    /// An element's icon in the report's on-site panel.
    /// </summary>
    public class OnSiteElementUI : MonoBehaviour
    {
        public Text text;
        /// <summary>
        /// A member's icon: the icon of what the member fights or works on, if anything.
        /// </summary>
        public OnSiteElementUI target;
    }
}
