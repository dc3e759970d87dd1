/*
 * Copies the sound and music volumes from the PreferencesEdit singleton into two Text labels every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebuggerInfoComponent : MonoBehaviour {

    public Text soundVolumeText;
    public Text musicVolumeText;

	// Update is called once per frame
	void Update () {
        soundVolumeText.text = Call911.General.Singleton<PreferencesEdit>.instance.soundVolume.ToString();
        musicVolumeText.text = Call911.General.Singleton<PreferencesEdit>.instance.musicVolume.ToString();
    }
}
