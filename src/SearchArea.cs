/*
 * Records a tutorial click on a search area; a mouse release counts only in the send-to-search or
 * not-found phases while a police team is selected.
 */
using UnityEngine;

using Call911.Managers;
using Call911.General;

public class SearchArea : MonoBehaviour
{
	public bool clickedInTutorial = false;

	void Start ()
	{
		this.clickedInTutorial = false;
	}

	void OnMouseUp ()
	{
		if ((TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH)
		    || (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.NOTFOUND)) {
			if (GameManager.instance.SelectedPoliceTeam != null) {
				this.clickedInTutorial = true;

			}
		}
		return;
	}
}
