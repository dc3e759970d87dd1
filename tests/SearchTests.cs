/*
 * Plays a missing-person report whose search area is split into SearchCollider sectors. Police
 * units are moved onto sectors frame by frame to check search timing, discovery of the hidden
 * report, vehicle search buffs and the search tutorial. Duties are reached through GameTest's
 * Deploy, StartDuty, EndDuty and StartDeployment. The area field is set by Search, or directly in
 * the tutorial test, and Searched reads it, so one of those must run first. SearchIn puts units on
 * a sector and advances one second per frame, stopping early once the sector's parent is gone.
 */
using System.Collections.Generic;
using System.Linq;
using Call911.GameLogic;
using Call911.Managers;
using Call911.Police;
using Call911.Report;
using UnityEngine;
using Xunit;

public class SearchTests : GameTest
{
    private ReportBase area;

    /// <summary>
    /// A missing person hidden in a search area; only the first unit patrols.
    /// </summary>
    private SearchCollider[] Search()
    {
        // Every unit but the first is switched to its off state, so only policeList[0] patrols;
        // the missing-person report is then added.
        game.policeList.Skip(1).ToList().ForEach(each => each.behaviour.stateOff.setActive());
        area = game.addReport(game.reportGenerator.newReportByID("rep_missing"));
        return area.searchAreaPanel.GetComponentsInChildren<SearchCollider>();
    }

    private void SearchIn(SearchCollider sector, int frames, int units = 1)
    {
        // frames is an upper bound: the loop ends early when the sector's parent is missing or
        // inactive, which is how a cleared sector shows.
        for (int i = 0; i < frames && sector.transform.parent != null && sector.transform.parent.gameObject.activeSelf; i++)
        {
            // Each frame the first units are placed back on the sector before one frame of one
            // second runs.
            game.policeList.Take(units).ToList().ForEach(unit => unit.transform.position = sector.transform.position);
            Frames(1, 1f);
        }
    }

    private ReportBase Searched()
    {
        // The hidden report is held by the area's SEARCH element; the cast throws if that element
        // is not a SearchElement.
        return ((SearchElement)area.reportInstance.eventScene.elements["SEARCH"]).searchedReport;
    }

    [Fact]
    public void AnEmptySectorIsClearedAfterItsTimeAndTheReportsWaitMeanwhile()
    {
        Deploy();
        StartDuty();
        SearchCollider sector = Search().First(each => !each.containsReport);
        ReportBase searched = Searched();
        Assert.False(searched.gameObject.activeSelf);
        // A zero-length frame queues the area report without using up search time.
        Frames(1, 0f);
        Assert.Contains(area.reportInstance, game.queuedReportsList);
        float time = sector.remainedSearchTime;
        float react = searched.reportInstance.timeLeftToReact;
        PoliceSquad squad = game.policeList[0].squad;
        // With the SEARCH buff on the first vehicle type, one frame of one second removes 1.5 from
        // the sector's remaining time, while neither report's reaction time changes.
        squad.vehicles[0].ofType.buffs = "SEARCH";
        List<string> logs = new List<string>();
        Application.logMessageReceived += (condition, stackTrace, type) => logs.Add(condition);

        SearchIn(sector, 1);

        Assert.Equal(time - 1.5f, sector.remainedSearchTime, 3);
        Assert.Equal(react, searched.reportInstance.timeLeftToReact);
        Assert.Equal(react, area.reportInstance.timeLeftToReact);
        Assert.True(sector.transform.parent.GetComponent<Animator>().enabled);
        SearchIn(sector, 20);
        Assert.False(sector.transform.parent.gameObject.activeSelf);
        // Clearing the sector logs a radio line in the format built here, and the SEARCH element
        // remains because the report was not found.
        Assert.Contains("[Radio " + squad.getVoiceId() + "] " + squad.squadNo + ": " + LocalizationEditor.LEManager.Get("radio.sectorClear"), logs);
        Assert.True(area.reportInstance.eventScene.elements.ContainsKey("SEARCH"));
        // Expected buff values: 1.05 with the buff (argument false), 1 without it, and 5.5 for the
        // helicopter type (argument true).
        Assert.Equal(1.05f, squad.getVehBuff(false), 3);
        squad.vehicles[0].ofType.buffs = "";
        Assert.Equal(1f, squad.getVehBuff(true));
        squad.vehicles[0].ofTypeId = "v_helicopter";
        Assert.Equal(5.5f, squad.getVehBuff(true), 3);
    }

