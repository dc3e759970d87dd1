/*
 * Keeps each layout showing the variant that matches GameOrientation.current. It either polls
 * every half second or, with auto check off, reacts to the orientation change event. A layout is
 * swapped only when the wrong variant is active, so one with both variants hidden, as deselectAll
 * leaves it, stays hidden.
 */
using UnityEngine;
using System.Collections;

public class LayoutsSwitchComponent : MonoBehaviour
{
	public Layout[] layoutsContainer;
	public bool isAutoCheckEnabled = true;
	private bool isActive = true;
	private bool isStarted = false;
				
	// Use this for initialization
	void Start () 
	{
		if(isAutoCheckEnabled)
			StartCoroutine(layoutSwitchChecker());
		else
			ScreenOrientationComponent.onScreenOrientationChange += OnScreenOrientationChange;
		isStarted = true;
	}

	void OnEnable()
	{
		// Polling starts again when the component comes back after a disable; the first time,
		// Start begins it.
		if(isAutoCheckEnabled && isStarted)
			StartCoroutine(layoutSwitchChecker());
	}

	void OnScreenOrientationChange(GameOrientation.ORIENTATION_MODE orientationState)
	{
		switchLayout();
		Debug.Log("OnScreenOrientationChange");
	}

	IEnumerator layoutSwitchChecker()
	{
		while(isActive)
		{
			switchLayout();
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void OnDisable()
	{
		// Stops the polling, until OnEnable starts it again.
		StopAllCoroutines();
	}

	void OnDestroy()
	{
		// Ends the polling loop.
		isActive = false;

		// Unsubscribes only in the mode where Start subscribed.
		if(!isAutoCheckEnabled)
			ScreenOrientationComponent.onScreenOrientationChange -= OnScreenOrientationChange;
	}

	void switchLayout()
	{
		foreach (Layout layout in layoutsContainer) 
		{
			if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.LANDSCAPE && layout.portrait.activeSelf) 
			{
				layout.portrait.SetActive(false);
				layout.landscape.SetActive(true);
			}
			else if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.PORTRAIT && layout.landscape.activeSelf) 
			{
				layout.landscape.SetActive(false);
				layout.portrait.SetActive(true);
			}
		}
	}

	public void deselectAll()
	{
		foreach (Layout layout in layoutsContainer) 
		{
			layout.portrait.SetActive(false);
			layout.landscape.SetActive(false);
		}
	}	 
}
