/*
 * Tests of the menu start: loading the calls bundle, the player profile and maps, add-on cities
 * and their packs, failures from corrupt content, lost connection or sign-in, and achievements.
 * Each test drives the Menu scene through the EngineTest helpers and waits until
 * ExternalAssetsManager stops loading before it reads state. Files are written into
 * Application.persistentDataPath beforehand to stand for earlier runs, and a second StartMenu
 * checks what a later start does with what the first one saved. Every test that turns on add-ons
 * or cuts the connection restores it in a finally block, so the next test starts from the base
 * state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Call911.Managers;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

public class ContentTests : EngineTest
{
    /// <summary>
    /// City ids of a fresh campaign, in the order the menu lists them.
    /// </summary>
    private static readonly string[] baseCities = { "150921582", "151364049", "153388690", "26819236", "61785451", "158368533" };

    private static void StartMenu()
    {
        Load("Menu");
        // Loading the Menu scene alone is not enough; the content load runs over later frames, so
        // the wait is needed before anything is read.
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
    }

    /// <summary>
    /// City ids in campaign order, read from the loaded profile.
    /// </summary>
    private static List<string> Cities()
    {
        return PlayerProfileManager.profileInstance.campaign.levelList.Select(city => city.cityId).ToList();
    }

    /// <summary>
    /// Switches both add-on packs together, each by its pack name and its flag name.
    /// </summary>
    private static void UseBothAddOns(bool use)
    {
        UseAddOn("every_life_matters", "isEveryLifeMattersDlc", use);
        UseAddOn("search_and_rescue", "isSearchAndRescueDlc", use);
    }

    [Fact]
    public void TheFirstStartLoadsTheCallsAndMapsAndSavesANewProfile()
    {
        StartMenu();

        Assert.True(AssetBundleManager.instance.isLoaded);
        Assert.True(AssetBundleManager.instance.assetBundle.Contains("call_1"));
        Assert.Equal(baseCities, Cities());
        // Only the first city starts unlocked; the second is locked.
        Assert.False(PlayerProfileManager.profileInstance.campaign.levelList[0].locked);
        Assert.True(PlayerProfileManager.profileInstance.campaign.levelList[1].locked);
        Assert.Equal(18, PlayerProfileManager.profileInstance.achievementList.Count);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerProfile.xml")));
        // The first start saves the profile and the first city's map image.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Maps", "150921582BCG.png")));
        Assert.Equal("150921582", GUIMenuManager.instance.citiesList.GetChild(0).GetComponentInChildren<Text>(true).text);
        Assert.Equal("v1.0", GUIMenuManager.instance.versionDisplay.versionText.text);
        Assert.False(TipManager.instance.loaderMobile.activeSelf);
        TipManager.instance.closeTipButtonMobile.onClick.Invoke();
        Assert.True(TipManager.instance.menuButtons[0].activeSelf);

        string map = Path.Combine(Application.persistentDataPath, "Maps", "150921582.xml");
        // The map file is overwritten with a stub; after a second start it must still hold that
        // text, so a map already on disk is kept rather than fetched again.
        File.WriteAllText(map, "<osm/>");
        StartMenu();
        Assert.Equal("<osm/>", File.ReadAllText(map));
    }

    [Fact]
    public void AddOnCitiesAreInsertedOnceBoughtAndRemovedAfter()
    {
        StartMenu();
        string career = Path.Combine(Application.persistentDataPath, "Career");
        Directory.CreateDirectory(career);
        // A career save for the first city with reputation 50.5 over a border of 40, and a Stories
        // save cut off mid-element; the menu must still start with both in place.
        File.WriteAllText(Path.Combine(career, "150921582.xml"), "<LevelData><globalStatistics><reputation>50.5</reputation></globalStatistics><reputationBorder>40</reputationBorder></LevelData>");
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Stories"));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Stories", "150921582.xml"), "<LevelData><globalStatistics><dutiesDone>3");

        UseBothAddOns(true);
        try
        {
            StartMenu();
            // With both add-ons, their four cities sit among the six base ones in this order; the
            // second city is unlocked and the fourth locked.
            Assert.Equal(new[] { "150921582", "campaign_miami", "151364049", "150921144", "153388690", "campaign_detroit", "26819236", "61785451", "158809705", "158368533" }, Cities());
            Assert.False(PlayerProfileManager.profileInstance.campaign.levelList[1].locked);
            Assert.True(PlayerProfileManager.profileInstance.campaign.levelList[3].locked);
        }
        finally
        {
            // Turning the add-ons off runs even if an assertion fails, so the later StartMenu and
            // other tests see only the base cities.
            UseBothAddOns(false);
        }

        StartMenu();
        Assert.Equal(baseCities, Cities());
    }

    [Fact]
    public void AddOnBundlesDownloadWhenMissingAndLoadOnTheNextStart()
    {
        UseBothAddOns(true);
        try
        {
            StartMenu();
            Assert.Equal(10, Cities().Count);
            // The first start downloads the elm pack file but loads no pack bundle; the packs load
            // only on the next start.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Bundles", "DLC", "elm")));
            Assert.Empty(AssetDLCManager.instance.bundles);

            StartMenu();
            Assert.True(AssetDLCManager.instance.isAssetExist("sar_2"));
            Assert.Equal("elm_1", AssetDLCManager.instance.getAsset<AudioClip>("elm_1").name);
            // Deleting the sar pack removes both its assets and its file.
            AssetDLCManager.instance.deleteLocalAssetBundle("sar");
            Assert.False(AssetDLCManager.instance.isAssetExist("sar_2"));
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Bundles", "DLC", "sar")));
        }
        finally
        {
            UseBothAddOns(false);
        }
    }

    [Fact]
    public void ACorruptCallsBundleShowsTheErrorAndTryAgainReloadsIt()
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Bundles"));
        // Text that is not a bundle, written where the calls bundle is looked for, so loading it
        // fails.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Bundles", "calls"), "not a bundle");
        // Signs in first, so the failure seen below comes from the bundle and not from sign-in.
        GooglePlayGames.PlayGamesPlatform.Instance.localUser.Authenticate(signedIn => { });

        StartMenu();
        Assert.False(AssetBundleManager.instance.isLoaded);
        Assert.Equal("The game content could not be loaded.", PopUpManager.instance.messageText.text);
        // No profile is created while the content failed.
        Assert.Null(PlayerProfileManager.profileInstance);

        // The second pop-up button is the retry; it loads the content again.
        PopUpManager.instance.buttons[1].onClick.Invoke();
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        Assert.True(AssetBundleManager.instance.isLoaded);
        Assert.Equal(baseCities, Cities());
    }

    [Fact]
    public void OfflineAtTheFirstStartTheMenuSaysSoAndTryAgainOnlineLoadsIt()
    {
        // Reachability is restored in finally before any assertion, so a failure here does not
        // leave the later tests offline.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            StartMenu();
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        Assert.Equal("No internet connection. Check it and try again.", PopUpManager.instance.messageText.text);
        // Nothing is saved as the calls bundle while offline.
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Bundles", "calls")));

        PopUpManager.instance.buttons[1].onClick.Invoke();
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        Assert.Equal(baseCities, Cities());
    }

    [Fact]
    public void AnAddOnPackThatCannotBeDownloadedOfflineKeepsItsFileAndSaysSo()
    {
        string bundles = Path.Combine(Application.persistentDataPath, "Bundles");
        Directory.CreateDirectory(Path.Combine(bundles, "DLC"));
        // The calls bundle is copied from the test build's content, so the base content can load
        // while offline.
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "content", "911mobile", "bundles", "android", "calls"), Path.Combine(bundles, "calls"));
        // An existing file for the elm pack, which an offline start must not overwrite.
        File.WriteAllText(Path.Combine(bundles, "DLC", "elm"), "an old pack");
        UseAddOn("every_life_matters", "isEveryLifeMattersDlc");
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            StartMenu();
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            UseAddOn("every_life_matters", "isEveryLifeMattersDlc", false);
        }
        // The old pack file is kept, and the pop-up reports the missing connection.
        Assert.Equal("an old pack", File.ReadAllText(Path.Combine(bundles, "DLC", "elm")));
        Assert.StartsWith("No internet connection.", PopUpManager.instance.messageText.text);
    }

    [Fact]
    public void AFailedSignInOffersTheStoreRetryAndQuit()
    {
        StartMenu();
        // Counts the achievement entries loaded for the menu.
        Assert.Equal(18, AchievementManager.instance.allAchievements.Count);
        PopUpManager popUps = PopUpManager.instance;

        // A failed sign-in sets the error flag and shows a pop-up without a cancel button.
        AuthenticationHelper.authenticationResult(false);
        Assert.True(AchievementManager.instance.isAuthenticationError);
        Assert.True(popUps.popUp.activeSelf);
        Assert.False(popUps.cancelButton.gameObject.activeSelf);
        // The first button opens the store page of the games app.
        popUps.buttons[0].onClick.Invoke();
        Assert.Equal("market://details?id=com.google.android.play.games", Application.openedURLs.Last());

        AuthenticationHelper.authenticationResult(false);
        // After a second failure, the retry button signs in, clears the error flag and hides the
        // pop-up; the wait lets the content load finish.
        popUps.buttons[1].onClick.Invoke();
        Assert.True(Social.localUser.authenticated);
        Assert.False(AchievementManager.instance.isAuthenticationError);
        Assert.False(popUps.popUp.activeSelf);
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
    }

    [Fact]
    public void TryAgainAfterASignInFailureWhileTheCallsLoadLoadsTheMenu()
    {
        // Loading is not waited for, so the sign-in failure arrives while the calls are still
        // loading.
        Load("Menu");
        Assert.False(AssetBundleManager.instance.isLoaded);
        AuthenticationHelper.authenticationResult(false);
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        // That load stops without creating a profile; the retry must then complete it.
        Assert.Null(PlayerProfileManager.profileInstance);

        PopUpManager.instance.buttons[1].onClick.Invoke();
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        Assert.Equal(baseCities, Cities());
    }

    [Fact]
    public void ASignInFailureDuringLoadingKeepsTheCallsBundle()
    {
        string bundle = Path.Combine(Application.persistentDataPath, "Bundles", "calls");
        Directory.CreateDirectory(Path.GetDirectoryName(bundle));
        // A valid calls bundle is copied in, so only the sign-in failure can stop the load.
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "content", "911mobile", "bundles", "android", "calls"), bundle);

        Engine.LoadScene("Menu");
        // The error flag is set before the first frame of the scene.
        AchievementManager.instance.isAuthenticationError = true;
        Frames(1);

        Assert.False(AssetBundleManager.instance.isLoaded);
        // The load stops, but the bundle file is not deleted.
        Assert.True(File.Exists(bundle));
    }

    [Fact]
    public void AchievementsCountToTheirThresholdAndShowAsBadges()
    {
        StartMenu();
        AchievementManager achievements = AchievementManager.instance;

        // The valor achievement needs 3: after 2 counts it is still locked, and the third unlocks
        // it; heart is unlocked without a count.
        achievements.checkAchievementState("achiv_valor", 1);
        achievements.checkAchievementState("achiv_valor", 1);
        Assert.False(PlayerProfileManager.profileInstance.getAchivBId("achiv_valor").unlocked);
        achievements.checkAchievementState("achiv_valor", 1);
        achievements.checkAchievementState("achiv_heart");
        StartMenu();
        achievements = AchievementManager.instance;
        // The restart reads the saved profile; line endings are normalised before the saved valor
        // entry is matched.
        Assert.Contains("<id>achiv_valor</id>\n      <valueCondition>3</valueCondition>\n      <currentValue>3</currentValue>", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerProfile.xml")).Replace("\r", ""));

        achievements.achievementButtonMobile.onClick.Invoke();
        Assert.True(achievements.achievementsWindowMobile.activeSelf);
        Badge[] badges = achievements.badgesGrid.GetComponentsInChildren<Badge>(true);
        Assert.Equal(18, badges.Length);
        // Only the two unlocked achievements, valor and heart, show a badge image with a sprite.
        Assert.Equal(2, badges.Count(badge => badge.imageBadge.gameObject.activeSelf && badge.imageBadge.sprite != null));
        Assert.Equal("achiv_heart_name", badges[1].title.GetComponent<LocalizationEditor.LELocalize>().localized_string_key);

        achievements.backButtonMobile.onClick.Invoke();
        // The grid is checked a frame after closing; after that frame it has no children.
        Frames(1);
        Assert.False(achievements.achievementsWindowMobile.activeSelf);
        Assert.Equal(0, achievements.badgesGrid.transform.childCount);

        // With achievements turned off, the button shows a message instead of the window; the
        // setting is restored at once so later tests see it on.
        Preferences.showAchievements = false;
        achievements.achievementButtonMobile.onClick.Invoke();
        Preferences.showAchievements = true;
        Assert.Equal("Sorry, achievements are not yet available.", PopUpManager.instance.messageText.text);
    }

    [Fact]
    public void UnlocksAndIncrementsReachThePlayGamesService()
    {
        StartMenu();
        List<string> logs = new List<string>();
        // Collects log messages to check the increment report below.
        Application.logMessageReceived += (condition, stackTrace, type) => logs.Add(condition);

        AchievementManager.instance.unlockAchievement("achiv_heart");
        AchievementManager.instance.setAchievementStat("stat_dutiesDone", 1, "achiv_meritorius");
        // Two of valor's 3 steps give 2 / 3 × 100 = 66.67 percent, both on the platform and in the
        // manager, while the achievement stays locked.
        GameCenterHelper.IncrementAchievementBy("achiv_valor", 2);
        GameCenterHelper.LoadAchievements();

        Assert.True(GameCenterHelper.IsAchievementUnlocked("YOUR_ACHIEVEMENT_ID_HEART"));
        Assert.False(GameCenterHelper.IsAchievementUnlocked("YOUR_ACHIEVEMENT_ID_VALOR"));
        Assert.Equal(200.0 / 3, GameCenterHelper.AchievementProgress("YOUR_ACHIEVEMENT_ID_VALOR"), 3);
        Assert.Equal(200.0 / 3, AchievementManager.instance.allAchievements["achiv_valor"].percentCompleted, 3);
        Assert.Contains("Google Play Games Service True: On Increment By 1 steps - id = achiv_meritorius", logs);

        // Incrementing intern by 15 unlocks it.
        GameCenterHelper.IncrementAchievementBy("achiv_intern", 15);
        Assert.True(AchievementManager.instance.allAchievements["achiv_intern"].unlocked);
    }

    [Fact]
    public void BackFromAWonCityTheMenuUnlocksTheNextCityAndOpensTheCareerOrTheExtensions()
    {
        Preferences.cityID = "150921582";
        // Back from the first city with a newly unlocked city, the menu unlocks the second city,
        // opens the career window and the rate pop-up, and resets the flag.
        ScenarioManager.canShowUnlockedCity = true;
        StartMenu();
        Assert.False(PlayerProfileManager.profileInstance.campaign.levelList[1].locked);
        Assert.True(GUIMenuManager.instance.careerWindow.activeSelf);
        Assert.True(RateUsComponent.instance.popUp.activeSelf);
        Assert.False(ScenarioManager.canShowUnlockedCity);

        // With the extensions flag set, the next start opens the extensions window instead of the
        // career window.
        ScenarioManager.canShowExtensions = true;
        StartMenu();
        Assert.False(PlayerProfileManager.profileInstance.campaign.levelList[1].locked);
        Assert.True(GUIMenuManager.instance.extensionsWindow.activeSelf);
        Assert.False(GUIMenuManager.instance.careerWindow.activeSelf);
    }
}