    [Fact]
    public void TheHoldingSectorShowsTheReportSendsThePatrolAndTheSquadsOnSiteThereAndIsNotSearchedAgain()
    {
        Deploy();
        StartDuty();
        SearchCollider sector = Search().Single(each => each.containsReport);
        ReportBase searched = Searched();
        // The hidden report sits within 0.5 of its sector, while the area marker is more than 3.5
        // away.
        Assert.True(Vector3.Distance(searched.transform.position, sector.transform.position) < 0.5f);
        Assert.True(Vector3.Distance(area.transform.position, sector.transform.position) > 3.5f);
        // Unit 1 is put on site at the area, and unit 2 is sent to the sector through the units
        // tab and a click; three units are then kept on the sector.
        game.policeList[1].behaviour.stateOnsite.setActive();
        area.reportInstance.eventScene.addSquad(game.policeList[1].squad);
        PressPanel(Call911.GUI.UnitsTab.instance.tabController, game.policeList[2]);
        Click(sector.transform.position);
        List<LogType> logged = new List<LogType>();
        Application.logMessageReceived += (condition, stackTrace, type) => logged.Add(type);

        SearchIn(sector, 20, 3);

        // Finding the report must log no exception; it shows and queues the report, retargets
        // units 0 and 1 to it, removes SEARCH and drops the area from reportList.
        Assert.DoesNotContain(LogType.Exception, logged);
        Assert.True(searched.gameObject.activeSelf);
        Assert.Contains(searched.reportInstance, game.queuedReportsList);
        Assert.Same(searched, game.policeList[0].behaviour.targetReport);
        Assert.Same(searched, game.policeList[1].behaviour.targetReport);
        Assert.False(area.reportInstance.eventScene.elements.ContainsKey("SEARCH"));
        Assert.DoesNotContain(area, game.reportList);
    }

    /// <summary>
    /// The duty after the first, on which the search tutorial comes.
    /// </summary>
    private void SearchTutorialDuty()
    {
        // Plays and ends one duty, clears the completed flag, then starts the next duty, which is
        // expected to open in the SEND_UNIT_TO_SEARCH phase.
        Deploy();
        StartDuty();
        EndDuty();
        Preferences.searchTutorialCompleted = false;
        StartDeployment();
        StartDuty();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheSearchTutorialWaitsForItsUnitStaysClearsAndFindsInTheNextSector(bool nextHoldsTheReport)
    {
        SearchTutorialDuty();
        TutorialManager tutorial = TutorialManager.instance;
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH, tutorial.state);
        // The tutorial's search area belongs to the last queued report.
        area = game.queuedReportsList.Last().eventScene.reportBase;
        SearchCollider[] sectors = area.searchAreaPanel.GetComponentsInChildren<SearchCollider>();
        SearchCollider first = sectors.First(each => !each.containsReport);
        // The next sector is chosen by whether it holds the report, so the two InlineData cases
        // cover both outcomes.
        SearchCollider next = sectors.Last(each => each.containsReport == nextHoldsTheReport);
        Frames(1, 0f);
        float time = first.remainedSearchTime;
        ReportBase searched = Searched();

        // Standing on the sector without the unit selected keeps the phase; after selection it
        // moves to STAY, and the remaining time is still its starting value after these three
        // frames.
        SearchIn(first, 1);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH, tutorial.state);
        game.SelectPolice(game.policeList[0]);
        SearchIn(first, 1);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.STAY, tutorial.state);
        SearchIn(first, 1);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.STAY, tutorial.state);
        Assert.Equal(time, first.remainedSearchTime);
        // Five more frames clear the sector and move the phase to NOTFOUND.
        SearchIn(first, 5);
        Assert.False(first.transform.parent.gameObject.activeSelf);
        Assert.Equal(TutorialManager.TUTORIAL_PHASE.NOTFOUND, tutorial.state);

        // Searching the next sector ends the tutorial, shows the report, stores completion and
        // stops canStartSearchTutorial from allowing a restart.
        SearchIn(next, 20);

        Assert.Equal(TutorialManager.TUTORIAL_PHASE.OFF, tutorial.state);
        Assert.True(searched.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("searchTutorialCompleted"));
        Assert.False(tutorial.canStartSearchTutorial());
    }

    [Fact]
    public void ASkippedSearchTutorialDoesNotComeAgain()
    {
        SearchTutorialDuty();
        Assert.True(TutorialManager.instance.searchTutorialEnabled);

        // Escape during the tutorial raises a pop-up whose first button skips it; the following
        // duty then has the tutorial off, no queued reports and the completed flag stored.
        Frames(1, 0.25f, KeyCode.Escape);
        PopUpManager.instance.buttons[0].onClick.Invoke();
        EndDuty();
        StartDeployment();
        StartDuty();

        Assert.Equal(TutorialManager.TUTORIAL_PHASE.OFF, TutorialManager.instance.state);
        Assert.Empty(game.queuedReportsList);
        Assert.Equal(1, PlayerPrefs.GetInt("searchTutorialCompleted"));
    }
}
