/*
 * On Start, wires this button's click to pass its configured scaleMode to
 * GUIMenuManager.setScaleMode.
 */
using UnityEngine;
using UnityEngine.UI;
using Call911.General;
using Call911.Managers;

public class SizeOptionButtonComponent : MonoBehaviour
{
	public ScaleHelper.SCALE scaleMode;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(OnClick);
	}

	void OnClick()
	{
		GUIMenuManager.instance.setScaleMode(scaleMode);
	}

}
