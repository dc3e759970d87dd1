/*
 * Small input and display components are driven directly through their handlers, or through
 * simulated frames and keys, and what each shows or does is checked.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class InputComponentsTests : EngineTest
{
    [Fact]
    public void TheFpsCounterShowsTheFramesOfTheLastSecond()
    {
        FPSComponent fps = new GameObject("FPS").AddComponent<FPSComponent>();
        fps.testText1 = fps.gameObject.AddComponent<Text>();

        // Nine frames of 0.25 s cover 2.25 s; the last second holds four of them, hence "4".
        Frames(9, 0.25f);

        Assert.Equal("4", fps.testText1.text);
    }

    [Fact]
    public void MultipleClicksFireOnlyWhenEachFollowsTheLastInTime()
    {
        MultipleClickInput input = new GameObject("Logo").AddComponent<MultipleClickInput>();
        input.numOfClicks = 3;
        input.maxClickDeltaTime = 0.5f;
        input.action = new UnityEvent();
        int fired = 0;
        input.action.AddListener(() => fired++);

        // The 0.6 s gap from 0.4 to 1.0 breaks the first run before it reaches three clicks, so
        // only the later run, with gaps of 0.5 and 0.4, fires.
        foreach (float time in new[] { 0f, 0.4f, 1.0f, 1.5f, 1.9f, 2.3f })
        {
            input.OnPointerClick(new PointerEventData(null) { clickTime = time });
        }

        Assert.Equal(1, fired);
    }

    [Fact]
    public void TheTimeControlPanelTogglesOnEachClick()
    {
        TimeControlPanelComponent panel = new GameObject("TimeControl").AddComponent<TimeControlPanelComponent>();
        panel.timeControlPanelAnimator = panel.gameObject.AddComponent<Animator>();

        // The panel is expected to start hidden, since the first click leaves isHidden false.
        panel.OnPointerClick(null);
        Assert.False(panel.isHidden);
        panel.OnPointerClick(null);
        Assert.True(panel.isHidden);
    }

    [Fact]
    public void PrintOrHomeTakesAScreenshotButOOnlyInTheEditor()
    {
        new GameObject("Screenshoter").AddComponent<Screenshoter>();
        string screenshots = Path.Combine(Application.persistentDataPath, "Screenshots");

        // Outside the editor, O is expected to do nothing, while Print creates the Screenshots
        // folder with one PNG.
        Frames(1, 0.25f, KeyCode.O);
        Assert.False(Directory.Exists(screenshots));
        Frames(1, 0.25f, KeyCode.Print);
        Assert.Single(Directory.GetFiles(screenshots, "*.png"));
    }
}
