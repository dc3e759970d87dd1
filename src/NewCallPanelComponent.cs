/*
 * Each enable replays NewCallVanishing on layer 0 from a fixed time of 100 seconds.
 */
using UnityEngine;

public class NewCallPanelComponent : MonoBehaviour {

	private void OnEnable()
	{
		GetComponent<Animator>().PlayInFixedTime("NewCallVanishing", 0, 100);
	}
}
