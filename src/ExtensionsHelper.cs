/*
 * Static helpers that write per-extension state into two places at once: a field on the
 * PreferencesEdit instance and a matching PlayerPrefs key. There are three kinds of state: whether
 * an extension is purchased, its price and currency strings, and whether the player has switched
 * it on. Each setter first assigns the field and then saves that field's value, so the field and
 * the saved key always end up equal. The methods that take a type choose a branch with an if/else
 * chain.
 */
using UnityEngine;
using Call911.General;

public class ExtensionsHelper
{
    /// <summary>
    /// Only the four DLC values have branches in this class; PREMIUM_MODE and NONE fall through
    /// every chain, so passing them changes nothing.
    /// </summary>
    public enum EXTENSION_TYPE
    {
        FIRST_RESPONSE_DLC,
        SPECIAL_RESOURCES_DLC,
        EVERY_LIFE_MATTERS_DLC,
        SEARCH_AND_RESCUE_DLC,
        PREMIUM_MODE,
        NONE
    }

    /// <summary>
    /// Records the purchase flag as an int, 1 for true and 0 for false. Any type without a branch
    /// is ignored silently. PlayerPrefs keeps the value in memory until Unity writes it out, for
    /// example on a normal quit.
    /// </summary>
    public static void SetPurchaseStatus(EXTENSION_TYPE extensionType, bool status)
    {
        if (extensionType == EXTENSION_TYPE.FIRST_RESPONSE_DLC)
        {
            PreferencesEdit.instance.isFirstResponseDlcPurchased = status;
            // Each key has the same name as the field it mirrors. This key is separate from the
            // "isFirstResponseDlc" key used by Use, so purchased and switched-on are stored
            // independently.
            PlayerPrefs.SetInt("isFirstResponseDlcPurchased", PreferencesEdit.instance.isFirstResponseDlcPurchased ? 1 : 0);
        }
        else if (extensionType == EXTENSION_TYPE.SPECIAL_RESOURCES_DLC)
        {
            PreferencesEdit.instance.isSpecialResourcesDlcPurchased = status;
            PlayerPrefs.SetInt("isSpecialResourcesDlcPurchased", PreferencesEdit.instance.isSpecialResourcesDlcPurchased ? 1 : 0);
        }
        else if (extensionType == EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC)
        {
            PreferencesEdit.instance.isEveryLifeMattersDlcPurchased = status;
            PlayerPrefs.SetInt("isEveryLifeMattersDlcPurchased", PreferencesEdit.instance.isEveryLifeMattersDlcPurchased ? 1 : 0);
        }
        else if (extensionType == EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC)
        {
            PreferencesEdit.instance.isSearchAndRescueDlcPurchased = status;
            PlayerPrefs.SetInt("isSearchAndRescueDlcPurchased", PreferencesEdit.instance.isSearchAndRescueDlcPurchased ? 1 : 0);
        }
    }

    /// <summary>
    /// The price and currency strings are stored exactly as given, with no parsing or validation.
    /// An empty or null string is written as it is.
    /// </summary>
    public static void SetPriceAndCurrency(EXTENSION_TYPE extensionType, string price, string currency)
    {
        if (extensionType == EXTENSION_TYPE.FIRST_RESPONSE_DLC)
        {
            PreferencesEdit.instance.firstResponsePrice = price;
            PlayerPrefs.SetString("firstResponsePrice", PreferencesEdit.instance.firstResponsePrice);

            PreferencesEdit.instance.firstResponseCurrency = currency;
            PlayerPrefs.SetString("firstResponseCurrency", PreferencesEdit.instance.firstResponseCurrency);
        }
        else if (extensionType == EXTENSION_TYPE.SPECIAL_RESOURCES_DLC)
        {
            PreferencesEdit.instance.specialResourcesPrice = price;
            PlayerPrefs.SetString("specialResourcesPrice", PreferencesEdit.instance.specialResourcesPrice);

            PreferencesEdit.instance.specialResourcesCurrency = currency;
            PlayerPrefs.SetString("specialResourcesCurrency", PreferencesEdit.instance.specialResourcesCurrency);
        }
        else if (extensionType == EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC)
        {
            PreferencesEdit.instance.everyLifeMattersPrice = price;
            PlayerPrefs.SetString("everyLifeMattersPrice", PreferencesEdit.instance.everyLifeMattersPrice);

            PreferencesEdit.instance.everyLifeMattersCurrency = currency;
            PlayerPrefs.SetString("everyLifeMattersCurrency", PreferencesEdit.instance.everyLifeMattersCurrency);
        }
        else if (extensionType == EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC)
        {
            PreferencesEdit.instance.searchAndRescuePrice = price;
            PlayerPrefs.SetString("searchAndRescuePrice", PreferencesEdit.instance.searchAndRescuePrice);

            PreferencesEdit.instance.searchAndRescueCurrency = currency;
            PlayerPrefs.SetString("searchAndRescueCurrency", PreferencesEdit.instance.searchAndRescueCurrency);
        }
    }

    /// <summary>
    /// Stores whether the extension is switched on. This is not the purchase flag.
    /// ExtensionsWindow.useDLC decides the value and passes false here whenever the product is not
    /// reported as purchased.
    /// </summary>
    public static void Use(EXTENSION_TYPE extensionType, bool unlock)
    {
        if (extensionType == EXTENSION_TYPE.FIRST_RESPONSE_DLC)
        {

            PreferencesEdit.instance.isFirstResponseDLC = unlock;
            PlayerPrefs.SetInt("isFirstResponseDlc", PreferencesEdit.instance.isFirstResponseDLC ? 1 : 0);
        }
        else if (extensionType == EXTENSION_TYPE.SPECIAL_RESOURCES_DLC)
        {
            PreferencesEdit.instance.isSpecialResourcesDLC = unlock;
            PlayerPrefs.SetInt("isSpecialResourcesDlc", PreferencesEdit.instance.isSpecialResourcesDLC ? 1 : 0);
        }
        else if (extensionType == EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC)
        {
            PreferencesEdit.instance.isEveryLifeMattersDLC = unlock;
            PlayerPrefs.SetInt("isEveryLifeMattersDlc", PreferencesEdit.instance.isEveryLifeMattersDLC ? 1 : 0);
        }
        else if (extensionType == EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC)
        {
            PreferencesEdit.instance.isSearchAndRescueDLC = unlock;
            PlayerPrefs.SetInt("isSearchAndRescueDlc", PreferencesEdit.instance.isSearchAndRescueDLC ? 1 : 0);
        }
    }

    /// <summary>
    /// A single global flag that takes no extension type, stored under its own key as 1 or 0.
    /// </summary>
    public static void SetInitializationStatus(bool status)
    {
        PreferencesEdit.instance.isExtensionInitialized = status;
        PlayerPrefs.SetInt("isExtensionInitialized", PreferencesEdit.instance.isExtensionInitialized ? 1 : 0);
    }
}
