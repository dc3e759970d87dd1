using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free game window: its toggle decides whether the city search also finds towns.
/// </summary>
public class SingleGameWindow : MonoBehaviour
{
    public Toggle searchTownsToggle;

    void Start()
    {
        searchTownsToggle.isOn = Preferences.searchTowns;
        searchTownsToggle.onValueChanged.AddListener(setSearchTowns);
    }

    public void setSearchTowns(bool searchTowns)
    {
        Preferences.searchTowns = searchTowns;
        PlayerPrefs.SetInt("searchTowns", searchTowns ? 1 : 0);
    }
}
