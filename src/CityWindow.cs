using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Call911.Assets;
using Call911.GameLogic;
using Call911.Managers;

/// <summary>
/// The career's city list: an entry per city of the campaign, a locked one not playable. A city
/// picked is played in the career mode chosen (its chapters unless another is chosen), its map
/// downloaded first when it isn't kept.
/// </summary>
public class CityWindow : MonoBehaviour
{
    public Transform ActiveContainer;

    /// <summary>
    /// The list is built when the window opens empty, as clearCampaignScreen leaves it.
    /// </summary>
    void OnEnable()
    {
        if (ActiveContainer.childCount > 0 || PlayerProfileManager.profileInstance == null)
        {
            return;
        }
        foreach (Scenario city in PlayerProfileManager.profileInstance.campaign.levelList)
        {
            GameObject entry = PrefabsDatabase.instance.Spawn("CityPrefab");
            entry.GetComponentInChildren<Text>().text = city.city.GetName();
            entry.GetComponent<Button>().interactable = !city.locked;
            if (!city.locked)
            {
                entry.GetComponent<Button>().onClick.AddListener(() => StartCoroutine(play(city)));
            }
            entry.transform.SetParent(ActiveContainer, false);
        }
    }

    /// <summary>
    /// Empties the list so it is built again with the current cities.
    /// </summary>
    public void clearCampaignScreen()
    {
        foreach (Transform city in ActiveContainer)
        {
            Destroy(city.gameObject);
        }
    }

    /// <summary>
    /// The career mode (a CareerModes value) the cities picked next, in either layout's window,
    /// are played in.
    /// </summary>
    public void setCareerMode(int mode)
    {
        LevelData.careerMode = (CareerModes)mode;
    }

    IEnumerator play(Scenario city)
    {
        string downloaded = Application.temporaryCachePath + "/Maps/" + city.cityId + ".xml";
        if (!File.Exists(Application.persistentDataPath + "/Maps/" + city.cityId + ".xml") && !File.Exists(downloaded))
        {
            MapDownloader.instance.downloadingCampaign = true;
            MapDownloader.instance.isRunning = true;
            yield return MapDownloader.instance.StartCoroutine(MapDownloader.instance.GetCity(city.cityId, city.city.GetName()));
            MapDownloader.instance.downloadingCampaign = false;
            if (!File.Exists(downloaded))
            {
                yield break;
            }
        }
        LevelData.isCareer = true;
        GUIMenuManager.instance.playCity(city.cityId);
    }
}
