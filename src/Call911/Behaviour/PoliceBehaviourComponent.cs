using System;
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

        public void GoToReport(ReportBase report)
        {
            // pending #8
        }

        public void GoToPlace(Vector3 place, bool stop, Action onReach)
        {
            // pending #8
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
        /// Whether the unit notices a report it sees.
        /// </summary>
        public virtual bool ReactToVision(ReportBase report)
        {
            // pending #8
            return false;
        }

        public void goToBase(Vector3 position)
        {
            // pending #8
        }

        protected void goToReport(ReportBase report)
        {
            controller.GoToReport(report);
        }

        /// <summary>
        /// A search sector touched makes the unit search it.
        /// </summary>
        protected void isInSearchCollider(Collider other, bool reactable)
        {
            // pending #11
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
