using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Call911.Assets;
using Call911.General;
using Call911.Managers;
using Call911.Police;
using LocalizationEditor;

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

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(pressed);
        }

        /// <summary>
        /// A unit's panel selects its unit; a reinforcement's also offers to send it back.
        /// </summary>
        protected virtual void pressed()
        {
            PoliceBase unit = (PoliceBase)related;
            GameManager.instance.gameEvents.RaiseOnPoliceSelect(unit);
            if (unit.squad.reinforcements)
            {
                PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.takeBackReinforcement"), () => GameManager.instance.takeBackReinforcement(unit), null);
            }
        }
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

        /// <summary>
        /// Opens the report.
        /// </summary>
        protected override void pressed()
        {
            GameManager.instance.showReportPanel(related.reportInstance);
        }
    }

    public class ReportsTab : Singleton<ReportsTab>
    {
        public TabController tabController;
    }
}
