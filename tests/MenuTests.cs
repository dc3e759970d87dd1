/*
 * Drives the menu scene through its buttons, pop-ups and saved preferences, and checks both what
 * is shown and what is stored. Each test loads "Menu" through the EngineTest base, then calls
 * onClick handlers directly instead of simulating pointer input. Where a change only appears after
 * an update, the tests advance time with Frames or wait with Until. MenuButton and Label reach
 * controls under the portrait half of the first menu-button root, so those tests rely on the
 * portrait layout showing. PlayerPrefs serve as setup before Load and as the place where saved
 * choices are read back. Purchases are faked through BillingService.SetBoughtForTest and reset in
 * finally blocks, so later tests start unbought.
 */
using System;
using System.Linq;
using Call911.Managers;
using Stores;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : EngineTest
{
    /// <summary>
    /// Looks up a named button under the "Portrait" child of the first menu-button root; if that
    /// name is absent, Find returns null and the GetComponent call throws.
    /// </summary>
    private static Button MenuButton(string name)
    {
        return TipManager.instance.menuButtons[0].transform.Find("Portrait/" + name).GetComponent<Button>();
    }

    private static Text Label(Button button)
    {
        // Passing true includes inactive children, so the label is found even while its object is
        // hidden.
        return button.GetComponentInChildren<Text>(true);
    }

    [Fact]
    public void PreferencesComeFromPlayerPrefsOrTheirDefaults()
    {
        // Values are stored before Load so the scene reads them at start; cityID is cleared so the
        // stored string, not a value held from before, must be what appears.
        PlayerPrefs.SetInt("showTutorial", 0);
        PlayerPrefs.SetString("cityID", "26819236");
        PlayerPrefs.SetInt("isRateUsEnabled", 0);
        PlayerPrefs.SetInt("isSearchAndRescueDlc", 1);
        Preferences.cityID = null;

        Load("Menu");

        Assert.False(Preferences.showTutorial);
        Assert.Equal("26819236", Preferences.cityID);
        // lockOrientation, searchTowns, conversationsDB, the promo flag and the Every Life Matters
        // flag were never set, so these asserts pin their defaults.
        Assert.True(Preferences.lockOrientation);
        Assert.False(Preferences.searchTowns);
        Assert.Equal("reportConversation5", Preferences.conversationsDB);
        Assert.False(PreferencesEdit.instance.isRateUsEnabled);
        Assert.False(PreferencesEdit.instance.isPromoNotification);
        Assert.True(PreferencesEdit.instance.isSearchAndRescueDLC);
        Assert.False(PreferencesEdit.instance.isEveryLifeMattersDLC);
    }

    [Fact]
    public void AnAddOnIsUsableOnlyOnceBoughtAndItsUseIsSaved()
    {
        Load("Menu");
        GameObject window = GUIMenuManager.instance.extensionsWindow;
        ExtensionsWindow extensions = window.GetComponent<ExtensionsWindow>();
        // The window is opened through the menu button, and one frame lets it fill in its product
        // entries before the prices are read.
        MenuButton("Extensions").onClick.Invoke();
        Frames(1);
        PaidProductUI elm = extensions.everyLifeMattersDLC;
        Assert.Equal("2.99", elm.priceValueText.text);
        Assert.Equal("USD", elm.currencyText.text);
        // While unbought, the activation toggle must be off and not interactable.
        Assert.False(elm.activeToggle.interactable);
        Assert.False(elm.activeToggle.isOn);

        // Buying without a faked purchase only raises a pop-up and leaves the product unpurchased.
        elm.buyButton.onClick.Invoke();
        Assert.True(PopUpManager.instance.popUp.activeSelf);
        Assert.False(InAppPurchaseComponent.instance.IsPurchased("every_life_matters"));

        // The description button toggles: the first press shows the panel, the second hides it.
        elm.showDescriptionButton.onClick.Invoke();
        Assert.True(elm.descriptionPanel.activeSelf);
        elm.showDescriptionButton.onClick.Invoke();
        Assert.False(elm.descriptionPanel.activeSelf);
        // The premium entry has no buy button, no toggle and exactly one Text, yet its description
        // still opens.
        Assert.Null(extensions.premiumMode.buyButton);
        Assert.Null(extensions.premiumMode.GetComponentInChildren<Toggle>(true));
        Assert.Single(extensions.premiumMode.GetComponentsInChildren<Text>(true));
        extensions.premiumMode.showDescriptionButton.onClick.Invoke();
        Assert.True(extensions.premiumMode.descriptionPanel.activeSelf);

        // Marks the product bought in the billing service; the finally block resets it so the
        // state cannot carry into later tests.
        BillingService.SetBoughtForTest("every_life_matters", true);
        try
        {
            // Restoring purchases copies the bought state into the isEveryLifeMattersDlcPurchased
            // preference.
            extensions.restorePurchasesButton.onClick.Invoke();
            Assert.Equal(1, PlayerPrefs.GetInt("isEveryLifeMattersDlcPurchased"));
            // Deactivating and reactivating the window makes it read the purchase again, which is
            // what turns the toggle interactable.
            window.SetActive(false);
            window.SetActive(true);
            Assert.True(elm.activeToggle.interactable);

            // Switching the add-on on saves 1 and appends " ELM" to the version text;
            // setInactiveELMDLC reverses both.
            elm.activeToggle.isOn = true;
            Assert.Equal(1, PlayerPrefs.GetInt("isEveryLifeMattersDlc"));
            Assert.Equal("v1.0 ELM", GUIMenuManager.instance.versionDisplay.versionText.text);

            extensions.setInactiveELMDLC();
            Assert.False(elm.activeToggle.isOn);
            Assert.Equal(0, PlayerPrefs.GetInt("isEveryLifeMattersDlc"));
            Assert.Equal("v1.0", GUIMenuManager.instance.versionDisplay.versionText.text);
        }
        finally
        {
            BillingService.SetBoughtForTest("every_life_matters", false);
        }
    }

    [Fact]
    public void RateUsSavesThatItIsDoneOnlyForRateAndNever()
    {
        Load("Menu");
        RateUsComponent rateUs = RateUsComponent.instance;

        // The pop-up is opened by hand so that "later" has something to close.
        rateUs.popUp.SetActive(true);
        rateUs.rateLaterButton.onClick.Invoke();
        Assert.False(rateUs.popUp.activeSelf);
        // "Later" keeps rate-us enabled, while "never" stores 0; the default of 1 passed to GetInt
        // makes an unwritten key fail the check.
        Assert.True(PreferencesEdit.instance.isRateUsEnabled);

        rateUs.rateNeverButton.onClick.Invoke();
        Assert.Equal(0, PlayerPrefs.GetInt("isRateUsEnabled", 1));

        // The flag is re-enabled so the next check proves the rate button itself clears it.
        PlayerPrefs.SetInt("isRateUsEnabled", 1);
        rateUs.rateUsButton.onClick.Invoke();
        Assert.Equal(0, PlayerPrefs.GetInt("isRateUsEnabled", 1));
        // Rating opens a store link, which shows up as the last entry of Application.openedURLs.
        Assert.StartsWith("market://details?id=", Application.openedURLs.Last());
    }

    [Fact]
    public void FiveQuickTapsShowTheDebuggerAndCodesSwitchIt()
    {
        Load("Menu");
        MultipleClickInput taps = GUIMenuManager.instance.versionDisplay.GetComponent<MultipleClickInput>();
        GameObject debugger = MobileDebuggerComponent.instance.debugger[0];
        Assert.False(debugger.activeSelf);

        // Five clicks 0.3 s apart, at 0 to 1.2 s, form one quick burst for MultipleClickInput; one
        // frame then lets the debugger appear.
        for (int i = 0; i < 5; i++)
        {
            taps.OnPointerClick(new PointerEventData(null) { clickTime = i * 0.3f });
        }
        Frames(1);

        Assert.True(debugger.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("showDebugger"));
        Assert.Equal("1", debugger.GetComponent<DebuggerInfoComponent>().soundVolumeText.text);
        InputField code = debugger.transform.Find("Code").GetComponent<InputField>();
        // Codes are compared with case: "HideDebugger" leaves the debugger shown, and only
        // "hidedebugger" hides it and stores 0.
        code.onEndEdit.Invoke("HideDebugger");
        Assert.True(debugger.activeSelf);
        code.onEndEdit.Invoke("hidedebugger");
        Assert.False(debugger.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("showDebugger"));
    }

    [Fact]
    public void MenuButtonsOpenThePortraitWindowsAndBackClosesThem()
    {
        Load("Menu");
        GUIMenuManager menu = GUIMenuManager.instance;
        Assert.Equal("Free game", Label(MenuButton("FreeGame")).text);

        // With the portrait layout, Career opens the mobile window rather than the landscape one,
        // and FreeGame opens on top with the cities list moved under it.
        MenuButton("Career").onClick.Invoke();
        MenuButton("FreeGame").onClick.Invoke();
        Assert.True(menu.careerWindowMobile.activeSelf);
        Assert.False(menu.careerWindow.activeSelf);
        Assert.True(menu.freeGameMobileWindow.activeSelf);
        Assert.Same(menu.freeGameMobileWindow.transform, menu.citiesList.parent);

        // Escape held for one 0.25 s frame closes both stacked windows; the Close button does the
        // same in the next block.
        Frames(1, 0.25f, KeyCode.Escape);
        Assert.False(menu.careerWindowMobile.activeSelf);
        Assert.False(menu.freeGameMobileWindow.activeSelf);

        MenuButton("Career").onClick.Invoke();
        MenuButton("FreeGame").onClick.Invoke();
        MenuButton("Close").onClick.Invoke();
        Assert.False(menu.careerWindowMobile.activeSelf);
        Assert.False(menu.freeGameMobileWindow.activeSelf);

        // SizeBIG stores the enum's integer value under scaleMode.
        MenuButton("SizeBIG").onClick.Invoke();
        Assert.Equal((int)ScaleHelper.SCALE.BIG, PlayerPrefs.GetInt("scaleMode"));
    }

    [Fact]
    public void APromoLeadsToTheExtensionsWindowAndStopsPromos()
    {
        // The promo flag is set before load, and Until waits for external assets to finish so that
        // Career can raise the promo.
        PlayerPrefs.SetInt("isPromoNotification", 1);
        Load("Menu");
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        MenuButton("Career").onClick.Invoke();

        Assert.Equal("New cities and events wait in the extensions. Have a look?", PopUpManager.instance.messageText.text);
        // The first pop-up button accepts: the career window closes, extensions open and promos
        // are switched off.
        PopUpManager.instance.buttons[0].onClick.Invoke();

        Assert.False(GUIMenuManager.instance.careerWindowMobile.activeSelf);
        Assert.True(GUIMenuManager.instance.extensionsWindow.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("isPromoNotification", 1));
    }

    [Fact]
    public void NoPromoComesOverTheExtensionsWindowWhenAnAddOnIsSwitchedOnThere()
    {
        PlayerPrefs.SetInt("isPromoNotification", 1);
        BillingService.SetBoughtForTest("every_life_matters", true);
        try
        {
            Load("Menu");
            Until(() => !ExternalAssetsManager.instance.IsOnLoad);
            // Presses the second button of the pop-up shown after loading, before the extensions
            // window is opened.
            PopUpManager.instance.buttons[1].onClick.Invoke();
            MenuButton("Extensions").onClick.Invoke();
            Frames(1);
            // Switching the add-on on starts another asset load; the test waits for it to end and
            // expects no pop-up on top.
            GUIMenuManager.instance.extensionsWindow.GetComponent<ExtensionsWindow>().everyLifeMattersDLC.activeToggle.isOn = true;
            Until(() => !ExternalAssetsManager.instance.IsOnLoad);
            Assert.False(PopUpManager.instance.popUp.activeSelf);
        }
        finally
        {
            BillingService.SetBoughtForTest("every_life_matters", false);
        }
    }

    [Fact]
    public void TheSupportMailCarriesTheLogTail()
    {
        Load("Menu");
        // An error logged after load must appear in the mail body.
        Debug.LogError("route lost");

        MenuButton("Support").onClick.Invoke();
        // The first pop-up button confirms sending the mail.
        PopUpManager.instance.buttons[0].onClick.Invoke();

        string mail = Application.openedURLs.Last();
        Assert.StartsWith("mailto:support@example.com?subject=", mail);
        // The link must be percent-encoded, with spaces as %20 and the colon as %3A, and must
        // contain no '+'.
        Assert.DoesNotContain("+", mail);
        Assert.Contains("route%20lost", mail);
        Assert.Contains("Game%20version%3A%201.0", mail);
    }

    [Fact]
    public void TheErrorPopupOffersRetryAndQuitUnlessSignInFailed()
    {
        Load("Menu");
        PopUpManager popUps = PopUpManager.instance;

        NotificationHelper.displayErrorPopup("popup.message.loading_error");
        Assert.True(popUps.popUp.activeSelf);
        Assert.True(popUps.alertPanel.activeSelf);
        Assert.Equal("The game content could not be loaded.", popUps.messageText.text);
        // Of the three pop-up buttons, the first is hidden and the second and third are shown; the
        // second clears the error and closes the pop-up, and the third requests quit.
        Assert.Equal(new[] { false, true, true }, popUps.buttons.Select(button => button.gameObject.activeSelf));
        Assert.False(popUps.cancelButton.gameObject.activeSelf);
        Assert.True(NotificationHelper.isError);

        popUps.buttons[1].onClick.Invoke();
        Assert.False(NotificationHelper.isError);
        Assert.False(popUps.popUp.activeSelf);

        NotificationHelper.displayErrorPopup("popup.message.loading_error");
        popUps.buttons[2].onClick.Invoke();
        Assert.True(Engine.quitRequested);

        // With an authentication error flagged, the same call shows no pop-up.
        AchievementManager.instance.isAuthenticationError = true;
        NotificationHelper.displayErrorPopup("popup.message.loading_error");
        Assert.False(popUps.popUp.activeSelf);
    }

    [Fact]
    public void TheLoaderShowsTheTipOfTheDayAndHidesTheMenu()
    {
        Load("Menu");
        TipManager tips = TipManager.instance;

        // Showing the loader replaces the menu buttons with the mobile loader and a tip.
        NotificationHelper.displayLoader("Loading");

        Assert.Equal("Loading", tips.loaderMobile.GetComponentInChildren<Text>().text);
        Assert.True(tips.tipMobile.activeSelf);
        // The pattern only checks that the tip starts with a capital followed by a lower-case
        // letter, so any tip passes.
        Assert.Matches("^[A-Z][a-z]", tips.iPhone.GetComponentInChildren<Text>().text);
        Assert.True(tips.abortButtonMobile.gameObject.activeSelf);
        Assert.False(tips.menuButtons[0].activeSelf);

        // Abort hides the loader and the tip and brings the menu buttons back.
        tips.abortButtonMobile.onClick.Invoke();
        Assert.False(tips.loaderMobile.activeSelf);
        Assert.False(tips.tipMobile.activeSelf);
        Assert.True(tips.menuButtons[0].activeSelf);
    }

    /// <summary>
    /// The README's `./run Menu play-duty`: from the menu, the DutyPlayer's taps play one duty to
    /// its settlement, and the game quits there.
    /// </summary>
    [Fact]
    public void TheReadmesPlayDutyStartPlaysOneDutyFromTheMenuToItsSettlement()
    {
        // Loads the scene with Engine directly instead of the Load helper. It then steps at 30
        // frames per second with one DutyPlayer tap per step, until quit is requested or 60
        // seconds of wall-clock time pass on the stopwatch.
        Engine.LoadScene("Menu");
        DutyPlayer player = new DutyPlayer();
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!Engine.quitRequested && clock.Elapsed.TotalSeconds < 60)
        {
            Engine.Step(1f / 30f);
            player.Tap();
        }

        // Stopping on the time limit instead of a quit request fails here.
        Assert.True(Engine.quitRequested);
        Assert.True(GameManager.instance.dutySummary.gameObject.activeSelf);
    }
}
