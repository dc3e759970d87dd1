using System;
using System.Collections;
using Pathfinding;
using UnityEngine;
using Call911.General;

namespace Call911.Follower
{
    /// <summary>
    /// Moves its actor over the map toward a target at its speed, and can follow another mover.
    /// The base moves in a straight line; ground movers go along roads.
    /// </summary>
    public class BaseFollower : BaseComponent<BaseLivingThing>
    {
        public float maxSpeed;
        public float acceleration;
        public float speed;
        public GroundFollower followedObject;
        public RoadScript pathObject;

        protected Vector3 target;
        protected Action OnTargetReach;
        protected IEnumerator MovingCoroutine;
        protected bool failOnComplete;

        /// <summary>
        /// The distance to move this frame.
        /// </summary>
        protected float EffectiveSpeed
        {
            get
            {
                // pending #8
                return maxSpeed;
            }
        }

        public virtual void GoTo(Vector3 target, Action onTargetReach)
        {
            this.target = target;
            OnTargetReach = onTargetReach;
            if (MovingCoroutine != null)
            {
                StopCoroutine(MovingCoroutine);
            }
            MovingCoroutine = MoveTo(target);
            StartCoroutine(MovingCoroutine);
        }

        public virtual void GoByPath(Path plannedPath)
        {
        }

        public virtual void follow(GroundFollower runner)
        {
        }

        public virtual void drawLine()
        {
        }

        /// <summary>
        /// Stops moving; the target is not reached.
        /// </summary>
        public void Abort()
        {
            failOnComplete = true;
            if (MovingCoroutine != null)
            {
                StopCoroutine(MovingCoroutine);
                MovingCoroutine = null;
            }
        }

        protected bool IsNearTarget(Vector3 position)
        {
            return Vector3.Distance(transform.position, position) < 0.01f;
        }

        protected virtual IEnumerator MoveTo(Vector3 target)
        {
            // pending #8
            yield break;
        }

        protected virtual IEnumerator followCourtine()
        {
            // pending #8
            yield break;
        }
    }
}
