using UnityEngine;
using Call911.General;
using Call911.GUI;
using Call911.Police;
using Call911.Behaviour;

namespace Call911.Report
{
    /// <summary>
    /// A report on the map. Search reports also hold their search area's sectors.
    /// </summary>
    public class ReportBase : BaseLivingThing
    {
        public ReportInstance reportInstance;
        public ReportBehaviourComponent behaviour;
        public RectTransform searchAreaPanel;

        public void startBehaviour()
        {
            // pending #7
        }

        /// <summary>
        /// Nobody saved it: the report fails.
        /// </summary>
        public void failReport()
        {
            // pending #7
        }

        public void resolvedBy(PoliceBase police)
        {
            // pending #10
        }

        /// <summary>
        /// Selects the report and moves the camera to it.
        /// </summary>
        public void showAndFollow()
        {
            // pending #7
        }

        public void setVisual(VisualUtils.VISUAL_TYPES visualType)
        {
            // pending #7
        }

        /// <summary>
        /// The point of the road network nearest to a place on the map.
        /// </summary>
        public static Vector3 getNearestPath(Vector2 position)
        {
            // pending #8
            return position;
        }
    }

    /// <summary>
    /// How a report looks on the map.
    /// </summary>
    public class ReportVisual : MonoBehaviour
    {
        public UnityEngine.UI.Image icon;

        /// <summary>
        /// Draws the eye to the report.
        /// </summary>
        public void blink()
        {
            // pending #7
        }
    }
}
