/*
 * Fires action once numOfClicks clicks come with no gap above maxClickDeltaTime. For example, with
 * 3 and 0.5, clicks at 0, 0.4 and 0.8 fire it, while a gap of 0.6 restarts the count at 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MultipleClickInput : MonoBehaviour, IPointerClickHandler
{
	public float maxClickDeltaTime;
	public int numOfClicks;
	public UnityEvent action;

	int count;
	float lastClickTime;

	public void OnPointerClick(PointerEventData eventData)
	{
		if(count == 0 || eventData.clickTime - lastClickTime <= maxClickDeltaTime)
		{
			count++;
		}
		else
		{
			count = 1;
		}

		if(count >= numOfClicks)
		{
			if(action != null)
				action.Invoke();

			count = 0;
		}

		lastClickTime = eventData.clickTime; 
	}
}
