// The "Menu" scene: the managers, windows and popups of the main menu, wired as the editor scene
// wires them.
using System;
using Call911.Assets;
using Call911.GUI;
using Call911.Managers;
using LocalizationEditor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// Builds the "Menu" scene in code; Scenes.Register gives Build to the engine under that name.
/// BuildTips, BuildPopUp, BuildOrientation and PathLine are public because the Game scene reuses
/// them.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// Order matters here, because later steps use objects from earlier ones. The menu buttons need
    /// the windows, and the orientation pairs need both button sets.
    /// </summary>
    public static void Build()
    {
        // The bundle managers start first, so their folders are set before anything loads.
        new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>().crcAndroid = 1644975459;
        // Each BundleDLC sets its bundle's name, crcAndroid and mbSize; both bundles use an mbSize
        // of 100.
        AssetDLCManager dlc = new GameObject("AssetDLCManager").AddComponent<AssetDLCManager>();
        dlc.everyLifeMattersDLC = new BundleDLC { name = "elm", crcAndroid = 2207545197, mbSize = 100 };
        dlc.searchAndRescueDLC = new BundleDLC { name = "sar", crcAndroid = 1003237229, mbSize = 100 };

        Transform canvas = Node("Canvas", null).transform;
        // The root node gets a Canvas component; the windows and buttons below are its children.
        canvas.gameObject.AddComponent<Canvas>();
        GameObject managers = new GameObject("Managers");

        PreferencesEdit preferences = managers.AddComponent<PreferencesEdit>();
        preferences.gameVersion = "1.0";
        // The Game scene sets only gameVersion on its PreferencesEdit, so timeToSearch is set only
        // in this scene.
        preferences.timeToSearch = 10;
        managers.AddComponent<InAppPurchaseComponent>();
        managers.AddComponent<GameContent>();
        managers.AddComponent<ExternalAssetsManager>();
        managers.AddComponent<PlayerProfileManager>();
        managers.AddComponent<InfoNotice>();
        PrefabsDatabase prefabs = managers.AddComponent<PrefabsDatabase>();
        // CityPrefab and DetectedCityTag are bare labelled buttons: the root carries the Button,
        // and its "Text" child is empty, so it gets no LELocalize.
        prefabs.prefabs["CityPrefab"] = () => LabelledButton("CityPrefab", null).gameObject;
        prefabs.prefabs["BadgePanel"] = BadgePanel;
        prefabs.prefabs["DetectedCityTag"] = () => LabelledButton("DetectedCityTag", null).gameObject;
        prefabs.prefabs["PathLine"] = PathLine;
        managers.AddComponent<GoogleAnalyticsV3>();
        managers.AddComponent<ConsoleManager>();
        managers.AddComponent<MapDownloader>();

        // One node holds both button sets. The landscape set starts inactive and the portrait set
        // active, and both are passed as a pair to BuildOrientation below.
        GameObject menuButtons = Node("MenuButtons", canvas);
        GameObject landscapeButtons = Node("Landscape", menuButtons.transform, false);
        GameObject portraitButtons = Node("Portrait", menuButtons.transform);
        // The TipManager is built before the menu buttons exist, so its menuButtons field is
        // filled further down.
        TipManager tips = BuildTips(managers, canvas);
        BuildPopUp(managers, canvas);

        GUIMenuManager menu = managers.AddComponent<GUIMenuManager>();
        menu.supportEmail = "support@example.com";
        menu.careerWindow = Node("CareerWindow", canvas, false);
        menu.careerWindowMobile = Node("CareerWindowMobile", canvas, false);
        // Each career window gets its own CityWindow and its own "Cities" container.
        menu.cityWindow = CityList(menu.careerWindow);
        menu.cityWindowMobile = CityList(menu.careerWindowMobile);
        menu.freeGameWindow = FreeGameWindow("FreeGameWindow", canvas);
        menu.freeGameMobileWindow = FreeGameWindow("FreeGameWindowMobile", canvas);
        // There is one cities list, under the landscape free-game window only, and both windows'
        // GameObjectSwitchComponents hold that same node. DutyPlayer taps the first child of this
        // list.
        menu.citiesList = Node("CitiesList", menu.freeGameWindow.transform).transform;
        menu.freeGameWindow.AddComponent<GameObjectSwitchComponent>().objectsList = new[] { menu.citiesList.gameObject };
        menu.freeGameMobileWindow.AddComponent<GameObjectSwitchComponent>().objectsList = new[] { menu.citiesList.gameObject };
        // The version label carries the VersionDisplay, which is then handed to the extensions
        // window. It also carries the tap trigger for the debugger.
        Text version = Label("Version", canvas);
        menu.versionDisplay = version.gameObject.AddComponent<VersionDisplay>();
        menu.versionDisplay.versionText = version;
        menu.extensionsWindow = ExtensionsWindow(canvas, menu.versionDisplay);

        AchievementManager achievements = managers.AddComponent<AchievementManager>();
        achievements.achievementsWindow = Node("AchievementsWindow", canvas, false);
        achievements.achievementsWindowMobile = Node("AchievementsWindowMobile", canvas, false);
        // As with the cities list, one badges grid under the landscape window is listed by both
        // achievement windows' switch components, and each window gets its own Back button.
        achievements.badgesGrid = Node("BadgesGrid", achievements.achievementsWindow.transform);
        achievements.achievementsWindow.AddComponent<GameObjectSwitchComponent>().objectsList = new[] { achievements.badgesGrid };
        achievements.achievementsWindowMobile.AddComponent<GameObjectSwitchComponent>().objectsList = new[] { achievements.badgesGrid };
        achievements.backButton = LabelledButton("Back", achievements.achievementsWindow.transform, "menu.back");
        achievements.backButtonMobile = LabelledButton("Back", achievements.achievementsWindowMobile.transform, "menu.back");

        MobileMenuManager mobileMenu = managers.AddComponent<MobileMenuManager>();
        // The mobile menu holds seven windows: both career, both free-game, the single extensions
        // window and both achievement windows.
        mobileMenu.layoutsList = new[] { menu.careerWindow, menu.careerWindowMobile, menu.freeGameWindow, menu.freeGameMobileWindow, menu.extensionsWindow, achievements.achievementsWindow, achievements.achievementsWindowMobile };
        // Each button set opens its own layout's career and free-game windows and returns its
        // Achievements button, which the AchievementManager keeps per layout. Both sets open the
        // same extensions window.
        achievements.achievementButton = MenuButtons(landscapeButtons, menu, mobileMenu, menu.careerWindow, menu.freeGameWindow);
        achievements.achievementButtonMobile = MenuButtons(portraitButtons, menu, mobileMenu, menu.careerWindowMobile, menu.freeGameMobileWindow);
        // Set only now, once both button sets exist under menuButtons.
        tips.menuButtons = new[] { menuButtons };

        MobileDebuggerComponent debugger = managers.AddComponent<MobileDebuggerComponent>();
        // The debugger panel starts inactive; ending an edit in its Code field passes the typed
        // text to checkDebuggerCode.
        DebuggerInfoComponent info = Node<DebuggerInfoComponent>("Debugger", canvas, false);
        info.soundVolumeText = Label("SoundVolume", info.transform);
        info.musicVolumeText = Label("MusicVolume", info.transform);
        debugger.debugger = new[] { info.gameObject };
        Node<InputField>("Code", info.transform).onEndEdit.AddListener(code => debugger.checkDebuggerCode(code));
        // The orientation label goes on the debugger panel. Four landscape/portrait pairs are
        // handed over: the button sets, then the career, free-game and achievement windows.
        BuildOrientation(managers, info.transform, Pair(landscapeButtons, portraitButtons), Pair(menu.careerWindow, menu.careerWindowMobile), Pair(menu.freeGameWindow, menu.freeGameMobileWindow), Pair(achievements.achievementsWindow, achievements.achievementsWindowMobile));
        // numOfClicks and maxClickDeltaTime set how many taps on the version label, and how close
        // together, fire the action. The action's one listener opens the debugger with
        // switchDebugger(true).
        MultipleClickInput taps = version.gameObject.AddComponent<MultipleClickInput>();
        taps.numOfClicks = 5;
        taps.maxClickDeltaTime = 0.5f;
        taps.action = new UnityEvent();
        taps.action.AddListener(() => debugger.switchDebugger(true));

        RateUsComponent rateUs = managers.AddComponent<RateUsComponent>();
        // The rate-us panel and pop-up start inactive; the pop-up holds the Rate, Later and Never
        // buttons.
        rateUs.alertPanel = Node("RateUsAlertPanel", canvas, false);
        rateUs.popUp = Node("RateUsPopUp", canvas, false);
        rateUs.rateUsButton = LabelledButton("Rate", rateUs.popUp.transform, "popup.rateus.rate");
        rateUs.rateLaterButton = LabelledButton("Later", rateUs.popUp.transform, "popup.rateus.later");
        rateUs.rateNeverButton = LabelledButton("Never", rateUs.popUp.transform, "popup.rateus.never");
    }

    /// <summary>
    /// Shared by both scenes: builds the tip and loader panels, all inactive, each in a plain and a
    /// Mobile form, and returns the TipManager so the caller sets menuButtons. DutyPlayer waits
    /// until both loader objects are inactive before finishing a deployment.
    /// </summary>
    public static TipManager BuildTips(GameObject managers, Transform canvas)
    {
        TipManager tips = managers.AddComponent<TipManager>();
        tips.tipsCount = 3;
        tips.loader = Node("Loader", canvas, false);
        Label("Text", tips.loader.transform);
        tips.loaderMobile = Node("LoaderMobile", canvas, false);
        Label("Text", tips.loaderMobile.transform);
        tips.tip = Node("Tip", canvas, false);
        tips.iPad = Node("iPad", tips.tip.transform);
        Label("Text", tips.iPad.transform);
        tips.tipMobile = Node("TipMobile", canvas, false);
        tips.iPhone = Node("iPhone", tips.tipMobile.transform);
        Label("Text", tips.iPhone.transform);
        // The Abort and Close buttons start inactive, one of each on the tip and one of each on
        // the mobile tip.
        tips.abortButton = LabelledButton("Abort", tips.tip.transform, "popup.button.Abort", false);
        tips.abortButtonMobile = LabelledButton("Abort", tips.tipMobile.transform, "popup.button.Abort", false);
        tips.closeTipButton = LabelledButton("CloseTip", tips.tip.transform, "popup.button.Close", false);
        tips.closeTipButtonMobile = LabelledButton("CloseTip", tips.tipMobile.transform, "popup.button.Close", false);
        // Automatic checking is turned off. Each pair sets a panel beside its mobile form: tip
        // with tipMobile, loader with loaderMobile.
        LayoutsSwitchComponent layouts = managers.AddComponent<LayoutsSwitchComponent>();
        layouts.isAutoCheckEnabled = false;
        layouts.layoutsContainer = new[] { Pair(tips.tip, tips.tipMobile), Pair(tips.loader, tips.loaderMobile) };
        return tips;
    }

    /// <summary>
    /// The device's orientation followed, with the scene's own landscape/portrait pairs; the mode
    /// is shown on infoParent.
    /// </summary>
    public static void BuildOrientation(GameObject managers, Transform infoParent, params Layout[] layouts)
    {
        ScreenOrientationComponent orientation = managers.AddComponent<ScreenOrientationComponent>();
        orientation.layoutsContainer = layouts;
        // Each call makes its own PortraitMode, and layouts may be empty, as in the Game scene.
        // The label has no text, so it gets no LELocalize.
        orientation.portrait = new PortraitMode();
        orientation.infoText = Label("Orientation", infoParent);
    }

    static Layout Pair(GameObject landscape, GameObject portrait)
    {
        // A Layout pairing a landscape object with its portrait counterpart.
        return new Layout { landscape = landscape, portrait = portrait };
    }

    public static void BuildPopUp(GameObject managers, Transform canvas)
    {
        // Shared by both scenes. The alert panel, the pop-up and its cities container start
        // inactive, and buttons A, B and C have empty labels. DutyPlayer presses buttons[0], the
        // "A" button, right after quitting a duty in the tutorial.
        PopUpManager popUps = managers.AddComponent<PopUpManager>();
        popUps.alertPanel = Node("AlertPanel", canvas, false);
        popUps.popUp = Node("PopUp", canvas, false);
        popUps.messageText = Label("Message", popUps.popUp.transform);
        popUps.citiesContainer = Node("Cities", popUps.popUp.transform, false).transform;
        popUps.buttons = new[] { LabelledButton("A", popUps.popUp.transform), LabelledButton("B", popUps.popUp.transform), LabelledButton("C", popUps.popUp.transform) };
        popUps.cancelButton = LabelledButton("Cancel", popUps.popUp.transform, "popUp.button.Cancel");
    }

    static CityWindow CityList(GameObject careerWindow)
    {
        // Adds one button per CareerModes value, named after that value and labelled with the key
        // "menu.career." plus the name. The foreach variable is fresh on each pass, so each
        // listener keeps its own mode; a value whose number is 1 calls setCareerMode(1).
        CityWindow cities = careerWindow.AddComponent<CityWindow>();
        cities.ActiveContainer = Node("Cities", careerWindow.transform).transform;
        foreach (Call911.GameLogic.CareerModes mode in Enum.GetValues(typeof(Call911.GameLogic.CareerModes)))
        {
            LabelledButton(mode.ToString(), careerWindow.transform, "menu.career." + mode).onClick.AddListener(() => cities.setCareerMode((int)mode));
        }
        return cities;
    }

    static GameObject FreeGameWindow(string name, Transform canvas)
    {
        // The window starts inactive; its Search button calls searchCity on that same
        // SingleGameWindow.
        SingleGameWindow window = Node<SingleGameWindow>(name, canvas, false);
        window.searchTownsToggle = Node<Toggle>("SearchTowns", window.transform);
        window.cityNameField = Node<InputField>("CityName", window.transform);
        LabelledButton("Search", window.transform, "menu.singlegame.search").onClick.AddListener(window.searchCity);
        return window.gameObject;
    }

    static GameObject ExtensionsWindow(Transform canvas, VersionDisplay versionDisplay)
    {
        // All products sit under the Controller panel. The premium mode is built with buyable
        // false, so it gets only Info and a description. The four DLCs also get Buy, Use, price
        // and currency.
        ExtensionsWindow window = Node<ExtensionsWindow>("ExtensionsWindow", canvas, false);
        window.versionDisplay = versionDisplay;
        window.freemiumVersionUI = Node("FreemiumVersion", window.transform);
        window.controllerUI = Node<PanelShapeComponent>("Controller", window.transform);
        window.restorePurchasesButton = LabelledButton("RestorePurchases", window.controllerUI.transform, "extensions.restore");
        window.premiumMode = Product("PremiumMode", window.controllerUI.transform, false);
        window.firstResponseDLC = Product("FirstResponse", window.controllerUI.transform);
        window.specialResourcesDLC = Product("SpecialResources", window.controllerUI.transform);
        window.everyLifeMattersDLC = Product("EveryLifeMatters", window.controllerUI.transform);
        window.searchAndRescueDLC = Product("SearchAndRescue", window.controllerUI.transform);
        return window.gameObject;
    }

    static PaidProductUI Product(string name, Transform parent, bool buyable = true)
    {
        // Every product gets an Info button and an inactive description panel. A buyable one also
        // gets a Buy button, a Use toggle the player cannot change (interactable false), and price
        // and currency labels with no text.
        PaidProductUI product = Node<PaidProductUI>(name, parent);
        product.showDescriptionButton = LabelledButton("Info", product.transform, "extensions.info");
        product.descriptionPanel = Node("Description", product.transform, false);
        if (buyable)
        {
            product.buyButton = LabelledButton("Buy", product.transform, "extensions.buy");
            product.activeToggle = Node<Toggle>("Use", product.transform);
            product.activeToggle.interactable = false;
            product.priceValueText = Label("Price", product.transform);
            product.currencyText = Label("Currency", product.transform);
        }
        return product;
    }

    /// <summary>
    /// A layout's set of menu buttons, opening that layout's windows; gives its Achievements button.
    /// </summary>
    static Button MenuButtons(GameObject set, GUIMenuManager menu, MobileMenuManager mobileMenu, GameObject careerWindow, GameObject freeGameWindow)
    {
        // The Achievements button is created first and returned. Support calls sendSupportMail,
        // and Close calls closeAll on the mobile menu.
        Button achievements = LabelledButton("Achievements", set.transform, "menu.achievements");
        MenuButton(set, "Career", careerWindow);
        MenuButton(set, "FreeGame", freeGameWindow);
        MenuButton(set, "Extensions", menu.extensionsWindow);
        LabelledButton("Support", set.transform, "menu.support").onClick.AddListener(menu.sendSupportMail);
        // One size button per ScaleHelper.SCALE value, each labelled with that value's key from
        // ScaleHelper.scaleText; its SizeOptionButtonComponent is told which scale it sets.
        foreach (ScaleHelper.SCALE scale in Enum.GetValues(typeof(ScaleHelper.SCALE)))
        {
            LabelledButton("Size" + scale, set.transform, ScaleHelper.scaleText[scale]).gameObject.AddComponent<SizeOptionButtonComponent>().scaleMode = scale;
        }
        LabelledButton("Close", set.transform, "menu.close").onClick.AddListener(mobileMenu.closeAll);
        return achievements;
    }

    /// <summary>
    /// The button picks its window once, in Awake, so a set's button opens its layout's window
    /// in either mode.
    /// </summary>
    static void MenuButton(GameObject menuButtons, string name, GameObject window)
    {
        // The button is created inactive and turned on only after both windows are set, so Awake
        // cannot run before the fields are filled. In the inactive landscape set, it still waits
        // for that set to turn on. Both fields get the same window.
        GameObject button = Node(name, menuButtons.transform, false);
        button.AddComponent<Button>();
        Label("Text", button.transform, "menu." + name);
        MobileMenuButtonComponent opens = button.AddComponent<MobileMenuButtonComponent>();
        opens.landscapeWindow = window;
        opens.portraitWindow = window;
        button.SetActive(true);
    }

    public static GameObject PathLine()
    {
        // Shared with the Game scene's "PathLine" entry: a VectorObject2D on the root is kept as
        // newline, with a LineEnding child.
        PathLineNew line = Node<PathLineNew>("PathLine", null);
        line.newline = line.gameObject.AddComponent<Vectrosity.VectorObject2D>();
        line.lineEnding = Node("LineEnding", line.transform).transform;
        return line.gameObject;
    }

    static GameObject BadgePanel()
    {
        Badge badge = Node<Badge>("BadgePanel", null);
        // Label adds LELocalize only when given text, so the empty title and description each get
        // one added here, with no key set.
        badge.title = Label("Title", badge.transform).gameObject;
        badge.title.AddComponent<LELocalize>();
        badge.description = Label("Description", badge.transform).gameObject;
        badge.description.AddComponent<LELocalize>();
        badge.imageBadge = Node<Image>("Image", badge.transform);
        // The light effects start inactive.
        badge.lightEffects = Node("LightEffects", badge.transform, false);
        return badge.gameObject;
    }
}
