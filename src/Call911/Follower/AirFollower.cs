/*
 * Moves straight toward a followed ground unit, ignoring paths, by at most EffectiveSpeed per
 * frame until IsNearTarget. Each frame it redraws a two-point line from the target to this unit.
 * follow stops any running movement coroutine before starting a new one.
 */
using System.Collections;
using UnityEngine;

namespace Call911.Follower
{

	public class AirFollower : BaseFollower
	{
		protected override IEnumerator followCourtine()
		{
			while (followedObject != null && !IsNearTarget(followedObject.gameObject.transform.position))
			{
				base.transform.position = Vector3.MoveTowards(base.transform.position, followedObject.gameObject.transform.position, EffectiveSpeed);
				if (pathObject && followedObject)
				{
					pathObject.SetPosition(1, base.transform.position);
					pathObject.SetPosition(0, followedObject.gameObject.transform.position);
				}
				yield return null;
			}
		}

		public override void follow(GroundFollower runner)
		{
			if (MovingCoroutine != null)
			{
				StopCoroutine(MovingCoroutine);
			}
			followedObject = runner;
			drawLine();
			MovingCoroutine = followCourtine();
			StartCoroutine(MovingCoroutine);
		}
	}
}
