/*
 * While a unit heads to a report, behave re-routes it toward that report only while the report is
 * in STATE_ONRUN, re-planning on a countdown measured in game time. collidesWith handles contact
 * with the target report. If the report is still moving, a police or army lead vehicle slows it,
 * and any other type radios "unable". Once the report has stopped, the unit switches to its onsite
 * state, joins the event scene, aborts both followers and starts resolving. Reaching an ObjectBase
 * near the order's target place without a target report drops criminals and injured.
 */
using Call911.Managers;
using Call911.Police;
using System;
using UnityEngine;

namespace Call911.Behaviour
{

	public class PoliceBehaviourStateOnway : PoliceBehaviourState
	{
		/// <summary>
		/// Starts at 0, so the first behave tick on a running report re-routes at once.
		/// </summary>
		private float timeToChangeDir;

		public PoliceBehaviourStateOnway(PoliceBehaviourComponent ctrl)
			: base(ctrl)
		{
		}

		public override string getName()
		{
			return "ONWAY";
		}

		public override void setActive()
		{
			controller.changeStateTo(this);
		}

		public override void behave()
		{
			// The check is an exact type comparison, so subclasses of OrderGoToReport do not
			// match.
			if (controller.currentOrder != null && controller.currentOrder.GetType() == typeof(OrderGoToReport))
			{
				Call911.Report.ReportBase targetReport = (controller.currentOrder as OrderGoToReport).targetReport;
				if (targetReport != null && targetReport.behaviour.getStateName() == ReportBehaviourComponent.STATE_ONRUN)
				{
					if (timeToChangeDir <= 0f)
					{
						// The report keeps moving, so the route is requested again from the unit's
						// current position.
						controller.GoToReport(targetReport);
						Vector2 unitPosition = controller.policeBase.transform.position;
						Vector2 reportPosition = targetReport.transform.position;
						double distance = Math.Sqrt(Math.Pow(reportPosition.x - unitPosition.x, 2.0) + Math.Pow(reportPosition.y - unitPosition.y, 2.0));
						// Far pursuits re-plan less often: with xmin 0 and xmax 100 the threshold
						// is 50, so a distance of 60 gives 5 s and 30 gives 1 s.
						double threshold = Math.Abs((GameManager.instance.cityData.xmax + GameManager.instance.cityData.xmin) / 2.0);
						if (distance > threshold)
						{
							timeToChangeDir = 5f;
						}
						else
						{
							timeToChangeDir = 1f;
						}
					}
					else
					{
						timeToChangeDir -= GameManager.instance.getGameTimeDelta();
					}
				}
			}
		}

		public override void collidesWith(Collider other)
		{
			Call911.Report.ReportBase reportBase = other.gameObject.transform.parent.GetComponent<Call911.Report.ReportBase>();
			if (reportBase != null && reportBase == controller.targetReport)
			{
				// Each contact tick takes 10 × game delta off the report's speed, for example 1
				// per tick at a delta of 0.1.
				if (reportBase.GetComponent<Call911.Follower.GroundFollower>().speed > 0f)
				{
					// Only the squad's first vehicle decides whether the unit can slow the report.
					if (controller.policeBase.squad.vehicles[0].ofType.type == "police" || controller.policeBase.squad.vehicles[0].ofType.type == "army")
					{
						reportBase.GetComponent<Call911.Follower.GroundFollower>().speed -= 10f * GameManager.instance.getGameTimeDelta();
					}
					else
					{
						controller.policeBase.tellOnRadio("unable", 3, isInEvent: true);
					}
				}
				else
				{
					// Zeroing acceleration keeps the stopped report from speeding up again.
					reportBase.GetComponent<Call911.Follower.GroundFollower>().acceleration = 0f;
					controller.stateOnsite.setActive();
					reportBase.reportInstance.eventScene.addSquad(controller.policeBase.squad);
					// The panel opens for the displayed report, or for this unit when it is
					// selected and no report is shown, and only in the news HUD.
					if (GameManager.instance.DisplayedReport == reportBase.reportInstance || (GameManager.instance.SelectedPoliceTeam == this.controller.GetComponent<PoliceBase>() && GameManager.instance.DisplayedReport == null))
					{
						if (GameOrientation.current == HUDState.news)
						{
							GameManager.instance.showReportPanel(reportBase.reportInstance);
						}
					}
					this.controller.GetComponent<Call911.Follower.BaseFollower>().Abort();
					reportBase.behaviour.startResolving();
					reportBase.GetComponent<Call911.Follower.BaseFollower>().Abort();
				}
			}
			ObjectBase objectBase = other.gameObject.transform.parent.GetComponent<ObjectBase>();
			if (controller.targetReport == null && objectBase != null && Vector3.Distance(controller.currentOrder.getTargetPlace(), objectBase.transform.position) < 1f)
			{
				this.controller.GetComponent<PoliceBase>().dropCriminals();
				this.controller.GetComponent<PoliceBase>().dropInjuried();
			}
			// Search-collider handling still runs here, with reactable false, whereas patrol
			// passes true.
			isInSearchCollider(other, reactable: false);
		}
	}
}
