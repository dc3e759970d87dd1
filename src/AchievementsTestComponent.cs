/*
 * Opens the platform's achievements screen when this object's Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsTestComponent : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Button> ().onClick.AddListener (testClick);
	}

	void testClick () {
		Social.ShowAchievementsUI();
	}
}
