using UnityEngine;

namespace Call911.GameLogic
{
    /// <summary>
    /// An element's icon in the report's on-site panel.
    /// </summary>
    public class OnSiteElementUI : MonoBehaviour
    {
    }
}
