using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One add-on's panel in the extensions window.
/// </summary>
public class PaidProductUI : MonoBehaviour
{
    public Button buyButton;
    public Button showDescriptionButton;
    public GameObject descriptionPanel;
    public Toggle activeToggle;
    public Text priceValueText;
    public Text currencyText;
}
