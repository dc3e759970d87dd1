/*
 * Escape calls back, which passes every active listed layout to GUIMenuManager.changeStateWindow.
 */
using UnityEngine;
using Call911.General;
using Call911.Managers;

public class MobileMenuManager : Singleton<MobileMenuManager>
{
	public GameObject[] layoutsList;

	bool isMainMenuLevel = true;

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
			back();
	}

	public void back()
	{
		// Stays true only when no listed layout was active.
		isMainMenuLevel = true;

		foreach(GameObject layout in layoutsList)
			if(layout.activeSelf)
			{
				GUIMenuManager.instance.changeStateWindow(layout);
				isMainMenuLevel = false;
			}
	}

	public void closeAll()
	{
		foreach(GameObject layout in layoutsList)
			if(layout.activeSelf)
				GUIMenuManager.instance.changeStateWindow(layout);
	}
}
