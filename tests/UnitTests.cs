/*
 * Covers how units move and react during a duty: selection by tap, panel and Tab key, ground
 * routes and helicopter flight, arrival on site, patrol range, chasing a fleeing report, unloading
 * at a building, and buying and dismissing a reinforcement. Each test deploys and starts a duty,
 * drives input through Click, PressPanel and key frames, and then polls frames while the unit is
 * ONWAY. The polling is capped at a fixed count, so a stuck unit fails an assertion instead of
 * looping forever.
 */
using System.Collections.Generic;
using System.Linq;
using Call911.Behaviour;
using Call911.Follower;
using Call911.GameLogic;
using Call911.GUI;
using Call911.Managers;
using Call911.Police;
using Call911.Report;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

public class UnitTests : GameTest
{
    private PoliceBase Unit(int index)
    {
        return game.policeList[index];
    }

    [Fact]
    public void ATappedUnitSentToAPointDrivesThereAlongRoadsAndItsLineShrinks()
    {
        Deploy();
        StartDuty();
        // A tap selects unit 1 and a panel press selects unit 0. Each Tab then moves to the next
        // unit in list order: 0 → 1 → 2.
        Unit(1).GetComponentInChildren<PressGesture>().Press();
        Assert.Same(Unit(1), game.SelectedPoliceTeam);
        PressPanel(UnitsTab.instance.tabController, Unit(0));
        Assert.Same(Unit(0), game.SelectedPoliceTeam);
        Frames(1, 0.1f, KeyCode.Tab);
        Assert.Same(Unit(1), game.SelectedPoliceTeam);
        Frames(1, 0.1f, KeyCode.Tab);
        Assert.Same(Unit(2), game.SelectedPoliceTeam);
        Vector3 target = At("fire_station");

        Click(target);

        List<Pathfinding.GraphNode> path = Unit(2).GetComponent<GroundFollower>().myPath.path;
        Assert.True(path.Count > 2);
        // Zip pairs every path node with the one before it. Each pair must be joined by a graph
        // connection, so the route follows roads rather than a straight line.
        Assert.All(path.Skip(1).Zip(path, (next, previous) => previous.connections.Contains(next)), Assert.True);
        PathLineNew line = game.cityData.GetComponentsInChildren<PathLineNew>().Last();
        // The path line starts with one point per path node and is expected to lose points as the
        // unit drives.
        Assert.Equal(path.Count, line.newline.vectorLine.points2.Count);
        Frames(60, 0.5f);
        Assert.True(line.newline.vectorLine.points2.Count < path.Count);
        // At most 400 half-second frames (200 s) are allowed for the unit to leave ONWAY.
        for (int i = 0; i < 400 && Unit(2).behaviour.getStateName() == "ONWAY"; i++)
        {
            Frames(1, 0.5f);
        }
        Assert.Equal(target, Unit(2).transform.position);
        Assert.Equal("PATROL", Unit(2).behaviour.getStateName());
    }

    [Fact]
    public void AHelicopterFliesInAStraightLine()
    {
        Deploy(level => level.squads[0].vehicles[0].ofTypeId = "v_helicopter");
        StartDuty();
        Vector3 start = Unit(0).transform.position;
        Unit(0).GetComponentInChildren<PressGesture>().Press();

        // The target offset (30, 40) has an x:y ratio of 3:4, so a straight flight gives x·4 =
        // y·3. An x between 0.1 and 29 after 2 s means the helicopter has moved but not yet
        // arrived.
        Click(start + new Vector3(30, 40, 0));
        Frames(4, 0.5f);

        Vector3 flown = Unit(0).transform.position - start;
        Assert.IsType<AirFollower>(Unit(0).Follower);
        Assert.Equal(flown.x * 4, flown.y * 3, 2);
        Assert.InRange(flown.x, 0.1f, 29f);
    }

