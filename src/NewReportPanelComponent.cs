/*
 * When enabled during duty mode, asks GameManager to refresh the reports button.
 */
using Call911.Managers;
using UnityEngine;

public class NewReportPanelComponent : MonoBehaviour {

	private void OnEnable()
	{
		if(GameManager.instance != null)
			if (GameManager.instance.dutyMode)
				GameManager.instance.setReportsButton();
	}
}
