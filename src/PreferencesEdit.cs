using UnityEngine;
using Call911.General;

/// <summary>
/// Scene side of the preferences: values set in the inspector, and the add-on and prompt flags
/// saved in PlayerPrefs. On Awake it loads Preferences and its own saved flags, with their
/// defaults.
/// </summary>
public class PreferencesEdit : Singleton<PreferencesEdit>
{
    public string gameVersion;
    public bool modScenario;
    public float timeToSearch;
    public float soundVolume = 1f;
    public float musicVolume = 1f;

    public bool isRateUsEnabled;
    public bool isPromoNotification;
    public bool isExtensionInitialized;

    public bool isFirstResponseDLC;
    public bool isFirstResponseDlcPurchased;
    public string firstResponsePrice;
    public string firstResponseCurrency;

    public bool isSpecialResourcesDLC;
    public bool isSpecialResourcesDlcPurchased;
    public string specialResourcesPrice;
    public string specialResourcesCurrency;

    public bool isEveryLifeMattersDLC;
    public bool isEveryLifeMattersDlcPurchased;
    public string everyLifeMattersPrice;
    public string everyLifeMattersCurrency;

    public bool isSearchAndRescueDLC;
    public bool isSearchAndRescueDlcPurchased;
    public string searchAndRescuePrice;
    public string searchAndRescueCurrency;

    /// <summary>
    /// Purchase flags are not read back: only the store says what is bought.
    /// </summary>
    protected override void InitializeSingleton()
    {
        Preferences.setDefaultPreferences();

        isRateUsEnabled = PlayerPrefs.GetInt("isRateUsEnabled", 1) > 0;
        isPromoNotification = PlayerPrefs.GetInt("isPromoNotification", 1) > 0;
        isExtensionInitialized = PlayerPrefs.GetInt("isExtensionInitialized", 0) > 0;

        isFirstResponseDLC = PlayerPrefs.GetInt("isFirstResponseDlc", 0) > 0;
        isSpecialResourcesDLC = PlayerPrefs.GetInt("isSpecialResourcesDlc", 0) > 0;
        isEveryLifeMattersDLC = PlayerPrefs.GetInt("isEveryLifeMattersDlc", 0) > 0;
        isSearchAndRescueDLC = PlayerPrefs.GetInt("isSearchAndRescueDlc", 0) > 0;
    }
}
