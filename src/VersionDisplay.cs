/*
 * Builds the version label from PreferencesEdit: "v" and the game version, then one code for each
 * add-on flag that is set, in a fixed order.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the game version and the add-ons in use.
/// </summary>
public class VersionDisplay : MonoBehaviour
{
    public Text versionText;

    public void setVersionInfo()
    {
        PreferencesEdit preferences = PreferencesEdit.instance;
        // With version 1.2 and only the search-and-rescue flag set, this reads "v1.2 SAR".
        versionText.text = "v" + preferences.gameVersion
            + (preferences.isFirstResponseDLC ? " FR" : "")
            + (preferences.isSpecialResourcesDLC ? " SR" : "")
            + (preferences.isEveryLifeMattersDLC ? " ELM" : "")
            + (preferences.isSearchAndRescueDLC ? " SAR" : "");
    }
}
