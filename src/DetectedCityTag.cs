using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A city found by the search, on the button that picks it.
/// </summary>
public class DetectedCityTag : MonoBehaviour
{
    public string cityId;
    public string cityName;
    public int population;
    public Button button;

    void Awake()
    {
        button = GetComponent<Button>();
    }
}
