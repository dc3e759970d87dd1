using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free game window: the city search, and its toggle that decides whether the search also
/// finds towns.
/// </summary>
public class SingleGameWindow : MonoBehaviour
{
    public Toggle searchTownsToggle;
    public InputField cityNameField;

    void Start()
    {
        searchTownsToggle.isOn = Preferences.searchTowns;
        searchTownsToggle.onValueChanged.AddListener(setSearchTowns);
    }

    /// <summary>
    /// Searches the map service for the typed name, as a running download: the loader shows its
    /// tip and can be aborted.
    /// </summary>
    public void searchCity()
    {
        MapDownloader.instance.isRunning = true;
        MapDownloader.instance.StartCoroutine(MapDownloader.instance.checkTranslator(cityNameField.text));
    }

    public void setSearchTowns(bool searchTowns)
    {
        Preferences.searchTowns = searchTowns;
        PlayerPrefs.SetInt("searchTowns", searchTowns ? 1 : 0);
    }
}
