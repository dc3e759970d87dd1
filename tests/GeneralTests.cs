/*
 * Small shared helpers are checked one at a time, each test building its own objects and asserting
 * one helper's results: an angle filter, a dictionary wrapper, singleton replacement, guarded
 * division, child and component walkers, and looping scenario music.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameLogic;
using Assets.Scripts.General;
using Call911.General;
using Call911.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GeneralTests : EngineTest
{
    [Fact]
    public void TheAngleFilterAveragesAcrossTheWrapAtZero()
    {
        FilterHelper filter = new FilterHelper();
        // Seeded at 350, the expected values fit an average of the last two samples taken the
        // short way round the circle: 350 and 10 meet at 0 (360), then 10 and 20 give 15.
        filter.init(350, 2);

        Assert.Equal(0, filter.angle(10), 3);
        Assert.Equal(15, filter.angle(20), 3);
    }

    [Fact]
    public void NiceDictionaryKeepsTheFirstValueAndNamesAMissingKey()
    {
        NiceDictionary<string, int> ids = new NiceDictionary<string, int>();
        ids.Add("a", 1);
        // A second Add for a present key is expected not to throw and to leave the first value, 1,
        // in place.
        ids.Add("a", 2);

        Assert.Equal(1, ids["a"]);
        NiceKeyNotFoundException<string> missing = Assert.Throws<NiceKeyNotFoundException<string>>(() => ids["b"]);
        Assert.Equal("b", missing.Key);
        Assert.StartsWith("b - ", missing.ToString());
    }

    [Fact]
    public void ALaterSingletonReplacesTheEarlierOneAndItsObject()
    {
        NotificationManager first = new GameObject("First").AddComponent<NotificationManager>();
        GameObject firstObject = first.gameObject;
        // The newer instance is expected to take over the static instance and destroy the older
        // one's whole GameObject, which Unity's overloaded equality then reports as null.
        NotificationManager second = new GameObject("Second").AddComponent<NotificationManager>();

        Assert.Same(second, NotificationManager.instance);
        Assert.True(firstObject == null);
        Assert.True(first.IsNull());

        UnityEngine.Object.DestroyImmediate(second.gameObject);
        Assert.Null(NotificationManager.instance);
    }

    [Fact]
    public void SafeDivGivesZeroForANonPositiveDivisor()
    {
        Assert.Equal(2f, 6f.SafeDiv(3));
        // A negative divisor gives 0 just as 0 does, not a negative quotient.
        Assert.Equal(0f, 5f.SafeDiv(-2));
        Assert.Equal(0f, 5f.SafeDiv(0));
    }

    [Fact]
    public void ActionsReachTheRightComponentsAndChildren()
    {
        GameObject parent = new GameObject("Parent");
        parent.AddComponent<Text>();
        GameObject shown = new GameObject("Shown");
        shown.AddComponent<Text>();
        shown.transform.SetParent(parent.transform);
        // The third Text sits on an inactive child, so the two calls differ only by the flag: two
        // components without it and all three with it, 2 + 3 = 5 in the shared list.
        GameObject hidden = Inactive("Hidden", parent.transform);
        hidden.AddComponent<Text>();
        new GameObject("Grandchild").transform.SetParent(shown.transform);

        List<Text> texts = new List<Text>();
        parent.PerformActionOnChildren<Text>(texts.Add);
        Assert.Equal(2, texts.Count);
        parent.PerformActionOnChildren<Text>(texts.Add, true);
        Assert.Equal(5, texts.Count);

        List<string> children = new List<string>();
        // Only direct children are visited, the inactive one included, in sibling order; the
        // grandchild under Shown is left out.
        parent.transform.PerformActionOnChildren(child => children.Add(child.name));
        Assert.Equal(new[] { "Shown", "Hidden" }, children);

        int reached = 0;
        parent.AddComponent<Text>();
        // The parent now has two Text components, yet the throwing action runs once and the
        // exception does not leave the call, so a failure ends the walk.
        parent.transform.PerformActionOnComponents<Text>(text => { reached++; throw new InvalidOperationException(); });
        Assert.Equal(1, reached);
    }

    [Fact]
    public void ScenarioMusicLoopsUntilReset()
    {
        // Created inactive so the audio source is set before Unity runs the component's Awake,
        // which it defers until the object is activated.
        GameObject music = Inactive("Music");
        ScenarioEventBehaviour behaviour = music.AddComponent<ScenarioEventBehaviour>();
        behaviour.audioSource = music.AddComponent<AudioSource>();
        music.SetActive(true);

        ScenarioEventBehaviour.instance.playBackgroundMusic("Audio/bg_blizzard");
        Assert.NotNull(behaviour.audioSource.clip);
        Assert.True(behaviour.audioSource.loop);
        Assert.True(behaviour.audioSource.isPlaying);

        behaviour.resetMusic();
        Assert.False(behaviour.audioSource.isPlaying);
        Assert.False(behaviour.audioSource.loop);
    }
}
