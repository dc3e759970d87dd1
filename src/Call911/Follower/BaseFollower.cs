using System;
using System.Collections;
using Pathfinding;
using UnityEngine;
using Call911.General;
using Call911.Managers;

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
                float deltaTime = GameManager.instance.getGameTimeDelta();
                speed = Mathf.Min(maxSpeed, speed + acceleration * deltaTime);
                return Mathf.Max(0f, speed) * deltaTime;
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
            speed = 0f;
            if (MovingCoroutine != null)
            {
                StopCoroutine(MovingCoroutine);
                MovingCoroutine = null;
            }
        }

        protected bool IsNearTarget(Vector3 position)
        {
            return Vector2.SqrMagnitude(transform.position - position) < 1e-4f;
        }

        /// <summary>
        /// Along the planned path's nodes, if any, then to the target, where the mover stops and is
        /// told it arrived.
        /// </summary>
        protected IEnumerator MoveTo(Vector3 target)
        {
            Path path = (this as GroundFollower)?.myPath;
            if (path != null)
            {
                foreach (GraphNode node in path.path)
                {
                    yield return moveToStep((Vector3)node.position);
                }
            }
            yield return moveToStep(target);
            speed = 0f;
            MovingCoroutine = null;
            if (OnTargetReach != null)
            {
                OnTargetReach();
            }
        }

        protected virtual IEnumerator moveToStep(Vector3 position)
        {
            while (!IsNearTarget(position))
            {
                transform.position = Vector3.MoveTowards(transform.position, position, EffectiveSpeed);
                yield return null;
            }
        }

        /// <summary>
        /// Chases the followed mover in a straight line until it is reached or gone.
        /// </summary>
        protected virtual IEnumerator followCourtine()
        {
            while (followedObject != null && !IsNearTarget(followedObject.transform.position))
            {
                transform.position = Vector3.MoveTowards(transform.position, followedObject.transform.position, EffectiveSpeed);
                yield return null;
            }
        }
    }
}
