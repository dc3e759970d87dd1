/*
 * Drives the store screen for four paid DLCs plus a premium-mode description panel. Start wires
 * each buy button to the InAppPurchaseComponent singleton, and also wires the restore button, the
 * description buttons and the on/off toggles. It then hides the freemium UI and fills the screen
 * with initUI. OnEnable refreshes the screen every time the window is shown. If the purchasing
 * service is not initialized, it also shows an error popup and retries initialization. initUI
 * fills prices first, then unlocks toggles for purchased products, then switches on the products
 * that are stored as enabled. This order matters because activeProduct ignores toggles that are
 * not interactable. Changing a toggle runs useDLC, which checks the purchase and persists the
 * state through ExtensionsHelper.Use.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtensionsWindow : MonoBehaviour
{
    /// <summary>
    /// This panel only gets a description-button listener below; it has no buy button or toggle
    /// wiring in this class.
    /// </summary>
    public PaidProductUI premiumMode;
    public PaidProductUI firstResponseDLC;
    public PaidProductUI specialResourcesDLC;
    public PaidProductUI everyLifeMattersDLC;
    public PaidProductUI searchAndRescueDLC;

    public Button restorePurchasesButton;

    /// <summary>
    /// Refreshed at the end of every useDLC call, whether or not the product was purchased.
    /// </summary>
    public VersionDisplay versionDisplay;
    public GameObject freemiumVersionUI;
    public PanelShapeComponent controllerUI;
    /// <summary>
    /// Unity runs OnEnable before Start on first activation, so initUI runs twice the first time
    /// the window appears. The first run happens before any toggle listener exists. Listeners are
    /// added only here and are never removed, so each one is attached once for the object's
    /// lifetime.
    /// </summary>
    void Start()
    {
        // Buy First Response
        if (firstResponseDLC.buyButton)
        {
            // The delegate captures the singleton instance that exists at this moment. If
            // InAppPurchaseComponent.instance is later replaced, this button still calls the old
            // object.
            firstResponseDLC.buyButton.onClick.AddListener(InAppPurchaseComponent.instance.BuyFirstResponseDLC);
        }

        // Buy Special Resources
        if (specialResourcesDLC.buyButton)
        {
            specialResourcesDLC.buyButton.onClick.AddListener(InAppPurchaseComponent.instance.BuySpecialResourcesDLC);
        }

        // Buy Every Life Matters
        if (everyLifeMattersDLC.buyButton)
        {
            everyLifeMattersDLC.buyButton.onClick.AddListener(InAppPurchaseComponent.instance.BuyEveryLifeMattersDLC);
        }

        // Buy Search And Rescue
        if (searchAndRescueDLC.buyButton)
        {
            searchAndRescueDLC.buyButton.onClick.AddListener(InAppPurchaseComponent.instance.BuySearchAndRescueDLC);
        }

        if (restorePurchasesButton)
        {
            // Goes through a wrapper method, so the singleton is looked up at click time rather
            // than captured at Start.
            restorePurchasesButton.onClick.AddListener(restorePurchases);
        }

        // DLC description panel
        if (firstResponseDLC.showDescriptionButton)
        {
            firstResponseDLC.showDescriptionButton.onClick.AddListener(firstResponseDLC_SwitchPanel);
        }

        if (specialResourcesDLC.showDescriptionButton)
        {
            specialResourcesDLC.showDescriptionButton.onClick.AddListener(specialResourcesDLC_SwitchPanel);
        }

        if (everyLifeMattersDLC.showDescriptionButton)
        {
            everyLifeMattersDLC.showDescriptionButton.onClick.AddListener(everyLifeMattersDLC_SwitchPanel);
        }

        if (searchAndRescueDLC.showDescriptionButton)
        {
            searchAndRescueDLC.showDescriptionButton.onClick.AddListener(searchAndRescueDLC_SwitchPanel);
        }

        if (premiumMode.showDescriptionButton)
        {
            premiumMode.showDescriptionButton.onClick.AddListener(premiumMode_SwitchPanel);
        }


        // Use DLC
        if (firstResponseDLC.activeToggle)
        {
            firstResponseDLC.activeToggle.onValueChanged.AddListener(useFirstResponseDLC);
        }

        if (specialResourcesDLC.activeToggle)
        {
            specialResourcesDLC.activeToggle.onValueChanged.AddListener(useSpecialResourcesDLC);
        }

        if (everyLifeMattersDLC.activeToggle)
        {
            everyLifeMattersDLC.activeToggle.onValueChanged.AddListener(useEveryLifeMattersDLC);
        }

        if (searchAndRescueDLC.activeToggle)
        {
            searchAndRescueDLC.activeToggle.onValueChanged.AddListener(useSearchAndRescueDLC);
        }

        // Hidden once at start; nothing else in this class shows it again.
        freemiumVersionUI.SetActive(false);

        // Runs after the toggle listeners are attached. Any toggle that initUI switches on here
        // fires its use callback. For Every Life Matters and Search And Rescue, that callback also
        // reloads external assets.
        initUI();
    }

    void restorePurchases()
    {
        InAppPurchaseComponent.instance.RestorePurchases();
    }

    /// <summary>
    /// The UI is refreshed before the initialization check. While the service is not ready, prices
    /// and purchase states show whatever InAppPurchaseComponent reports in that state.
    /// </summary>
    void OnEnable()
    {
        initUI();

        if (!InAppPurchaseComponent.instance.IsInitialized())
        {
            // A localized error popup is shown, then initialization is started again. Nothing here
            // waits for it to finish or refreshes the UI afterwards.
            Call911.General.Singleton<PopUpManager>.instance.displayPopUp(LocalizationEditor.LEManager.Get("popup.service.internet_error"), null, true);
            InAppPurchaseComponent.instance.InitializePurchasing();
        }
    }

    void useFirstResponseDLC(bool arg0) // arg0 - checked on/off
    {
        useDLC(InAppPurchaseComponent.instance.firstResponseDLC.id, ExtensionsHelper.EXTENSION_TYPE.FIRST_RESPONSE_DLC, arg0);
    }

    void useSpecialResourcesDLC(bool arg0)
    {
        useDLC(InAppPurchaseComponent.instance.specialResourcesDLC.id, ExtensionsHelper.EXTENSION_TYPE.SPECIAL_RESOURCES_DLC, arg0);
    }

    void useEveryLifeMattersDLC(bool arg0)
    {
        // After storing the state, the external assets are reloaded and both city windows have
        // their campaign screens cleared. This happens even if useDLC forced the stored value to
        // false. Each window is cleared only if GUIMenuManager and that window exist.
        useDLC(InAppPurchaseComponent.instance.everyLifeMattersDLC.id, ExtensionsHelper.EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC, arg0);
        Call911.General.Singleton<ExternalAssetsManager>.instance.load();
        if (Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance && Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindow)
            Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindow.clearCampaignScreen();

        if (Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance && Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindowMobile)
            Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindowMobile.clearCampaignScreen();
    }

    void useSearchAndRescueDLC(bool arg0)
    {
        // Uses the same reload-and-clear sequence as Every Life Matters. The other two DLCs skip
        // it.
        useDLC(InAppPurchaseComponent.instance.searchAndRescueDLC.id, ExtensionsHelper.EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC, arg0);
        Call911.General.Singleton<ExternalAssetsManager>.instance.load();
        if (Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance && Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindow)
            Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindow.clearCampaignScreen();

        if (Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance && Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindowMobile)
            Call911.General.Singleton<Call911.Managers.GUIMenuManager>.instance.cityWindowMobile.clearCampaignScreen();
    }

    /// <summary>
    /// Persists the toggle's value only when the product is reported as purchased; otherwise it
    /// stores false. The toggle itself is not reset here, so its visual state can differ from the
    /// stored state until the next initUI. Example: the toggle is flipped on for an unpurchased
    /// DLC, so Use(type, false) runs and the saved key becomes 0.
    /// </summary>
    void useDLC(string dlcID, ExtensionsHelper.EXTENSION_TYPE extensionType, bool arg0)
    {
        if (InAppPurchaseComponent.instance.IsPurchased(dlcID, true))
        {
            // the extension is purchased

            ExtensionsHelper.Use(extensionType, arg0);
        }
        else
        {
            // the extension is locked (obtaining...)
            ExtensionsHelper.Use(extensionType, false);
        }

        versionDisplay.setVersionInfo();
    }

    /// <summary>
    /// The order is required: prices first, then setPurchasedProductsUI makes toggles interactable,
    /// then setActiveProductsUI can switch them on. activeProduct does nothing on a toggle that is
    /// not interactable.
    /// </summary>
    void initUI()
    {
		setProductsPriceInfoUI();
        setPurchasedProductsUI();
        setActiveProductsUI();
    }

    /// <summary>
    /// Only ever sets toggles to interactable. A product that stops being reported as purchased
    /// keeps its interactable toggle from an earlier call.
    /// </summary>
    public void setPurchasedProductsUI()
    {
        // First Response
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.firstResponseDLC.id, true)) {
            unlockProduct(ExtensionsHelper.EXTENSION_TYPE.FIRST_RESPONSE_DLC);
        }

        // Special Resources
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.specialResourcesDLC.id, true))
        {
            unlockProduct(ExtensionsHelper.EXTENSION_TYPE.SPECIAL_RESOURCES_DLC);
        }

        // Every Life Matters
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.everyLifeMattersDLC.id, true))
        {
            unlockProduct(ExtensionsHelper.EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC);
        }

        // Search And Rescue
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.searchAndRescueDLC.id, true))
        {
            unlockProduct(ExtensionsHelper.EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC);
        }
    }

    /// <summary>
    /// Switches a toggle on only when the product is purchased and its stored enabled flag is true.
    /// This method never switches a toggle off. Because the flag is already true, the
    /// onValueChanged callback this may raise writes the same value back.
    /// </summary>
    public void setActiveProductsUI()
    {
        // First Response
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.firstResponseDLC.id, true) && Call911.General.Singleton<PreferencesEdit>.instance.isFirstResponseDLC)
        {
            activeProduct(ExtensionsHelper.EXTENSION_TYPE.FIRST_RESPONSE_DLC, true);
        }

        // Special Resources
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.specialResourcesDLC.id, true) && Call911.General.Singleton<PreferencesEdit>.instance.isSpecialResourcesDLC)
        {
            activeProduct(ExtensionsHelper.EXTENSION_TYPE.SPECIAL_RESOURCES_DLC, true);
        }

        // Every Life Matters
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.everyLifeMattersDLC.id, true) && Call911.General.Singleton<PreferencesEdit>.instance.isEveryLifeMattersDLC)
        {
            activeProduct(ExtensionsHelper.EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC, true);
        }

        // Search And Rescue
        if (InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.searchAndRescueDLC.id, true) && Call911.General.Singleton<PreferencesEdit>.instance.isSearchAndRescueDLC)
        {
            activeProduct(ExtensionsHelper.EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC, true);
        }
    }

    /// <summary>
    /// Copies price and currency text from InAppPurchaseComponent for the four DLCs. The
    /// premium-mode entry's text is left untouched.
    /// </summary>
    private void setProductsPriceInfoUI()
    {
        firstResponseDLC.priceValueText.text = InAppPurchaseComponent.instance.GetPrice(InAppPurchaseComponent.instance.firstResponseDLC.id);
        firstResponseDLC.currencyText.text = InAppPurchaseComponent.instance.GetCurrency(InAppPurchaseComponent.instance.firstResponseDLC.id);

        specialResourcesDLC.priceValueText.text = InAppPurchaseComponent.instance.GetPrice(InAppPurchaseComponent.instance.specialResourcesDLC.id);
        specialResourcesDLC.currencyText.text = InAppPurchaseComponent.instance.GetCurrency(InAppPurchaseComponent.instance.specialResourcesDLC.id);

        everyLifeMattersDLC.priceValueText.text = InAppPurchaseComponent.instance.GetPrice(InAppPurchaseComponent.instance.everyLifeMattersDLC.id);
        everyLifeMattersDLC.currencyText.text = InAppPurchaseComponent.instance.GetCurrency(InAppPurchaseComponent.instance.everyLifeMattersDLC.id);

        searchAndRescueDLC.priceValueText.text = InAppPurchaseComponent.instance.GetPrice(InAppPurchaseComponent.instance.searchAndRescueDLC.id);
        searchAndRescueDLC.currencyText.text = InAppPurchaseComponent.instance.GetCurrency(InAppPurchaseComponent.instance.searchAndRescueDLC.id);
    }

    /// <summary>
    /// Makes the product's toggle usable. PREMIUM_MODE and NONE match no branch and have no effect.
    /// </summary>
    public void unlockProduct(ExtensionsHelper.EXTENSION_TYPE productType)
    {
        if (productType == ExtensionsHelper.EXTENSION_TYPE.FIRST_RESPONSE_DLC)
        {
            firstResponseDLC.activeToggle.interactable = true;
        }
        else if (productType == ExtensionsHelper.EXTENSION_TYPE.SPECIAL_RESOURCES_DLC)
        {
            specialResourcesDLC.activeToggle.interactable = true;
        }
        else if (productType == ExtensionsHelper.EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC)
        {
            everyLifeMattersDLC.activeToggle.interactable = true;
        }
        else if (productType == ExtensionsHelper.EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC)
        {
            searchAndRescueDLC.activeToggle.interactable = true;
        }
    }

    /// <summary>
    /// Sets a toggle's visual state, but only if that toggle is already interactable. It is set to
    /// on only when isOn is true, the PreferencesEdit singleton exists and its enabled flag for
    /// that product is set; every other case forces it off. Assigning a new isOn value raises
    /// onValueChanged, so the use callback runs and persists that value.
    /// </summary>
    public void activeProduct(ExtensionsHelper.EXTENSION_TYPE productType, bool isOn)
    {
        if (productType == ExtensionsHelper.EXTENSION_TYPE.FIRST_RESPONSE_DLC && firstResponseDLC.activeToggle.interactable)
        {
            // The singleton is tested with Unity's object truth check. If no PreferencesEdit
            // object exists, the toggle is set to off instead of causing an error.
            if (isOn && Call911.General.Singleton<PreferencesEdit>.instance && Call911.General.Singleton<PreferencesEdit>.instance.isFirstResponseDLC)
            {
                firstResponseDLC.activeToggle.isOn = isOn;
            }
            else
            {
                firstResponseDLC.activeToggle.isOn = false;
            }
        }
        else if (productType == ExtensionsHelper.EXTENSION_TYPE.SPECIAL_RESOURCES_DLC && specialResourcesDLC.activeToggle.interactable)
        {
            if (isOn && Call911.General.Singleton<PreferencesEdit>.instance && Call911.General.Singleton<PreferencesEdit>.instance.isSpecialResourcesDLC)
            {
                specialResourcesDLC.activeToggle.isOn = isOn;
            }
            else
            {
                specialResourcesDLC.activeToggle.isOn = false;
            }
        }
        else if (productType == ExtensionsHelper.EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC && everyLifeMattersDLC.activeToggle.interactable)
        {
            if (isOn && Call911.General.Singleton<PreferencesEdit>.instance && Call911.General.Singleton<PreferencesEdit>.instance.isEveryLifeMattersDLC)
            {
                everyLifeMattersDLC.activeToggle.isOn = isOn;
            }
            else
            {
                everyLifeMattersDLC.activeToggle.isOn = false;
            }
        }
        else if (productType == ExtensionsHelper.EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC && searchAndRescueDLC.activeToggle.interactable)
        {
            if (isOn && Call911.General.Singleton<PreferencesEdit>.instance && Call911.General.Singleton<PreferencesEdit>.instance.isSearchAndRescueDLC)
            {
                searchAndRescueDLC.activeToggle.isOn = isOn;
            }
            else
            {
                searchAndRescueDLC.activeToggle.isOn = false;
            }
        }
    }

    /// <summary>
    /// These parameterless wrappers let each button's onClick listener open the panel that belongs
    /// to it.
    /// </summary>
    void firstResponseDLC_SwitchPanel()  { switchPanel(firstResponseDLC);  }
    void specialResourcesDLC_SwitchPanel() { switchPanel(specialResourcesDLC);  }
    void everyLifeMattersDLC_SwitchPanel() { switchPanel(everyLifeMattersDLC);  }
    void searchAndRescueDLC_SwitchPanel() { switchPanel(searchAndRescueDLC);  }
    void premiumMode_SwitchPanel() { switchPanel(premiumMode);  }

    /// <summary>
    /// Flips the description panel's visibility based on its current activeSelf value.
    /// </summary>
    void switchPanel(PaidProductUI ui)
    {
        if (ui.descriptionPanel.activeSelf)
        {
            ui.descriptionPanel.SetActive(false);
        }
        else
        {
            ui.descriptionPanel.SetActive(true);
        }
    }


    /// <summary>
    /// Turns the Every Life Matters toggle off through activeProduct. If the toggle was on, its
    /// callback stores false and reloads assets. If the toggle is not interactable, nothing
    /// changes.
    /// </summary>
    public void setInactiveELMDLC()
    {
        activeProduct(ExtensionsHelper.EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC, false);
    }

    /// <summary>
    /// Same as above, for Search And Rescue.
    /// </summary>
    public void setInactiveSARDLC()
    {
        activeProduct(ExtensionsHelper.EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC, false);
    }
}
