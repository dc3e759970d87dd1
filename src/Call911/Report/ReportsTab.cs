using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Call911.Assets;
using Call911.General;

namespace Call911.Report
{
    /// <summary>
    /// A list of panels, one per unit or report, made from a prefab in the container.
    /// </summary>
    public class TabController : MonoBehaviour
    {
        public Transform container;

        public PanelsTreeItemInd addPanels(string prefabName, Component related)
        {
            GameObject panel = PrefabsDatabase.instance.Spawn(prefabName);
            panel.transform.SetParent(container, false);
            PanelsTreeItemInd item = panel.GetComponent<PanelsTreeItemInd>();
            item.related = related;
            return item;
        }

        public void removeReport(ReportBase report)
        {
            foreach (Transform panel in container)
            {
                if (panel.GetComponent<PanelsTreeItemInd>().related == report)
                {
                    Destroy(panel.gameObject);
                }
            }
        }

        public void clearAll()
        {
            foreach (Transform panel in container)
            {
                Destroy(panel.gameObject);
            }
        }
    }

    /// <summary>
    /// A panel of a tab's list, for the unit or report it shows.
    /// </summary>
    public class PanelsTreeItemInd : MonoBehaviour
    {
        public Component related;
    }

    /// <summary>
    /// A report's panel in the reports tab, with the time left to react.
    /// </summary>
    public class ReportPanel : PanelsTreeItemInd
    {
        public Text time;

        public new ReportBase related
        {
            get { return base.related as ReportBase; }
        }

        void Update()
        {
            if (related)
            {
                time.text = ((int)related.reportInstance.timeLeftToReact).ToString();
            }
        }
    }

    public class ReportsTab : Singleton<ReportsTab>
    {
        public TabController tabController;
    }
}