    [Fact]
    public void AnAmbulanceSentToAReportsPlaceWorksOnItShownOnSiteAndLeavesItWhenOrderedAway()
    {
        Deploy();
        StartDuty();
        ReportBase report = game.addReportByID("rep_broken").eventScene.reportBase;
        PressPanel(UnitsTab.instance.tabController, Unit(2));

        // Clicking on the report while the ambulance is selected sends it there, and it should be
        // ONSITE once it stops being ONWAY.
        Click(report.transform.position);
        for (int i = 0; i < 400 && Unit(2).behaviour.getStateName() == "ONWAY"; i++)
        {
            Frames(1, 0.5f);
        }
        Assert.Equal("ONSITE", Unit(2).behaviour.getStateName());
        PressPanel(ReportsTab.instance.tabController, report);
        Frames(1);

        OnSiteDetailsPanel onSite = report.reportInstance.reportWindow.onSiteDetailsPanel;
        Assert.True(onSite.gameObject.activeSelf);
        TeamMember medic = Unit(2).squad.members[0];
        OnSiteElementUI icon = medic.fighter.fightIcon;
        // The medic's icon sits under the on-site panel. Its text starts with the upper-cased
        // name, names the injured element it handles, and targets that element's icon.
        Assert.Same(onSite.transform, icon.transform.parent);
        Assert.Equal(medic.getText(), icon.text.text);
        Assert.StartsWith(medic.appearance.name.ToUpper(), icon.text.text);
        Assert.Contains("Now handling: injured", icon.text.text);
        Assert.Same(report.reportInstance.eventScene.elements["injured"].iconObject, icon.target);

        // Clicking the hospital takes the squad off the scene, and after detaching the unit is
        // expected to still be ONWAY.
        Click(At("hospital"));
        Assert.Empty(report.reportInstance.eventScene.getSquads());
        report.reportInstance.detachAllAsigned("resolved");
        Assert.Equal("ONWAY", Unit(2).behaviour.getStateName());
    }

    [Fact]
    public void AClickTakesTheNearestReportAndAtASearchAreasCentreSendsTheUnitToSearch()
    {
        Deploy();
        StartDuty();
        ReportBase fight = game.addReportByID("rep_fight").eventScene.reportBase;
        ReportBase fire = game.addReportByID("rep_trashfire").eventScene.reportBase;
        // The fire is placed 0.6 from the fight. Clicking exactly on the fire must pick the fire
        // as the nearer report.
        fire.transform.position = fight.transform.position + new Vector3(0.6f, 0, 0);
        PressPanel(UnitsTab.instance.tabController, Unit(0));
        Click(fire.transform.position);
        Assert.Same(fire, Unit(0).behaviour.targetReport);

        game.addReportByID("rep_missing");
        // rep_missing goes into queuedReportsList, and two frames let its area appear before it is
        // clicked.
        ReportBase area = game.queuedReportsList.Last().eventScene.reportBase;
        Frames(2);
        Click(area.transform.position);
        // area tests false once Unity destroys the object, so the loop ends when the search
        // finishes.
        for (int i = 0; i < 400 && area; i++)
        {
            Frames(1, 0.5f);
        }
        Assert.False(area);
        Assert.NotEqual("ONSITE", Unit(0).behaviour.getStateName());
    }

    [Fact]
    public void APatrolStaysNearItsBaseAndTurnsToAReportItSees()
    {
        Deploy();
        StartDuty();
        Vector3 station = Unit(0).transform.position;
        // 40 checks of 5 s each cover 200 s. The unit must stay within 10 (plus 0.01 tolerance) of
        // its station on both axes.
        for (int i = 0; i < 40; i++)
        {
            Frames(5, 1f);
            Assert.InRange(Unit(0).transform.position.x, station.x - 10.01f, station.x + 10.01f);
            Assert.InRange(Unit(0).transform.position.y, station.y - 10.01f, station.y + 10.01f);
        }

        // A missing-person report one unit away must not pull the patrol off its route.
        game.addReportByID("rep_missing");
        game.queuedReportsList.Last().eventScene.reportBase.transform.position = Unit(0).transform.position + new Vector3(1, 0, 0);
        Frames(2);
        Assert.Equal("PATROL", Unit(0).behaviour.getStateName());

        // A fight report created one unit away is expected to turn the patrol ONWAY with that
        // report as its target.
        ReportInstance seen = game.reportGenerator.newReportByID("rep_fight");
        seen.createReportBase(Unit(0).transform.position + new Vector3(1, 0, 0), true);
        Frames(1);

        Assert.Equal("ONWAY", Unit(0).behaviour.getStateName());
        Assert.Same(seen.eventScene.reportBase, Unit(0).behaviour.targetReport);
    }

