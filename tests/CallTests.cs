/*
 * Tests of incoming calls during a duty, run through the GameTest helpers: Deploy sets up a level,
 * optionally changing its data; StartDuty begins a shift; Frames advances the game, optionally
 * with a time step and a held key; Answer and AnswerThrough pick up a ringing call. The tests read
 * the shared game instance after each step. They check when calls ring, how the game speed changes
 * around a ringing call, what an answered or missed call leaves on the map, and how callers and
 * once-only calls are drawn from the scenario data.
 */
using System.Collections.Generic;
using System.Linq;
using Call911.GameLogic;
using Call911.Report;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CallTests : GameTest
{
    /// <summary>
    /// The call currently ringing on the new-call button; null while nothing rings.
    /// </summary>
    private Conversation Ringing
    {
        get { return game.newCallButton.ringing; }
    }

    [Fact]
    public void ACallRingsInTimeAndAnsweredItsDialogueLeadsToAReportOnTheMap()
    {
        // With the minimum and maximum call times both 30, the first call's ring time is fixed, so
        // the next frames can check both sides of it.
        Deploy(level => { level.answerCalls = true; level.callTimesMin = level.callTimesMax = 30f; });
        StartDuty();
        // After 29 frames of 1 nothing rings yet; two more frames pass the 30 mark and the call
        // must be ringing.
        Frames(29, 1f);
        Assert.Null(Ringing);
        Frames(2, 1f);
        Conversation call = Ringing;
        Assert.NotNull(call);
        // A ringing call slows the game to 0.2.
        Assert.Equal(0.2f, game.getTimeMultiplexer());

        Answer();
        TalkDetailsPanel talk = call.reportInstance.reportWindow.talkDetailsPanel;
        Frames(1);
        Assert.Same(call.reportInstance, game.DisplayedReport);
        Assert.Equal(call.path[0].caller, talk.callerText.text);
        Assert.False(talk.closeButton.gameObject.activeSelf);
        Assert.NotEqual(0, call.reportInstance.lat);
        // Each click picks the first answer and moves the dialogue on, until the conversation
        // stops rolling.
        while (call.rolling)
        {
            talk.answerButtons[0].onClick.Invoke();
        }
        // Once the dialogue is over, the speed is back to 1 and the close button shows after the
        // next frame.
        Assert.Equal(1f, game.getTimeMultiplexer());
        Frames(1);
        Assert.True(talk.closeButton.gameObject.activeSelf);

        // After 25 more frames the report's scene has been added to the game's report list;
        // resolving it with the first police unit must count one finished report.
        Frames(25, 1f);
        Assert.Contains(call.reportInstance.eventScene.reportBase, game.reportList);
        call.reportInstance.eventScene.reportBase.resolvedBy(game.policeList[0]);
        Assert.Equal(1, game.levelData.statistics.reportsDoneTotal);
    }

    [Fact]
    public void AnAnsweredMissingPersonCallBecomesASearchAreaThatAUnitSearches()
    {
        Deploy();
        StartDuty();
        game.startCall("gensearch");
        AnswerThrough();
        Vector3 place = game.latLonToVect(game.DisplayedReport.lat, game.DisplayedReport.lon);
        // Up to 30 frames, the first police unit is put back on the report's map position until a
        // report of type "marker" appears.
        for (int i = 0; i < 30 && !game.reportList.Any(report => report.reportInstance.ofType.type == "marker"); i++)
        {
            game.policeList[0].transform.position = place;
            Frames(1, 1f);
        }

        // One more frame after the marker appears, before its search area is read.
        Frames(1, 1f);

        ReportBase area = game.reportList.Single(report => report.reportInstance.ofType.type == "marker");
        // The search area replaces the original report: the report's scene object is hidden and
        // the area carries the same conversation.
        Assert.False(game.DisplayedReport.eventScene.reportBase.gameObject.activeSelf);
        Assert.Same(game.DisplayedReport.conversation, area.reportInstance.conversation);
        SearchCollider sector = area.searchAreaPanel.GetComponentsInChildren<SearchCollider>()[0];
        float time = sector.remainedSearchTime;
        // The unit is selected in the units tab and then sent by clicking the first search sector;
        // the loop waits up to 200 frames for that sector's remaining search time to drop.
        PressPanel(Call911.GUI.UnitsTab.instance.tabController, game.policeList[0]);
        Click(sector.transform.position);
        for (int i = 0; i < 200 && sector.remainedSearchTime == time; i++)
        {
            Frames(1, 1f);
        }
        Assert.True(sector.remainedSearchTime < time);
    }

    [Fact]
    public void AnsweredTheCallerSpeaksInTheVoiceTheCallsBundleHolds()
    {
        // The menu is loaded with showTutorial set to 0, the first city is clicked, and game is
        // taken from the GameManager that scene creates, so the call comes from the real calls
        // bundle.
        PlayerPrefs.SetInt("showTutorial", 0);
        Load("Menu");
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        Call911.Managers.GUIMenuManager.instance.citiesList.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Until(() => Call911.Managers.GameManager.instance != null);
        game = Call911.Managers.GameManager.instance;
        StartDeployment();
        StartDuty();
        // Waits up to 100 frames for a call to ring.
        for (int i = 0; i < 100 && Ringing == null; i++)
        {
            Frames(1, 1f);
        }
        Conversation call = Ringing;
        Answer();

        AudioSource voice = game.DisplayedReport.reportWindow.talkDetailsPanel.GetComponent<AudioSource>();
        Assert.True(voice.isPlaying);
        // The playing clip's name must match the call's audio entry.
        Assert.Equal(call.audio, voice.clip.name);
    }

    [Fact]
    public void TenDutiesInARowStillGiveNamedCallersAndRecruits()
    {
        Deploy(level => level.answerCalls = true);
        // Each of ten duties runs 120 frames of 5, answering every call that rings, then ends,
        // hides the summary and deploys again.
        for (int duty = 0; duty < 10; duty++)
        {
            StartDuty();
            for (int i = 0; i < 120; i++)
            {
                if (Ringing != null)
                {
                    AnswerThrough();
                }
                Frames(1, 5f);
            }
            EndDuty();
            game.dutySummary.hideSummary();
            StartDeployment();
        }
        // After all duties, a freshly drawn conversation must still have a caller and every
        // recruitable policeman a non-empty appearance name.
        Assert.NotNull(game.levelData.scenarioConversations.getConversation().caller);
        Assert.All(game.levelData.recruitablePoliceman, recruit => Assert.NotEqual("", recruit.appearance.name));
    }

    [Fact]
    public void CallsArePlacedAtTheCentreOrNextToAnotherReport()
    {
        Deploy();
        StartDuty();
        game.startCall("concert");
        Answer();
        // A "concert" call is placed exactly at the first point of interest listed under "park".
        MapPoint park = game.cityData.POIs["park"][0];
        Assert.Equal(park.lat, game.DisplayedReport.lat);
        Assert.Equal(park.lon, game.DisplayedReport.lon);

        ReportBase other = game.addReportByID("rep_fight").eventScene.reportBase;
        Conversation noise = game.levelData.scenarioConversations.loadConversationByID("mia1noise");
        // A call set next to another report must land within 0.002 of its latitude and is no
        // longer marked as randomly placed.
        noise.reportInstance.setCallNextToReport(other, 0.002f);
        Assert.InRange(noise.reportInstance.lat - other.reportInstance.lat, -0.002, 0.002);
        Assert.False(noise.reportInstance.randLocation);
    }

    [Fact]
    public void AMissedCallFailsAndTheGameSpeedReturns()
    {
        Deploy();
        StartDuty();
        // Sets the clock to speed 2 before the call, so the test can see that speed come back.
        game.topPanel.clock.changeTimeRequest(2f);
        game.startCall("gen10");
        Conversation call = Ringing;
        Assert.Equal("gen10", call.id);
        // A frame with X held and one with P held do not change the 0.2 speed of a ringing call.
        Frames(1, 0.1f, KeyCode.X);
        Frames(1, 0.1f, KeyCode.P);
        Assert.Equal(0.2f, game.getTimeMultiplexer());

        // Sixteen frames of 1 without answering: the call stops ringing, is failed, is resolved as
        // NOREACTION with the type's opinionIgnored, and the speed returns to 2.
        Frames(16, 1f);

        Assert.Null(Ringing);
        Assert.True(call.failed);
        Assert.Equal(ReportInstance.ResolveType.NOREACTION, call.reportInstance.wayResolved);
        Assert.Equal(call.reportInstance.ofType.opinionIgnored, call.reportInstance.finalOpinion);
        Assert.Equal(2f, game.getTimeMultiplexer());
    }

    [Fact]
    public void ACallThatRingsOnceIsNotGeneratedAgain()
    {
        Deploy();
        StartDuty();
        game.startCall("gen14");
        Answer();
        ScenarioConversations calls = game.levelData.scenarioConversations;
        // Answering gen14 records it as a once-only call; the next 60 draws from the scenario must
        // not give it again.
        Assert.Contains("gen14", calls.generatedOnceCalls);

        Assert.DoesNotContain("gen14", Enumerable.Range(0, 60).Select(i => calls.getConversation().id));
    }

    [Fact]
    public void ACallFollowsTheNodesItIsGivenAndItsCallerIsSomeoneNewToTheCity()
    {
        Deploy();
        // With the person database cleared, the caller's face is taken from outside the level's
        // generated faces.
        RandomPersonDatabase.instance = null;
        // The list holds face01 to face400 without face16, so face16 is the one face in that range
        // still unused, and the assertion below expects it as the caller's photo.
        game.levelData.generatedFaces = Enumerable.Range(1, 400).Where(i => i != 16).Select(i => string.Format("face{0:00}", i)).ToList();

        // The given node ids become the call's path in that order.
        Conversation call = game.levelData.scenarioConversations.loadConversationByID("gen10_3", new List<string> { "injured2", "whoi" });

        Assert.Equal(new[] { "injured2", "whoi" }, call.path.Select(node => node.id));
        Assert.Equal("face16", call.caller.photoName);
        // Loading gen10 by id alone gives a conversation without a caller.
        Assert.Null(game.levelData.scenarioConversations.loadConversationByID("gen10").caller);
    }
}
