using UnityEngine;
using Call911.General;
using Call911.GUI;
using Call911.Police;
using Call911.Behaviour;
using Call911.Managers;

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

        /// <summary>
        /// A report of a type that moves (max speed above 0) starts fleeing.
        /// </summary>
        public void startBehaviour()
        {
            behaviour = GetComponent<ReportBehaviourComponent>();
            if (reportInstance.ofType.maxSpeed > 0f)
            {
                behaviour.run();
            }
        }

        /// <summary>
        /// Shown on the map and not a search area's marker, whose sectors are searched instead: a
        /// report a unit can be sent to.
        /// </summary>
        public bool isUnitTarget()
        {
            return gameObject.activeSelf && reportInstance.ofType.type != "marker";
        }

        /// <summary>
        /// The report fails and leaves the map; for the tutorial it is over, as a resolved one.
        /// </summary>
        public void failReport()
        {
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.REPORTRESOLVED);
            if (reportInstance.conversation != null)
            {
                TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.CONVRESOLVED);
            }
            GameManager.instance.FailReport(reportInstance);
        }

        /// <summary>
        /// The unit resolved the report: its resolved opinion, less one for each death on site.
        /// </summary>
        public void resolvedBy(PoliceBase police)
        {
            reportInstance.finalOpinion = reportInstance.ofType.opinionResolved - reportInstance.eventScene.deaths;
            GameManager.instance.CollectReport(this, police);
        }

        /// <summary>
        /// Moves the camera over the report.
        /// </summary>
        public void showAndFollow()
        {
            Transform camera = CameraWork.instance.transform;
            camera.position = new Vector3(transform.position.x, transform.position.y, camera.position.z);
        }

        /// <summary>
        /// The simple look shows no icon.
        /// </summary>
        public void setVisual(VisualUtils.VISUAL_TYPES visualType)
        {
            GetComponent<ReportVisual>().icon.enabled = visualType == VisualUtils.VISUAL_TYPES.NORMAL;
        }

        /// <summary>
        /// The point of the road network nearest to a place on the map.
        /// </summary>
        public static Vector3 getNearestPath(Vector2 position)
        {
            Pathfinding.GraphNode nearest = null;
            foreach (Pathfinding.GraphNode node in Pathfinding.AstarPath.graph)
            {
                if (nearest == null || Vector2.SqrMagnitude((Vector3)node.position - (Vector3)position) < Vector2.SqrMagnitude((Vector3)nearest.position - (Vector3)position))
                {
                    nearest = node;
                }
            }
            return nearest == null ? (Vector3)position : (Vector3)nearest.position;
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
            GetComponent<Animator>().Play("Blink");
        }
    }
}
