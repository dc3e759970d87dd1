/*
 * Moves a unit along A* paths from the Pathfinding Seeker. GoTo stops current movement and
 * requests a path from attachedToNode to the target. When the search completes in duty or
 * deployment mode, and failOnComplete is not set, the path is stored, drawn for police units and
 * walked by the MoveTo coroutine. moveToStep spends a per-frame distance budget across waypoints.
 * attachedToNode is both the start of the next search and the point other followers chase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Call911.Assets;
using Call911.Managers;
using Pathfinding;
using UnityEngine;

namespace Call911.Follower
{

	public class GroundFollower : BaseFollower
	{
		private Seeker seeker;

		/// <summary>
		/// Remaining distance budget for the current frame, and leftovers carry into the next
		/// waypoint.
		/// </summary>
		private float distToGo;

		private int pathSize;

		public Path myPath;

		public Vector3 attachedToNode;

		public virtual void SetPath(Path p)
		{
			myPath = p;
		}

		public override void GoTo(Vector3 target, Action onTargetReach)
		{
			this.target = target;
			OnTargetReach = onTargetReach;
			if (MovingCoroutine != null)
			{
				StopCoroutine(MovingCoroutine);
			}
			seeker = GetComponent<Seeker>();
			failOnComplete = false;
			seeker.StartPath(attachedToNode, target, OnPathSearchComplete);
		}

		public override void GoByPath(Path plannedPath)
		{
			OnPathSearchComplete(plannedPath);
		}

		public override void drawLine()
		{
			if (base.BaseObject.GetType() == typeof(Call911.Police.PoliceBase))
			{
				if (pathObject != null)
				{
					PrefabsDatabase.instance.Despawn(pathObject.gameObject);
				}
				// Nodes are written in reverse: with 4 nodes, path index 0 goes to line position
				// 3, so the last position is the unit's end, which SetLastPosition updates.
				pathObject = GameManager.instance.cityData.GetNewNewPathLine(myPath.path.Count);
				pathSize = myPath.path.Count;
				int index = myPath.path.Count - 1;
				foreach (GraphNode node in myPath.path)
				{
					pathObject.SetPosition(index, (Vector3)node.position);
					index--;
				}
			}
		}

		private void OnPathSearchComplete(Path p)
		{
			if (GameManager.instance.dutyMode || GameManager.instance.deploymentMode)
			{
				if (failOnComplete)
				{
					Debug.LogWarning("Had to fail OnPathSearchComplete ");
					return;
				}
				SetPath(p);
				drawLine();
				MovingCoroutine = MoveTo(target);
				StartCoroutine(MovingCoroutine);
			}
		}

		/// <summary>
		/// Returns unused budget: distance 2 with by 5 lands on the point and returns 3, while by 1
		/// moves 1 and returns 0.
		/// </summary>
		private float moveToBy(Transform who, Vector3 where, float by)
		{
			float distance = Vector3.Distance(who.position, where);
			if (by >= distance)
			{
				who.position = where;
				return by - distance;
			}
			who.position = Vector3.MoveTowards(who.position, where, by);
			return 0f;
		}

		protected override IEnumerator moveToStep(Vector3 pos)
		{
			attachedToNode = pos;
			while (!IsNearTarget(pos))
			{
				distToGo = moveToBy(base.transform, pos, distToGo);
				if (pathObject != null)
				{
					pathObject.SetLastPosition(base.transform.position);
				}
				// When the budget runs out it is refilled to EffectiveSpeed and the coroutine
				// waits a frame. On entry the budget is 0, so the first pass only refills.
				if (distToGo <= 0f)
				{
					distToGo = EffectiveSpeed;
					yield return null;
				}
			}
			if (pathObject != null)
			{
				// Each reached waypoint shrinks the drawn line by one point.
				pathObject.setRoadSize(--pathSize);
			}
		}

		public override void follow(GroundFollower followedObject)
		{
			if (MovingCoroutine != null)
			{
				StopCoroutine(MovingCoroutine);
			}
			this.followedObject = followedObject;
			// The unit first paths to the followed unit's node, and only then starts the follow
			// coroutine.
			GoTo(followedObject.attachedToNode, startFollowing);
		}

		private void startFollowing()
		{
			MovingCoroutine = followCourtine();
			StartCoroutine(MovingCoroutine);
		}

		internal void setAttached()
		{
			attachedToNode = base.transform.position;
		}
	}
}
