/*
 * On Awake, picks the window for the current orientation. It falls back to the parent object when
 * that window is unset or the orientation matches neither. Clicking the button then switches
 * GUIMenuManager to that window.
 */
using UnityEngine;
using UnityEngine.UI;
using Call911.Managers;

public class MobileMenuButtonComponent : MonoBehaviour
{
	public GameObject landscapeWindow;
	public GameObject portraitWindow;

	public void Awake()
	{
		GameObject window = null;
		if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.LANDSCAPE)
		{
			window = landscapeWindow;

		}
		else if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.PORTRAIT)
		{
			window = portraitWindow;
		}
		if (!window)
		{
			window = transform.parent.gameObject;
		}

		GetComponent<Button>().onClick.AddListener(() =>
		{
			GUIMenuManager.instance.changeStateWindow(window);
		});
	}

}
