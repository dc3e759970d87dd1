using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using Call911.Behaviour;
using Call911.Follower;
using Call911.GameLogic;
using Call911.General;
using Call911.GUI;
using Call911.Managers;

namespace Call911.Police
{
    /// <summary>
    /// A squad's unit on the map; a tap on it selects it. It carries the criminals and injured it
    /// picked up until it drops them at a building.
    /// </summary>
    public class PoliceBase : BaseLivingThing
    {
        public PoliceSquad squad;
        public PoliceBehaviourComponent behaviour;
        public List<IOnSiteElement> criminals = new List<IOnSiteElement>();
        public List<IOnSiteElement> injuried = new List<IOnSiteElement>();

        void Start()
        {
            GetComponentInChildren<PressGesture>(true).Pressed += (sender, args) => GameManager.instance.gameEvents.RaiseOnPoliceSelect(this);
        }

        public void selectThis()
        {
            foreach (PoliceBase unit in GameManager.instance.policeList)
            {
                unit.GetComponent<PoliceVisual>().icon.color = unit == this ? Color.white : new Color(0.6f, 0.6f, 0.6f);
            }
        }

        public void GoToReport(Report.ReportBase report)
        {
            behaviour.GoToReport(report);
        }

        /// <summary>
        /// Sends the unit to a point of the map; sent to a report's place, it takes the nearest report
        /// on. A search area's centre is a place to search, as its sectors are.
        /// </summary>
        public void GoToPoint(Vector3 point)
        {
            Report.ReportBase report = GameManager.instance.reportList.Where(each => each.isUnitTarget() && Vector3.Distance(each.transform.position, point) < 1f).OrderBy(each => Vector3.Distance(each.transform.position, point)).FirstOrDefault();
            if (report != null)
            {
                behaviour.GoToReport(report);
            }
            else
            {
                behaviour.GoToPlace(point, true, null);
            }
        }

        /// <summary>
        /// Places the unit at its squad's place, or at a station of its service.
        /// </summary>
        public void setDefaultLocation()
        {
            if (squad.assignedToPlace != Vector2.zero)
            {
                transform.localPosition = GameManager.instance.latLonToVect(squad.assignedToPlace.y, squad.assignedToPlace.x);
            }
            else
            {
                GameManager.instance.assignToRandomStation(this);
            }
            GroundFollower ground = Follower as GroundFollower;
            if (ground != null)
            {
                ground.setAttached();
            }
        }

        /// <summary>
        /// Says something on the radio in the squad's voice; there is no sound, so it is logged.
        /// </summary>
        public void tellOnRadio(string message, int importance, bool isInEvent = false, string param = "", bool interrupt = false)
        {
            Debug.Log("[Radio " + squad.getVoiceId() + "] " + squad.squadNo + ": " + LocalizationEditor.LEManager.Get("radio." + message) + param);
        }

        public void dropCriminals()
        {
            GameManager.instance.levelData.statistics.criminalsCatched += criminals.Count;
            criminals.Clear();
        }

        public void dropInjuried()
        {
            GameManager.instance.levelData.statistics.injuriedInHospital += injuried.Count;
            injuried.Clear();
        }

        /// <summary>
        /// The simple look shows no icon.
        /// </summary>
        public void setVisual(VisualUtils.VISUAL_TYPES visualType)
        {
            GetComponent<PoliceVisual>().icon.enabled = visualType == VisualUtils.VISUAL_TYPES.NORMAL;
        }
    }

    /// <summary>
    /// How a unit looks: its icon, a seat per person it can carry, its status and its sirens.
    /// </summary>
    public class PoliceVisual : MonoBehaviour, IEventSubscriber
    {
        public UnityEngine.UI.Image icon;
        public Transform seatsTransform;
        public UnityEngine.UI.Text status;
        public bool sirens;

        void Update()
        {
            status.text = GetComponent<PoliceBase>().behaviour.getStateName();
        }

        public void addSeat(Transform seats, Color color)
        {
            GameObject seat = new GameObject("Seat", typeof(RectTransform));
            seat.AddComponent<UnityEngine.UI.Image>().color = color;
            seat.transform.SetParent(seats, false);
        }

        public void showStatus(bool shown)
        {
            status.gameObject.SetActive(shown);
        }

        public void setSyreneNone()
        {
            sirens = false;
        }

        public void SubscribeToEvents(GameEvents events)
        {
        }

        public void UnSubscribeFromEvents(GameEvents events)
        {
        }
    }
}
