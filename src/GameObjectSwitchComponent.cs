/*
 * Each time this object is enabled, every listed object is moved under it, keeping its local
 * position.
 */
using UnityEngine;

public class GameObjectSwitchComponent : MonoBehaviour
{
	public GameObject[] objectsList;

	void OnEnable()
	{
		foreach(var obj in objectsList)
			obj.transform.SetParent(gameObject.transform, false);
	}
}
