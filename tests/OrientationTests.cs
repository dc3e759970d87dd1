/*
 * Builds small scenes from bare GameObjects to check how ScreenOrientationComponent,
 * LayoutsSwitchComponent and GameObjectSwitchComponent flip between paired landscape and portrait
 * objects, and loads the menu scene to check device rotation. Screen.orientation,
 * Input.deviceOrientation and AndroidJavaClass.accelerometerRotation are set directly to play the
 * device's part. The number of frames run after each change matters, because a switch with
 * auto-check on only catches up on later frames. Pair and Screens build the objects shared by the
 * first two tests.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OrientationTests : EngineTest
{
    /// <summary>
    /// Each pair starts in landscape: the portrait object is deactivated, so a correct switch has
    /// to turn it on.
    /// </summary>
    private static Layout Pair(string name)
    {
        Layout pair = new Layout { landscape = new GameObject(name + "Landscape"), portrait = new GameObject(name + "Portrait") };
        pair.portrait.SetActive(false);
        return pair;
    }

    private static ScreenOrientationComponent Screens(Layout pair, MonoBehaviour portraitOnly)
    {
        // The root is activated only after every field is set, so the component already has its
        // layouts, text and portrait list when it starts.
        GameObject root = Inactive("Orientation");
        ScreenOrientationComponent screens = root.AddComponent<ScreenOrientationComponent>();
        screens.layoutsContainer = new[] { pair };
        screens.infoText = root.AddComponent<Text>();
        // Registers portraitOnly as the MANAGEMENT behaviour, which the tests expect to be enabled
        // only in portrait.
        screens.portrait = new PortraitMode { behaviours = new[] { new PortraitComponent { id = PortraitMode.ID.MANAGEMENT, component = portraitOnly } } };
        root.SetActive(true);
        return screens;
    }

    [Fact]
    public void TheToggleSwapsEveryLayoutAndPortraitBehavioursRunOnlyInPortrait()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        Layout main = Pair("Main");
        Layout onEvent = Pair("Event");
        Layout polled = Pair("Polled");
        MonoBehaviour management = new GameObject("Management").AddComponent<FPSComponent>();
        ScreenOrientationComponent screens = Screens(main, management);
        LayoutsSwitchComponent follower = new GameObject("Follower").AddComponent<LayoutsSwitchComponent>();
        // The follower has auto-check off, so it changes only when the toggle tells it to; the
        // poller keeps auto-check on and catches up over frames.
        follower.isAutoCheckEnabled = false;
        follower.layoutsContainer = new[] { onEvent };
        LayoutsSwitchComponent poller = new GameObject("Poller").AddComponent<LayoutsSwitchComponent>();
        poller.layoutsContainer = new[] { polled };
        Frames(1);

        Assert.Equal("PORTRAIT", screens.infoText.text);
        Assert.True(main.portrait.activeSelf);
        Assert.False(main.landscape.activeSelf);
        Assert.True(polled.portrait.activeSelf);
        Assert.True(management.enabled);
        Assert.Same(management, screens.portrait.GetBehaviour(PortraitMode.ID.MANAGEMENT));

        // The click switches main and the follower at once, while the polling switch still shows
        // portrait until two more frames have run.
        screens.orientationCamera_Click();
        Assert.Equal(GameOrientation.ORIENTATION_MODE.LANDSCAPE, GameOrientation.current);
        Assert.True(main.landscape.activeSelf);
        Assert.False(main.portrait.activeSelf);
        Assert.False(management.enabled);
        Assert.True(onEvent.landscape.activeSelf);
        Assert.False(polled.landscape.activeSelf);

        Frames(2);
        Assert.True(polled.landscape.activeSelf);
        Assert.False(polled.portrait.activeSelf);
        Assert.Equal(GameOrientation.ORIENTATION_MODE.LANDSCAPE, GameOrientation.current);

        // Disabling and re-enabling the poller restarts it before the toggle back to portrait, and
        // three frames are then allowed for it to follow.
        poller.enabled = false;
        poller.enabled = true;
        screens.orientationCamera_Click();
        Frames(3);
        Assert.True(polled.portrait.activeSelf);
    }

    [Fact]
    public void WithAutoRotateOffTheScreenReturnsToTheDefaultRotation()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        Layout main = Pair("Main");
        Screens(main, new GameObject("Management").AddComponent<FPSComponent>());
        Frames(1);

        // The screen turned to landscape is back in portrait within two frames, and both the game
        // mode and the layout stay portrait.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Frames(2);

        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.Equal(GameOrientation.ORIENTATION_MODE.PORTRAIT, GameOrientation.current);
        Assert.True(main.portrait.activeSelf);
    }

    [Fact]
    public void WithTheLockOffTurningTheDeviceSwitchesTheMenusLayoutsWhileAutoRotateIsOn()
    {
        PlayerPrefs.SetInt("lockOrientation", 0);
        // With the lock off and accelerometer rotation at 0, turning the device leaves the
        // landscape career window hidden and the mobile tip showing.
        AndroidJavaClass.accelerometerRotation = 0;
        Load("Menu");
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        TipManager.instance.menuButtons[0].transform.Find("Portrait/Career").GetComponent<Button>().onClick.Invoke();
        GameObject career = Call911.Managers.GUIMenuManager.instance.careerWindow;

        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Frames(3);
        Assert.False(career.activeSelf);
        Assert.True(TipManager.instance.tipMobile.activeSelf);

        // Once rotation is 1, the screen follows the device to LandscapeLeft and the landscape
        // career window and tip replace the mobile ones.
        AndroidJavaClass.accelerometerRotation = 1;
        Frames(3);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        Assert.True(career.activeSelf);
        Assert.False(Call911.Managers.GUIMenuManager.instance.careerWindowMobile.activeSelf);
        Assert.True(TipManager.instance.tip.activeSelf);
        Assert.False(TipManager.instance.tipMobile.activeSelf);
    }

    [Fact]
    public void TurnedWhileTheMenuLoadsTheLandscapeLoaderTipCloseAndMenuButtonsServe()
    {
        PlayerPrefs.SetInt("lockOrientation", 0);
        Load("Menu");
        TipManager tips = TipManager.instance;
        // The device turns while the mobile loader is up; one half-second frame lets the landscape
        // loader and tip show the same texts as their portrait counterparts.
        Until(() => tips.loaderMobile.activeSelf);
        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Frames(1, 0.5f);
        Assert.True(tips.loader.activeSelf);
        Assert.Equal(tips.loaderMobile.GetComponentInChildren<Text>(true).text, tips.loader.GetComponentInChildren<Text>().text);
        Assert.Equal(tips.iPhone.GetComponentInChildren<Text>(true).text, tips.iPad.GetComponentInChildren<Text>().text);

        // After loading, the tip's close button is shown; closing it reveals the Landscape button
        // set instead of the portrait one, and its Career button opens the landscape career
        // window.
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        Assert.True(tips.closeTipButton.gameObject.activeSelf);
        tips.closeTipButton.onClick.Invoke();
        Transform buttons = tips.menuButtons[0].transform;
        Assert.True(buttons.Find("Landscape").gameObject.activeInHierarchy);
        Assert.False(buttons.Find("Portrait").gameObject.activeSelf);
        buttons.Find("Landscape/Career").GetComponent<Button>().onClick.Invoke();
        Assert.True(Call911.Managers.GUIMenuManager.instance.careerWindow.activeSelf);
    }

    [Fact]
    public void TheSharedObjectsMoveUnderTheSwitchThatIsEnabled()
    {
        GameObject shared = new GameObject("Shared");
        // After reparenting, localPosition stays (3, 4, 0), so the object keeps its offset from
        // the switch rather than its world position.
        shared.transform.localPosition = new Vector3(3, 4, 0);
        GameObject landscape = Inactive("Landscape");
        landscape.transform.position = new Vector3(100, 0, 0);
        landscape.AddComponent<GameObjectSwitchComponent>().objectsList = new[] { shared };

        landscape.SetActive(true);

        Assert.Same(landscape.transform, shared.transform.parent);
        Assert.Equal(new Vector3(3, 4, 0), shared.transform.localPosition);
    }
}
