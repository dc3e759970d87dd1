/*
 * Times a police unit's search of one sector and reports the outcome. Each startSearchingArea call
 * subtracts one game-time delta, scaled by the squad's vehicle buff, from the sector's remaining
 * time. When time runs out, a sector holding the report ends the search element and sends units on
 * to the searched report, which may resolve the parent. An empty sector is hidden and announced
 * clear on the radio. Tutorial phases intercept the call first.
 */
using UnityEngine;

using Call911.Behaviour;
using Call911.Managers;
using Call911.Report;
using Call911.GameLogic;
using Call911.General;

public class SearchCollider : MonoBehaviour
{
	public float remainedSearchTime;

	public bool containsReport = false;

	void Start ()
	{
		// A zero preference falls back to 6 and is written back to the shared preferences object.
		if (PreferencesEdit.instance.timeToSearch == 0) {
			PreferencesEdit.instance.timeToSearch = 6;
		}
		setTimeToSearch (PreferencesEdit.instance.timeToSearch);
	}

	void setTimeToSearch (float value)
	{
		this.remainedSearchTime = value;
	}

	public void startSearchingArea (PoliceBehaviourComponent controller, bool patrolling)
	{
		// Tutorial phases that block or script searching return before any time is spent; in
		// SEND_UNIT_TO_SEARCH, STAY and CLEAR, only the tutorial's chosen unit has an effect.
		if (TutorialManager.instance.state != TutorialManager.TUTORIAL_PHASE.OFF) {
			if (TutorialManager.instance.blockSearch ()) {
				return;
			} else if (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH) {
				if (controller.policeBase == TutorialManager.instance.unitToSearch) {
					TutorialManager.instance.notifyAction (TutorialManager.TUTORIALACTION.SEND_UNIT_TO_SEARCH);
				}
				return;
			} else if (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.STAY) {
				if (controller.policeBase == TutorialManager.instance.unitToSearch) {
					this.transform.parent.GetComponent<Animator> ().enabled = true;
				}
				return;
			} else if (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.CLEAR) {
				if (controller.policeBase == TutorialManager.instance.unitToSearch) {
					clearEmptySector (controller);

					TutorialManager.instance.notifyAction (TutorialManager.TUTORIALACTION.NOTFOUND);
				}
				return;
			}
		}

		this.transform.parent.GetComponent<Animator> ().enabled = true;

		// With 6 left, a patrolling ground search vehicle (buff 1.5) and a delta of 0.5, one call
		// removes 0.75.
		if ((this.remainedSearchTime -= GameManager.instance.getGameTimeDelta () * controller.policeBase.squad.getVehBuff (patrolling)) < 0) {
			if (this.containsReport) {
				TutorialManager.instance.notifyAction (TutorialManager.TUTORIALACTION.FOUND);
				this.finishSearching (controller, patrolling);
			} else {
				// In the NOTFOUND tutorial phase an empty sector counts as found, and the searched
				// report is moved onto the nearest path.
				if (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.NOTFOUND) {
					TutorialManager.instance.notifyAction (TutorialManager.TUTORIALACTION.FOUND);
					this.finishSearching (controller, patrolling, true);

					return;
				} else {
					this.clearEmptySector (controller);
				}
			}
		} else {
			// While the search runs and time is not paused, each call adds one to the report's
			// reaction time, and to the searched report's as well.
			if (GameManager.instance.getTimeMultiplexer () > 0) {
				this.addTimeToReact ();
			}
		}
	}

	private void addTimeToReact ()
	{
		ReportBase report = this.GetComponentInParent<ReportBase> ();
		report.reportInstance.timeLeftToReact++;

		if (report.reportInstance.eventScene.elements.ContainsKey ("SEARCH")) {
			(report.reportInstance.eventScene.elements ["SEARCH"] as SearchElement).searchedReport.reportInstance.timeLeftToReact++;
		}
	}

	private void clearEmptySector (PoliceBehaviourComponent controller)
	{
		this.transform.parent.gameObject.SetActive (false);
		controller.policeBase.tellOnRadio ("sectorClear", 3, true, string.Empty, false);
	}

	private void finishSearching (PoliceBehaviourComponent controller, bool patrolling, bool isTutorial = false)
	{
		ReportBase parent = this.GetComponentInParent<ReportBase> ();

		SearchElement el = parent.reportInstance.eventScene.elements ["SEARCH"] as SearchElement;
		ReportBase otherReport = el.searchedReport;

		if (isTutorial) {
			otherReport.transform.position = ReportBase.getNearestPath (new Vector2 (this.transform.position.x, this.transform.position.y));
		}

		el.executeActionsOnEnd ();
		// Only a patrolling unit is sent on to the searched report.
		if (patrolling) {
			controller.GoToReport (otherReport);
		}

		if (parent.reportInstance.conversation != null) {
			parent.searchAreaPanel.gameObject.SetActive (false);
			parent.reportInstance.refreshIcon ();
		}
		// The search element is removed before the resolution check.
		parent.reportInstance.eventScene.removeElement (el);

		// Once resolved, every squad on the scene is sent to the searched report; a parent with a
		// conversation is resolved by this unit, otherwise it is destroyed.
		if (parent.reportInstance.eventScene.isResolved ()) {
			foreach (Squad squad in parent.reportInstance.eventScene.getSquads().ToArray()) {
				squad.uiElement.GoToReport (otherReport);
			}

			if (parent.reportInstance.conversation != null) {
				parent.resolvedBy (controller.policeBase);
			} else {
				GameManager.instance.DestroyReportBase (parent);
			}
		}

		controller.policeBase.tellOnRadio ("finishSearch", 3, true, string.Empty, true);
	}
}