    [Fact]
    public void AUnitCatchesAFleeingReportBrakesItAndGoesOnSite()
    {
        Deploy();
        StartDuty();
        ReportBase runner = game.addReportByID("rep_pickpocket").eventScene.reportBase;
        Assert.Equal(ReportBehaviourComponent.STATE_ONRUN, runner.behaviour.getStateName());
        Vector3 start = (Vector3)runner.GetComponent<GroundFollower>().myPath.path[0].position;
        // The runner's first path node lies closer to the runner than to the world origin.
        Assert.True(Vector3.Distance(start, runner.transform.position) < start.magnitude);

        Unit(0).GoToReport(runner);
        // At most 1200 quarter-second frames (300 s) are allowed for the chase.
        for (int i = 0; i < 1200 && Unit(0).behaviour.getStateName() == "ONWAY"; i++)
        {
            Frames(1, 0.25f);
        }

        Assert.Equal("ONSITE", Unit(0).behaviour.getStateName());
        Assert.Equal(ReportBehaviourComponent.STATE_RESOLVING, runner.behaviour.getStateName());
        // A speed of zero or less shows the caught runner has stopped moving.
        Assert.True(runner.GetComponent<GroundFollower>().speed <= 0f);
        Assert.Contains(Unit(0).squad, runner.reportInstance.eventScene.getSquads());
    }

    [Fact]
    public void AUnitSentToABuildingDropsTheCriminalsAndInjuredItCarries()
    {
        Deploy();
        StartDuty();
        // Any IOnSiteElement is accepted here: two Policeman objects act as criminals and a Medic
        // as an injured.
        Unit(0).criminals.AddRange(new IOnSiteElement[] { new Policeman(), new Policeman() });
        Unit(0).injuried.Add(new Medic());
        game.gameEvents.RaiseOnPoliceSelect(Unit(0));

        // The order goes through the selected unit's current state, so RaiseOnPoliceSelect must
        // come first. 100 half-second frames give it time to reach the first building.
        game.SelectedPoliceTeam.behaviour.getState().goToBase(game.infastructureList[0].transform.position);
        Frames(100, 0.5f);

        Assert.Equal(2, game.levelData.statistics.criminalsCatched);
        Assert.Equal(1, game.levelData.statistics.injuriedInHospital);
        Assert.Empty(Unit(0).criminals);
    }

    [Fact]
    public void AReinforcementComesAndGoesAndWithNoUnitLeftTheDutyEnds()
    {
        Deploy();
        StartDuty();
        int cash = game.levelData.cash;
        ReportBase open = game.addReportByID("rep_fight").eventScene.reportBase;
        // Unit 0 is assigned so that the report's outcome after all units are gone can be checked.
        open.reportInstance.assigned.Add(Unit(0));
        Vector3 target = At("hospital");
        UnitsTab.instance.tabController.transform.Find("Reinforcement").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // With cash one below the price, the click must not add a unit, so the list stays at 4.
        game.levelData.cash = UnitsTab.instance.reinforcementPrice - 1;
        Click(target, 1);
        Frames(2);
        Assert.Equal(4, game.policeList.Count);
        game.levelData.cash = cash;

        Frames(5);
        // With cash restored, the same click buys the unit: the price is deducted and the new unit
        // is flagged as a reinforcement and selected.
        Click(target, 1);
        Frames(2);
        PoliceBase reinforcement = game.policeList.Last();
        Assert.True(reinforcement.squad.reinforcements);
        Assert.Same(reinforcement, game.SelectedPoliceTeam);
        Assert.Equal(cash - UnitsTab.instance.reinforcementPrice, game.levelData.cash);
        for (int i = 0; i < 400 && reinforcement.behaviour.getStateName() == "ONWAY"; i++)
        {
            Frames(1, 0.5f);
        }
        Assert.Equal(target, reinforcement.transform.position);

        // The four original units are switched off. Dismissing the reinforcement through the popup
        // then leaves no unit, so the duty ends and the assigned report fails with NOREACTION.
        game.policeList.Take(4).ToList().ForEach(unit => unit.behaviour.stateOff.setActive());
        PressPanel(UnitsTab.instance.tabController, reinforcement);
        PopUpManager.instance.buttons[0].onClick.Invoke();
        Frames(400, 0.5f);

        Assert.False(reinforcement.gameObject.activeSelf);
        Assert.DoesNotContain(reinforcement, game.policeList);
        Assert.False(game.dutyMode);
        Assert.Equal(ReportInstance.ResolveType.NOREACTION, open.reportInstance.wayResolved);
    }
}
