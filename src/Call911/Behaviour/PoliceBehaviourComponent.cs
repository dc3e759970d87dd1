using System;
using System.Linq;
using UnityEngine;
using Call911.General;
using Call911.Managers;
using Call911.Police;
using Call911.Report;

namespace Call911.Behaviour
{
    /// <summary>
    /// What a unit does: off duty, patrolling, on its way, or on site, following its current order.
    /// </summary>
    public class PoliceBehaviourComponent : MonoBehaviour, IBehaviour, IInitializable, IEventSubscriber
    {
        public PoliceBase policeBase;
        public Order currentOrder;
        public ReportBase targetReport;
        /// <summary>
        /// How far the unit sees reports, in map units.
        /// </summary>
        public float visionRange = 3f;

        public PoliceBehaviourState stateOff;
        public PoliceBehaviourState statePatrol;
        public PoliceBehaviourState stateOnway;
        public PoliceBehaviourState stateOnsite;

        private PoliceBehaviourState state;

        public void Initialize()
        {
            policeBase = GetComponent<PoliceBase>();
            stateOff = new PoliceBehaviourStateOff(this);
            statePatrol = new PoliceBehaviourStatePatrol(this);
            stateOnway = new PoliceBehaviourStateOnway(this);
            stateOnsite = new PoliceBehaviourStateOnsite(this);
            state = stateOff;
            statePatrol.setActive();
        }

        /// <summary>
        /// The state behaves; on duty the unit may notice the reports it sees.
        /// </summary>
        void Update()
        {
            state.behave();
            if (GameManager.instance.dutyMode)
            {
                foreach (ReportBase report in GameManager.instance.reportList.ToArray())
                {
                    if (Vector3.Distance(report.transform.position, transform.position) <= visionRange && state.ReactToVision(report))
                    {
                        break;
                    }
                }
            }
        }

        void OnTriggerStay(Collider other)
        {
            state.collidesWith(other);
        }

        public PoliceBehaviourState getState()
        {
            return state;
        }

        public string getStateName()
        {
            return state.getName();
        }

        public void changeStateTo(PoliceBehaviourState newState)
        {
            state = newState;
        }

        /// <summary>
        /// Drives to the report, with sirens, assigned to it.
        /// </summary>
        public void GoToReport(ReportBase report)
        {
            leaveTarget();
            currentOrder = new OrderGoToReport(report, policeBase);
            targetReport = report;
            report.reportInstance.assigned.Add(policeBase);
            stateOnway.setActive();
            GetComponent<PoliceVisual>().sirens = true;
            policeBase.Follower.GoTo(report.transform.position, null);
        }

        /// <summary>
        /// Drives to a place. With stop, the unit goes there on its way and patrols from there on
        /// arrival; without, it keeps its state.
        /// </summary>
        public void GoToPlace(Vector3 place, bool stop, Action onReach)
        {
            leaveTarget();
            currentOrder = new OrderGoToPlace(place, policeBase);
            if (stop)
            {
                stateOnway.setActive();
            }
            policeBase.Follower.GoTo(place, () =>
            {
                if (stop)
                {
                    statePatrol.setActive();
                }
                if (onReach != null)
                {
                    onReach();
                }
            });
        }

        private void leaveTarget()
        {
            if (targetReport != null)
            {
                targetReport.reportInstance.leave(policeBase);
            }
            targetReport = null;
        }

        public void SubscribeToEvents(GameEvents events)
        {
        }

        public void UnSubscribeFromEvents(GameEvents events)
        {
        }
    }

    /// <summary>
    /// One of a unit's states.
    /// </summary>
    public abstract class PoliceBehaviourState
    {
        protected PoliceBehaviourComponent controller;
        protected float timeToThink;

        protected PoliceBehaviourState(PoliceBehaviourComponent ctrl)
        {
            controller = ctrl;
        }

        public abstract string getName();

        public virtual void setActive()
        {
            controller.changeStateTo(this);
        }

        public virtual void behave()
        {
        }

        public virtual void collidesWith(Collider other)
        {
        }

        public virtual void allUnitsCalledTo(ReportBase report)
        {
        }

        /// <summary>
        /// A shown report nobody handles yet, with something there the squad can do, is worth
        /// noticing; a search area's marker is not, its sectors are searched.
        /// </summary>
        public virtual bool ReactToVision(ReportBase report)
        {
            return report.isUnitTarget()
                && report.reportInstance.assigned.Count == 0 && report.reportInstance.eventScene.getSquads().Count == 0
                && report.reportInstance.eventScene.elements.Values.Any(element => controller.policeBase.squad.members.Any(member => member.getBehavior().getEfficiencyFor(element.getCode()) > 0f));
        }

        /// <summary>
        /// Drives to a building.
        /// </summary>
        public void goToBase(Vector3 position)
        {
            controller.GoToPlace(position, true, null);
        }

        protected void goToReport(ReportBase report)
        {
            controller.GoToReport(report);
        }

        /// <summary>
        /// A search sector touched makes the unit search it, unless its search is over.
        /// </summary>
        protected void isInSearchCollider(Collider other, bool reactable)
        {
            SearchCollider sector = other.GetComponent<SearchCollider>();
            if (sector != null && sector.remainedSearchTime >= 0f)
            {
                sector.startSearchingArea(controller, reactable);
            }
        }
    }

    public class PoliceBehaviourStateOff : PoliceBehaviourState
    {
        public PoliceBehaviourStateOff(PoliceBehaviourComponent ctrl) : base(ctrl)
        {
        }

        public override string getName()
        {
            return "OFF";
        }
    }

    public class PoliceBehaviourStateOnsite : PoliceBehaviourState
    {
        public PoliceBehaviourStateOnsite(PoliceBehaviourComponent ctrl) : base(ctrl)
        {
        }

        public override string getName()
        {
            return "ONSITE";
        }
    }
}
