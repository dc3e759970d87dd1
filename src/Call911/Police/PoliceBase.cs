using UnityEngine;
using Call911.Behaviour;
using Call911.GameLogic;
using Call911.General;
using Call911.GUI;

namespace Call911.Police
{
    /// <summary>
    /// A squad's unit on the map.
    /// </summary>
    public class PoliceBase : BaseLivingThing
    {
        public PoliceSquad squad;
        public PoliceBehaviourComponent behaviour;

        /// <summary>
        /// Marks this unit as the selected one.
        /// </summary>
        public void selectThis()
        {
            // pending #8
        }

        public void GoToReport(Report.ReportBase report)
        {
            behaviour.GoToReport(report);
        }

        /// <summary>
        /// Sends the unit to a point of the map.
        /// </summary>
        public void GoToPoint(Vector3 point)
        {
            // pending #8
        }

        /// <summary>
        /// Places the unit at its squad's place, or at a station of its service.
        /// </summary>
        public void setDefaultLocation()
        {
            if (squad.assignedToPlace != Vector2.zero)
            {
                transform.localPosition = Managers.GameManager.instance.latLonToVect(squad.assignedToPlace.y, squad.assignedToPlace.x);
            }
            else
            {
                Managers.GameManager.instance.assignToRandomStation(this);
            }
        }

        /// <summary>
        /// Says something on the radio in the squad's voice.
        /// </summary>
        public void tellOnRadio(string message, int importance, bool isInEvent = false, string param = "", bool interrupt = false)
        {
            // pending #8
        }

        public void dropCriminals()
        {
            // pending #8
        }

        public void dropInjuried()
        {
            // pending #8
        }

        public void setVisual(VisualUtils.VISUAL_TYPES visualType)
        {
            // pending #8
        }
    }

    /// <summary>
    /// How a unit looks: its icon, the seats it carries people in, its status and sirens.
    /// </summary>
    public class PoliceVisual : MonoBehaviour, IEventSubscriber
    {
        public UnityEngine.UI.Image icon;
        public Transform seatsTransform;

        public void addSeat(Transform seats, Color color)
        {
            // pending #8
        }

        public void showStatus(bool shown)
        {
            // pending #8
        }

        public void setSyreneNone()
        {
            // pending #8
        }

        public void SubscribeToEvents(Managers.GameEvents events)
        {
        }

        public void UnSubscribeFromEvents(Managers.GameEvents events)
        {
        }
    }
}
