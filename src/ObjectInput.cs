/*
 * Handles clicks on a map object, ignoring any made over UI. A second press within 0.5 s of the
 * last sends the selected team toward this object through its current state's goToBase. Outside
 * duty mode it also stores the object's lon and lat as the squad's place. Tapped does the same in
 * duty mode and only logs otherwise.
 */
using System;
using Call911.Behaviour;
using Call911.Follower;
using Call911.General;
using Call911.Managers;
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectInput : BaseComponent<ObjectInput>, IInitializable
{
	private const float MAX_DOUBLE_CLICK_TIME = 0.5f;

	/// <summary>
	/// Updated on every press, so a quick third click pairs with the second.
	/// </summary>
	private float previousClickTime;

	public void Initialize()
	{
	}

	private void Update()
	{
	}

	private void Start()
	{
	}

	private void Tapped(object sender, EventArgs eventArgs)
	{
		if (EventSystem.current.IsPointerOverGameObject())
		{
			return;
		}
		if (GameManager.instance.dutyMode)
		{
			Debug.Log("OBJECT TAPPED:" + GetComponent<ObjectBase>());
			(GameManager.instance.SelectedPoliceTeam.Behaviour as PoliceBehaviourComponent).getState().goToBase(base.transform.position);
		}
		else
		{
			Debug.Log("object base:" + GetComponent<ObjectBase>());
		}
	}

	private void OnMouseOver()
	{
		if (EventSystem.current.IsPointerOverGameObject())
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			// Press at 10.0 then 10.3 gives 0.3, a double click; a press at 10.6 would not be.
			if (Time.time - previousClickTime < MAX_DOUBLE_CLICK_TIME)
			{
				Debug.Log("Report double click");
				if (GameManager.instance.SelectedPoliceTeam != null)
				{
					GameManager.instance.SelectedPoliceTeam.behaviour.getState().goToBase(base.transform.position);
					// Outside duty mode, the double click also records this object's lon/lat as the
					// squad's assigned place.
					if (!GameManager.instance.dutyMode)
					{
						GameManager.instance.SelectedPoliceTeam.squad.assignedToPlace = new Vector2((float)GetComponentInParent<ObjectBase>().infrastructure.lon, (float)GetComponentInParent<ObjectBase>().infrastructure.lat);
					}
				}
			}
			previousClickTime = Time.time;
		}
	}
}
