/*
 * Walks the tutorial's phases through a new player's first duty. Each test loads a game flagged as
 * a new player, starts deployment and duty, and then raises the events or advances the frames each
 * phase waits for. Phase reads the shared TutorialManager instance, so every assertion sees the
 * state left by the step before it. Finishing or skipping is expected to clear the tutorial and
 * store showTutorial as 0 in PlayerPrefs.
 */
using System.Linq;
using Call911.Managers;
using Call911.Report;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
    private static TutorialManager.TUTORIAL_PHASE Phase
    {
        get { return TutorialManager.instance.state; }
    }

    [Fact]
    public void ANewPlayersTutorialAdvancesOnTheActionsItWaitsForUntilTheDutyEnds()
    {
        LoadGame(newPlayer: true);
        TutorialManager tutorial = TutorialManager.instance;
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.STARTDUTY, Phase);
        Assert.Equal("Place your units, then press Finish deployment.", tutorial.stepText.text);
        StartDeployment();
        StartDuty();
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.SELECT, Phase);
        Assert.True(tutorial.isRolling());
        // While the tutorial is rolling at SELECT, canStartDuty is expected to be false.
        Assert.False(tutorial.canStartDuty());

        game.gameEvents.RaiseOnPoliceSelect(game.policeList[0]);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.NEWREPORT, Phase);
        // With rep_fight at popularity 1, the single frame that follows is expected to produce
        // exactly one report.
        game.reportGenerator.reportTypes["rep_fight"].popularity = 1f;
        game.reportGenerator.updatePopularity();
        Frames(1);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.NEWREPORTCLICK, Phase);
        ReportBase report = game.reportList.Single();
        Assert.True(tutorial.isRolling());

        game.newReportGet();
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.REPORTRESOLVED, Phase);
        report.resolvedBy(game.policeList[0]);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.ANSWERCALL, Phase);
        Frames(1);
        // The first call is left ringing. After 17 seconds a different conversation is expected to
        // be ringing in its place.
        Conversation missed = game.newCallButton.ringing;
        Assert.NotNull(missed);
        Frames(17, 1f);
        Conversation call = game.newCallButton.ringing;
        Assert.NotNull(call);
        Assert.NotSame(missed, call);

        AnswerThrough();
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.CONVRESOLVED, Phase);
        // Resolving the answered call's report, 25 seconds later, ends the guided steps at ENDDUTY
        // and stops the rolling.
        Frames(25, 1f);
        call.reportInstance.eventScene.reportBase.resolvedBy(game.policeList[0]);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.ENDDUTY, Phase);
        Assert.False(tutorial.isRolling());

        EndDuty();
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.OFF, Phase);
        Assert.Equal(string.Empty, tutorial.stepText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("showTutorial", 1));
    }

    [Fact]
    public void AReportOverBeforeItIsOpenedAndACallReportThatFailsLeadTheTutorialOn()
    {
        LoadGame(newPlayer: true);
        StartDeployment();
        StartDuty();
        game.gameEvents.RaiseOnPoliceSelect(game.policeList[0]);
        game.reportGenerator.reportTypes["rep_fight"].popularity = 1f;
        game.reportGenerator.updatePopularity();
        Frames(1);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.NEWREPORTCLICK, Phase);

        // Resolving the report before it is opened moves NEWREPORTCLICK straight to ANSWERCALL,
        // skipping REPORTRESOLVED.
        game.reportList.Single().resolvedBy(game.policeList[0]);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.ANSWERCALL, Phase);
        Frames(1);
        Conversation call = game.newCallButton.ringing;
        AnswerThrough();
        Frames(25, 1f);
        // Zeroing the reaction time makes the call's report fail with NOREACTION, and the tutorial
        // must still reach ENDDUTY.
        call.reportInstance.timeLeftToReact = 0f;
        Frames(1);

        Assert.Equal(ReportInstance.ResolveType.NOREACTION, call.reportInstance.wayResolved);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.ENDDUTY, Phase);
    }

    [Fact]
    public void TheTutorialIsSkippedFromTheQuitPopupAndTheDutyGoesOn()
    {
        LoadGame(newPlayer: true);
        StartDeployment();
        StartDuty();

        // Quitting during the tutorial opens a skip prompt, and its first button confirms the
        // skip. A time multiplier of 1 shows the duty carries on at normal speed.
        game.QuitDuty();
        Assert.Equal("Skip the tutorial? It won't be shown again.", PopUpManager.instance.messageText.text);
        PopUpManager.instance.buttons[0].onClick.Invoke();

        Assert.Equal(TutorialManager.TUTORIAL_PHASE.OFF, Phase);
        Assert.False(TutorialManager.instance.isRolling());
        Assert.False(Preferences.showTutorial);
        Assert.Equal(0, PlayerPrefs.GetInt("showTutorial", 1));
        Assert.Equal(1f, game.getTimeMultiplexer());
    }
}
