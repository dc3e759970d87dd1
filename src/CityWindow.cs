using UnityEngine;

/// <summary>
/// The career's city list.
/// </summary>
public class CityWindow : MonoBehaviour
{
    public Transform ActiveContainer;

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
}
