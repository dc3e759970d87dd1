/*
 * In duty mode, squads whose first vehicle type patrols wander around a base point. A countdown in
 * game time triggers each new leg. A leg is a random point within ±10 on x and y of the base, and
 * arriving resets the countdown to zero so the next leg starts on the following tick. All-unit
 * calls send the unit to a report, and police-type units also answer reports they see.
 */
using Call911.Managers;
using Call911.Police;
using UnityEngine;

namespace Call911.Behaviour
{

	public class PoliceBehaviourStatePatrol : PoliceBehaviourState
	{
		private Vector3 patrolTarget;

		/// <summary>
		/// Vector3.zero marks the base point as unset, and behave fills it in lazily.
		/// </summary>
		private Vector3 basePoint = Vector3.zero;

		public PoliceBehaviourStatePatrol(PoliceBehaviourComponent ctrl)
			: base(ctrl)
		{
		}

		public override void setActive()
		{
			base.setActive();
			// The first leg starts 2–5 s of game time after activation.
			timeToThink = Random.Range(2f, 5f);
			basePoint = controller.policeBase.transform.position;
			this.controller.GetComponent<PoliceVisual>().setSyreneNone();
		}

		public override void behave()
		{
			if (!GameManager.instance.dutyMode)
			{
				return;
			}
			if (controller.policeBase.squad.vehicles[0].ofType.patrols)
			{
				if (basePoint == Vector3.zero)
				{
					basePoint = controller.policeBase.transform.position;
				}
				timeToThink -= GameManager.instance.getGameTimeDelta();
				if (timeToThink <= 0f)
				{
					nextPatrolPoint();
				}
			}
		}

		private void nextPatrolPoint()
		{
			// If the point is not reached within 30 s, a new one is chosen.
			timeToThink = 30f;
			patrolTarget = basePoint;
			// For example, base (5, 5, 0) gives x and y anywhere in −5..15, with z unchanged.
			patrolTarget.x += Random.Range(-10f, 10f);
			patrolTarget.y += Random.Range(-10f, 10f);
			controller.GoToPlace(patrolTarget, stop: false, nextPatrolPointNow);
		}

		private void nextPatrolPointNow()
		{
			timeToThink = 0f;
		}

		public override string getName()
		{
			return "PATROL";
		}

		public override void allUnitsCalledTo(Call911.Report.ReportBase report)
		{
			controller.GoToReport(report);
		}

		public override void collidesWith(Collider other)
		{
			isInSearchCollider(other, reactable: true);
		}

		public override bool ReactToVision(Call911.Report.ReportBase report)
		{
			if (base.ReactToVision(report) && controller.policeBase.squad.vehicles[0].ofType.type == "police")
			{
				controller.policeBase.tellOnRadio("patrolonway", 3);
				goToReport(report);
				return true;
			}
			return false;
		}
	}
}
