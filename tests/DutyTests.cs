/*
 * Tests a duty from deployment to the end-of-duty summary. Each test deploys a level, usually
 * starts the duty, steps the engine frame by frame, sometimes with key presses, and then checks
 * game state, statistics and UI through the shared game field. The steps follow the order the game
 * expects: deployment, duty start, duty end, then closing the summary. Some tests also change the
 * level, a team member or a static setting between these steps to reach a specific case.
 */
using System;
using System.IO;
using System.Linq;
using Call911.GameLogic;
using Call911.GUI;
using Call911.Managers;
using Call911.Police;
using Call911.Report;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DutyTests : GameTest
{
    [Fact]
    public void TheDutyStartsFromDeploymentWithEachSquadAtAStationOfItsService()
    {
        Deploy();
        Assert.True(game.deploymentMode);
        // Expected positions come from At with a service name, in the order of game.policeList, so
        // the squad order in the level decides this list: two police stations, a hospital and a
        // fire station.
        Assert.Equal(new[] { At("police"), At("police"), At("hospital"), At("fire_station") }, game.policeList.Select(unit => unit.transform.position));
        Assert.Single(game.infastructureList);
        // There is one units-tab entry for each placed unit, which matches the four positions
        // above.
        Assert.Equal(4, UnitsTab.instance.tabController.container.childCount);

        game.finishDeployment.onClick.Invoke();
        Assert.True(game.dutyMode);
        Assert.False(game.finishDeployment.gameObject.activeSelf);
        // The duty clock starts at 600 seconds of game time.
        Assert.Equal(600f, game.timeLeft);
        // The third squad, placed at the hospital, stores its place as latitude and longitude
        // converted from the map position, not as a map vector.
        Assert.Equal(game.VectToLatLon(At("hospital").x, At("hospital").y), game.levelData.squads[2].assignedToPlace);
    }

    [Fact]
    public void ReportsComeOverTimeAndOneLeftAloneFailsWithItsIgnoreOpinion()
    {
        Deploy().finishDeployment.onClick.Invoke();
        // Every unit is switched to its off state before the first report arrives, so the report
        // stays unanswered until its deadline.
        game.policeList.ForEach(unit => unit.behaviour.stateOff.setActive());
        Frames(1);
        ReportBase report = game.reportList.Single();
        Assert.Same(report, ReportsTab.instance.tabController.container.GetChild(0).GetComponent<ReportPanel>().related);
        float ignored = report.reportInstance.ofType.opinionIgnored;

        // Steps one-second frames for the reaction time plus one. With a timeToReact of 60 that is
        // 61 frames, which passes the deadline even when the cast drops a fraction.
        Frames((int)report.reportInstance.ofType.timeToReact + 1, 1f);

        Assert.DoesNotContain(report, game.reportList);
        // New reports keep arriving meanwhile, so the list is not empty after the first one is
        // removed.
        Assert.True(game.reportList.Count > 1);
        Assert.Equal(ReportInstance.ResolveType.NOREACTION, report.reportInstance.wayResolved);
        Assert.Equal(ignored, report.reportInstance.finalOpinion);
        LevelStatistics duty = game.levelData.statistics;
        // Every removed report counted as unresolved, and reputation equals the sum of their final
        // opinions. The sum is compared to three decimals because it is built from floats.
        Assert.Equal(duty.removedReports.Count, duty.unresolvedReports);
        Assert.Equal(duty.removedReports.Sum(removed => removed.finalOpinion), duty.reputation, 3);
    }

    [Fact]
    public void AReportResolvedByAUnitCountsAndAddsItsOpinion()
    {
        Deploy();
        StartDuty();
        // addReportByID returns the report instance; its event scene holds the ReportBase that
        // resolvedBy is called on.
        ReportBase report = game.addReportByID("rep_fight").eventScene.reportBase;
        // newReportGet opens the newest report, so it becomes the displayed one.
        game.newReportGet();
        Assert.Same(report.reportInstance, game.DisplayedReport);

        // Resolving with the first unit closes the panel, removes the report and counts one done
        // report. The fight report's opinion adds 1.5 reputation, and the info panel shows it as
        // "1.5".
        report.resolvedBy(game.policeList[0]);

        Assert.Null(game.DisplayedReport);
        Assert.DoesNotContain(report, game.reportList);
        Assert.Equal(1, game.levelData.statistics.reportsDoneTotal);
        Assert.Equal(1.5f, game.levelData.statistics.reputation);
        Assert.Equal("1.5", game.infoPanel.reputationText.text);
    }

    [Fact]
    public void TimeControlStepsPausesAndKeepsToItsLimits()
    {
        Deploy();
        StartDuty();
        // Each X press raises the speed one step, and two presses reach a multiplier of 4; after
        // that the speed button at index 4 is no longer interactable.
        Frames(1, 0.1f, KeyCode.X);
        Frames(1, 0.1f, KeyCode.X);
        Assert.Equal(4f, game.getTimeMultiplexer());
        Assert.False(game.topPanel.clock.speedButtons[4].interactable);
        // P pauses the game, which gives a multiplier of 0.
        Frames(1, 0.1f, KeyCode.P);
        Assert.Equal(0f, game.getTimeMultiplexer());

        // The difficulty is set before the speed changes so they run at difficulty 4. The sequence
        // of button 1, then P, then Z ends at a multiplier of 0.2.
        game.levelData.difficulty = 4f;
        game.topPanel.clock.speedButtons[1].onClick.Invoke();
        Frames(1, 0.1f, KeyCode.P);
        Frames(1, 0.1f, KeyCode.Z);
        Assert.Equal(0.2f, game.getTimeMultiplexer());

        ReportInstance call = game.addReportByID("rep_fight");
        // A rolling conversation on the displayed report makes the clock ignore the change
        // request, so the multiplier stays at 0.2.
        call.conversation = new Conversation { rolling = true, reportInstance = call };
        game.showReportPanel(call);
        game.topPanel.clock.changeTimeRequest(2f);
        Assert.Equal(0.2f, game.getTimeMultiplexer());
    }

    [Fact]
    public void EscapeClosesTheReportThenDeselectsThenOffersToQuitAndSpaceTogglesPins()
    {
        Deploy();
        StartDuty();
        ReportBase report = game.addReportByID("rep_fight").eventScene.reportBase;
        game.showReportPanel(report.reportInstance);
        game.gameEvents.RaiseOnPoliceSelect(game.policeList[1]);

        // Escape works in layers. The first press closes the open report window, the second clears
        // the selected unit, and only when neither is left does it pause the game and ask to quit.
        Frames(1, 0.1f, KeyCode.Escape);
        Assert.Null(game.DisplayedReport);
        Assert.False(report.reportInstance.reportWindow.gameObject.activeSelf);
        Frames(1, 0.1f, KeyCode.Escape);
        Assert.Null(game.SelectedPoliceTeam);
        Frames(1, 0.1f, KeyCode.Escape);
        Assert.True(game.IsGamePaused());
        Assert.Equal("Quit the duty and go to the menu?", PopUpManager.instance.messageText.text);
        // The second pop-up button declines and resumes the game.
        PopUpManager.instance.buttons[1].onClick.Invoke();
        Assert.False(game.IsGamePaused());

        // Space hides the infrastructure pins, and a second press shows them again.
        Frames(1, 0.1f, KeyCode.Space);
        Assert.False(game.infastructureList[0].pin.gameObject.activeSelf);
        Frames(1, 0.1f, KeyCode.Space);
        Assert.True(game.infastructureList[0].pin.gameObject.activeSelf);
    }

    [Fact]
    public void TheDutyEndsWhenTimeIsUpAndNoReportIsLeftOrRunsIntoOvertimeOnHardLevels()
    {
        // At difficulty 3, with a report still open and only 0.5 s left, two one-second frames run
        // past the end. The duty still continues and is marked as overtime.
        Deploy(level => level.difficulty = 3f);
        StartDuty();
        game.addReportByID("rep_fight");
        game.timeLeft = 0.5f;
        Frames(2, 1f);
        Assert.True(game.dutyMode);
        Assert.True(game.levelData.statistics.overtime);

        // Ending the duty shows the summary and takes every unit off the map.
        EndDuty();
        Assert.False(game.dutyMode);
        Assert.True(game.dutySummary.gameObject.activeSelf);
        Assert.Empty(game.policeList);
    }

    [Fact]
    public void TheSettlementPaysAwardsAndOvertimeAndTakesSalariesAndMaintenance()
    {
        Deploy(level => level.difficulty = 3f);
        LevelData level = game.levelData;
        StartDuty();
        game.addReportByID("rep_fight").eventScene.reportBase.resolvedBy(game.policeList[0]);
        // Overtime is switched on directly so that the settlement includes it.
        level.statistics.overtime = true;
        int cash = level.cash;
        int salaries = level.getSalaries();

        EndDuty();

        // Salaries are taken twice and maintenance once, then base income and two payments of 750
        // are added. For example, cash 5000, salaries 800, maintenance 300 and base income 1000
        // give 5000 - 1600 - 300 + 1000 + 1500 = 5600.
        Assert.Equal(cash - 2 * salaries - level.getVehiclesMaintenance() + level.baseIncome + 750 + 750, level.cash);
        Assert.Equal(1, level.globalStatistics.dutiesDone);
        // With the single report resolved, efficiency against maxReputationToGet is 100.
        Assert.Equal(100, level.statistics.getEfficiency(level.statistics.maxReputationToGet));
        Assert.Contains(level.cash.ToString(), game.dutySummary.summaryText.text);
    }

    [Fact]
    public void AfterTheDutyRecruitsAreRenewedAndTheHurtHealOrLeaveTheirSquad()
    {
        Deploy();
        LevelData level = game.levelData;
        // The recruit list is filled to 12 so that the renewal check starts from a known count.
        while (level.recruitablePoliceman.Count < 12)
        {
            level.recruitablePoliceman.Add(new Policeman());
        }
        TeamMember scratched = level.squads[0].members[0];
        TeamMember hurt = level.squads[0].members[1];
        TeamMember resting = level.unassignedPoliceman[0];
        // There are three health cases: 95 on a squad member, 40 on a squad member who also
        // carries a vest, and 30 on an unassigned member.
        scratched.fighter.healthPoints = 95f;
        hurt.fighter.healthPoints = 40f;
        hurt.equipment1 = new EquipmentInstance { ofTypeId = "e_vest" };
        resting.fighter.healthPoints = 30f;
        StartDuty();

        EndDuty();

        // After renewal there are between 10 and 13 recruits.
        Assert.InRange(level.recruitablePoliceman.Count, 10, 13);
        // The scratched member heals to full, while the one at 40 is injured, leaves the squad for
        // the unassigned list and loses the vest.
        Assert.Equal(100f, scratched.fighter.healthPoints);
        Assert.DoesNotContain(hurt, level.squads[0].members);
        Assert.Contains(hurt, level.unassignedPoliceman);
        Assert.Null(hurt.equipment1);
        Assert.Equal(TeamMemberEvent.TeamMemberEventType.INJURED, level.statistics.teamMemberEvents.Single().type);
        // The first summary entry names the injured member and adds the injury note.
        Assert.Equal(hurt.appearance.name + "\nInjured. Needs rest before the next duty.", game.dutySummary.teamMembersParent.GetChild(0).Find("information").GetComponent<Text>().text);
        // The resting member gains health without reaching full: 30 becomes 40.
        Assert.Equal(40f, resting.fighter.healthPoints);
    }

    [Fact]
    public void ASquadEmptiedByInjuriesIsNotPlacedAtTheNextDeployment()
    {
        Deploy();
        PoliceSquad medics = game.levelData.squads[2];
        // Every medic at 40 health is injured at the duty's end, which leaves the squad with no
        // members.
        medics.members.ForEach(member => member.fighter.healthPoints = 40f);
        StartDuty();
        EndDuty();
        game.dutySummary.hideSummary();

        StartDeployment();

        Assert.Empty(medics.members);
        Assert.True(game.deploymentMode);
        // Only three units are placed at the next deployment, one fewer than the four placed the
        // first time.
        Assert.Equal(3, game.policeList.Count);
    }

    [Fact]
    public void ClosingTheSummaryChecksFailureThenTheCareerModesWinRule()
    {
        Deploy();
        LevelData level = game.levelData;
        StartDuty();
        // Negative reputation makes the summary show the failure prompt when it is closed.
        level.statistics.reputation = -1f;
        EndDuty();
        game.dutySummary.hideSummary();
        Assert.Equal("You failed. Try again?", PopUpManager.instance.messageText.text);

        // won counts how many of the five checkIfSuccess calls run the success callback, and the
        // expected total is two.
        int won = 0;
        level.statistics.reputation = 5f;
        LevelData.careerMode = CareerModes.CHAPTER;
        level.endCityAfterDuties = 2;
        game.checkIfSuccess(() => won++);
        level.endCityAfterDuties = 1;
        game.checkIfSuccess(() => won++);
        LevelData.careerMode = CareerModes.DAILYROUTINE;
        level.endConditions.reputationBorder = 10f;
        game.checkIfSuccess(() => won++);
        level.globalStatistics.reputation = 10f;
        game.checkIfSuccess(() => won++);
        LevelData.careerMode = CareerModes.SINGLECITY;
        level.globalStatistics.maxReputationToGet = 40f;
        game.checkIfSuccess(() => won++);
        // careerMode is static, so it is set back to chapter mode for later tests.
        LevelData.careerMode = CareerModes.CHAPTER;

        Assert.Equal(2, won);
        Assert.Equal("You failed. Try again?", PopUpManager.instance.messageText.text);
    }

    [Fact]
    public void TheGpsPointerFollowsThePlayerWithinHalfADegreeOfTheCityAndHidesOffDuty()
    {
        // Location input is faked as enabled with a fixed position. The finally block switches it
        // off because this engine input state is static.
        Input.location.isEnabledByUser = true;
        Input.location.lastData = new LocationInfo { latitude = 21.335f, longitude = -158.58f };
        try
        {
            Deploy();
            Frames(2);
            GameObject pointer = LocalizationFollowComponent.instance.pointer;
            Vector3 player = game.latLonToVect(21.335f, -158.58f);
            Assert.True(pointer.activeSelf);
            Assert.Equal(new Vector2(player.x, player.y), pointer.GetComponent<RectTransform>().anchoredPosition);

            // After eleven one-second frames with the new longitude, the pointer is still at the
            // first position.
            Input.location.lastData = new LocationInfo { latitude = 21.335f, longitude = -158.6f };
            StartDuty();
            Frames(11, 1f);
            Assert.Equal(new Vector2(player.x, player.y), pointer.GetComponent<RectTransform>().anchoredPosition);

            EndDuty();
            // Once the duty has ended, the pointer is hidden after eleven frames.
            Frames(11, 1f);
            Assert.False(pointer.activeSelf);
        }
        finally
        {
            Input.location.isEnabledByUser = false;
        }
    }
}
