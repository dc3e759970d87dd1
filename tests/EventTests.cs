/*
 * Tests the scenario events (big fire, blizzard and concert) that a level runs during its duties.
 * Most tests buy the needed add-on with UseAddOn and put the level at the event's start with
 * Under. They then deploy and step one-second frames until calls ring or reports appear. The
 * spawn-chance test builds bare squads and reports and calls the events directly. Dispose clears
 * both add-on purchases before the base cleanup so that purchase state does not carry into other
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameLogic;
using Call911.GameLogic;
using Call911.Managers;
using Call911.Report;
using Stores;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventTests : GameTest, IDisposable
{
    /// <summary>
    /// The conversation waiting on the new-call button, or null when nothing rings.
    /// </summary>
    private Conversation Ringing
    {
        get { return game.newCallButton.ringing; }
    }

    /// <summary>
    /// This method hides the base Dispose. Because the class lists IDisposable again, the interface
    /// maps to this method, so it is the one called after each test.
    /// </summary>
    public new void Dispose()
    {
        BillingService.SetBoughtForTest("every_life_matters", false);
        BillingService.SetBoughtForTest("search_and_rescue", false);
        base.Dispose();
    }

    /// <summary>
    /// The level is at the start of the event.
    /// </summary>
    private static Action<LevelData> Under(string eventId)
    {
        return level =>
        {
            // The log entry starts with a duty count of 0, and the end of each duty raises its
            // dutyNo.
            level.eventsLog.Add(new EventLog(eventId, 0));
            level.scenarioEventid = eventId;
        };
    }

    private static void FramesUntil(Func<bool> condition)
    {
        // Steps up to 2000 one-second frames and fails if the condition still does not hold after
        // that.
        for (int i = 0; i < 2000 && !condition(); i++)
        {
            Frames(1, 1f);
        }
        Assert.True(condition());
    }

    [Fact]
    public void TheBigFireRingsTheFireworksCallAgainWhenMissedThenBurnsSpreadingFiresUntilSupportIsCalled()
    {
        UseAddOn("search_and_rescue", "isSearchAndRescueDlc");
        Deploy(Under("event_bigfire"));
        ScenarioEventBigfire bigfire = Assert.IsType<ScenarioEventBigfire>(game.levelData.scenarioEvent);
        StartDuty();
        // The fire-house popularity is raised to 2 to observe when the event clears it. After 14
        // seconds no call rings and the value is unchanged.
        game.reportGenerator.reportTypes["rep_firehouse"].popularity = 2f;
        Frames(14, 1f);
        Assert.Null(Ringing);
        Assert.Equal(2f, game.reportGenerator.reportTypes["rep_firehouse"].popularity);

        FramesUntil(() => Ringing != null);
        Conversation missed = Ringing;
        Assert.Equal("det1fireworks", missed.id);
        // Once the fireworks call rings, the fire-house report popularity drops to 0.
        Assert.Equal(0f, game.reportGenerator.reportTypes["rep_firehouse"].popularity);
        // The call is left unanswered, so it ends with no reaction, and the fireworks call rings
        // again as a new conversation.
        FramesUntil(() => Ringing != missed && Ringing != null);
        Assert.Equal(ReportInstance.ResolveType.NOREACTION, missed.reportInstance.wayResolved);
        Assert.Equal("det1fireworks", Ringing.id);

        ReportInstance fire = Ringing.reportInstance;
        AnswerThrough();
        // Once answered, the fire report can no longer be ignored. It holds a megafire element
        // with 1000 to 1100 work and gives 480 seconds to react.
        FramesUntil(() => !fire.ignorable);
        FireJob megafire = Assert.IsType<FireJob>(fire.eventScene.elements["megafire"]);
        Assert.InRange(megafire.work, 1000f, 1100f);
        Assert.Equal(480f, fire.timeLeftToReact);
        Assert.Same(fire, bigfire.fireRepInstance);
        // The clock value at this point is kept so the support call can be timed from it.
        float burningSince = game.timeLeft;

        // Secondary reports of the event's types appear first. The support call then arrives among
        // the unlocalized calls 294 to 330 s after the fire started, with the megafire's
        // workChange at 10.
        FramesUntil(() => game.reportList.Any(report => report.reportInstance != fire && bigfire.eventsTypes.Contains(report.reportInstance.ofType.id)));
        FramesUntil(() => game.unlocalizedCalls.Any(call => call.id == "det6support"));
        Assert.InRange(burningSince - game.timeLeft, 294f, 330f);
        Assert.Equal(10f, megafire.workChange);
    }

    [Fact]
    public void TheBlizzardFavoursWinterReportsLeavesImmobileSquadsOutAndStrandsUnitsOnTheirWay()
    {
        UseAddOn("search_and_rescue", "isSearchAndRescueDlc");
        VehicleType ambulance = null;
        Deploy(level =>
        {
            Under("event_blizzard")(level);
            // The ambulance type gets a speed modifier of 0 so the medical squad cannot move. The
            // finally block sets it back to 0.5 because the type object is changed in place.
            ambulance = level.squads[2].vehicles[0].ofType;
            ambulance.speedModif = 0f;
        });
        try
        {
            Assert.True(ScenarioEvent.isBlizzard());
            // The immobile squad is left off the map at deployment.
            Assert.DoesNotContain(game.policeList, unit => unit.squad == game.levelData.squads[2]);
            StartDuty();
            // Clearing the event's scripted calls leaves only generated reports for the popularity
            // checks.
            game.levelData.scenarioEvent.dutyConversations.Clear();
            Frames(1, 1f);
            Dictionary<string, ReportType> types = game.reportGenerator.reportTypes;
            // The blizzard weights generated reports: bridge jams 3, fallen trees 7 to 9, beatings
            // 1 to 6 and fights 0.
            Assert.Equal(3f, types["rep_bridgejam"].popularity);
            Assert.InRange(types["rep_tree"].popularity, 7f, 9f);
            Assert.InRange(types["rep_beating"].popularity, 1f, 6f);
            Assert.Equal(0f, types["rep_fight"].popularity);
            Assert.Equal("bg_blizzard", ScenarioEventBehaviour.instance.audioSource.clip.name);

            // After 27 more seconds every unit is sent toward the corner at latitude ymin and
            // longitude xmax. Within five seconds a rep_squadblock report appears that cannot be
            // ignored, and a unit targets it.
            Frames(27, 1f);
            Vector3 far = game.latLonToVect(game.cityData.ymin, game.cityData.xmax);
            game.policeList.ForEach(unit => unit.GoToPoint(far));
            Frames(5, 1f);
            ReportBase snow = game.reportList.Single(report => report.reportInstance.ofType.id == "rep_squadblock");
            Assert.False(snow.reportInstance.ignorable);
            Assert.Contains(game.policeList, unit => unit.behaviour.targetReport == snow);
            // The stuck-in-snow pop-up pauses the game with a multiplier of 0.
            Assert.Equal("A unit is stuck in the snow. Send another unit to help it.", PopUpManager.instance.messageText.text);
            Assert.Equal(0f, game.getTimeMultiplexer());

            // The first button resumes the game at 1 and turns the pop-up off both in Preferences
            // and in PlayerPrefs.
            PopUpManager.instance.buttons[0].onClick.Invoke();
            Assert.Equal(1f, game.getTimeMultiplexer());
            Assert.False(Preferences.showStuckInSnowPopUp);
            Assert.Equal(0, PlayerPrefs.GetInt("showStuckInSnowPopUp", 1));
        }
        finally
        {
            ambulance.speedModif = 0.5f;
        }
    }

    [Fact]
    public void TheConcertStandsInTheCentralParkWithLastingElementsRingsItsCallsAndEndsWithTheDuty()
    {
        UseAddOn("every_life_matters", "isEveryLifeMattersDlc");
        Deploy(Under("event_concert"));
        ScenarioEventConcert concert = Assert.IsType<ScenarioEventConcert>(game.levelData.scenarioEvent);
        // Two frames into deployment the event announces itself and places its venue report within
        // 0.5 units of the first park POI.
        Frames(2);
        Assert.Equal("A special event is on today. Be ready for extra calls.", PopUpManager.instance.messageText.text);
        ReportBase venue = game.reportList.Single();
        Assert.InRange(Vector3.Distance(game.mapPointToVect(game.cityData.POIs["park"][0]), venue.transform.position), 0f, 0.5f);
        // The venue cannot be ignored, uses the scenarioEvent icon and hides its timer in the
        // reports tab.
        Assert.False(venue.reportInstance.ignorable);
        Assert.Equal("scenarioEvent", venue.GetComponent<ReportVisual>().icon.sprite.name);
        Assert.False(ReportsTab.instance.tabController.container.GetChild(0).GetComponent<ReportPanel>().time.gameObject.activeSelf);

        StartDuty();
        Frames(1, 1f);
        // The venue gives 500 seconds to react, and each element needs 1e6 to resolve, far longer
        // than the 600 s duty.
        Assert.Equal(500f, venue.reportInstance.timeLeftToReact);
        Assert.All(venue.reportInstance.eventScene.elements.Values, element => Assert.Equal(1e6f, element.timeToResolve));
        Assert.Equal("bg_festival", ScenarioEventBehaviour.instance.audioSource.clip.name);
        FramesUntil(() => Ringing != null);
        Assert.Equal("mia1noise", Ringing.id);
        // The noise call comes from within 0.006 degrees of latitude of the venue.
        Assert.InRange(Ringing.reportInstance.lat, venue.reportInstance.lat - 0.006, venue.reportInstance.lat + 0.006);

        FramesUntil(() => game.reportList.Any(report => concert.eventsTypes.Contains(report.reportInstance.ofType.id)));
        // Setting the clock to 1 s ends the duty, and the venue report is removed with it.
        game.timeLeft = 1f;
        FramesUntil(() => !game.reportList.Contains(venue));
    }

    [Fact]
    public void InMiamiTheConcertHasItsFixedPlaceAndTheBarAlarmComesFromBayFrontPark()
    {
        UseAddOn("every_life_matters", "isEveryLifeMattersDlc");
        // In the Miami campaign the venue sits on the path nearest a fixed point instead of the
        // park POI, and its address ends with Biscayne Boulevard.
        Deploy(Under("event_concert"), "campaign_miami");
        ReportBase venue = game.reportList.Single();
        Assert.InRange(Vector3.Distance(ReportBase.getNearestPath(game.latLonToVect(25.77578, -80.18496)), venue.transform.position), 0f, 0.5f);
        Assert.EndsWith(" Biscayne Boulevard", venue.reportInstance.address);

        StartDuty();
        // The bar alarm call uses a fixed location of 25.7720, -80.1850 instead of a random one.
        ReportInstance barAlarm = game.levelData.scenarioEvent.dutyConversations.Single(call => call.id == "mia2alarm").reportInstance;
        Assert.False(barAlarm.randLocation);
        Assert.Equal(25.7720, barAlarm.lat);
        Assert.Equal(-80.1850, barAlarm.lon);
    }

    [Fact]
    public void ReportsSpawnAroundTheBigFireAndTheConcertTheLessOftenTheMoreServicesAreOnSite()
    {
        ReportInstance main = new ReportInstance(new ReportType { id = "rep_firealarmtru", type = "fire" });
        ScenarioEventBigfire bigfire = new ScenarioEventBigfire { fireRepInstance = main };
        Squad fire = new Squad { vehicles = { new PoliceVehicleInstance { ofTypeId = "v_firetruck" } } };
        Squad police = new Squad { vehicles = { new PoliceVehicleInstance { ofTypeId = "v_police" } } };
        Squad medical = new Squad { vehicles = { new PoliceVehicleInstance { ofTypeId = "v_ambulance" } } };

        // Around the big fire's own report, each fire squad lowers the chance and police squads do
        // not count. Zero to four fire trucks plus one police car give 0.9, 0.6, 0.3, 0.05 and
        // 0.05.
        Assert.Equal(new[] { 0.9f, 0.6f, 0.3f, 0.05f, 0.05f }, new[] { 0, 1, 2, 3, 4 }.Select(count => bigfire.spawnChance(main, Enumerable.Repeat(fire, count).Append(police).ToArray())));
        // For another fire report, one police squad gives 0.9 but a single fire squad already
        // gives 0.05. A police-type report gets 0.
        ReportInstance otherFire = new ReportInstance(new ReportType { id = "rep_firehouse", type = "fire" });
        Assert.Equal(0.9f, bigfire.spawnChance(otherFire, new[] { police }));
        Assert.Equal(0.05f, bigfire.spawnChance(otherFire, new[] { fire }));
        Assert.Equal(0f, bigfire.spawnChance(new ReportInstance(new ReportType { id = "rep_fight", type = "police" }), new Squad[0]));

        // The concert counts distinct services instead. None gives 0.9, and two police squads give
        // 0.6, the same as one service. Police and fire give 0.3, and all three give 0.05.
        ScenarioEventConcert concert = new ScenarioEventConcert();
        Assert.Equal(0.9f, concert.spawnChance(main, new Squad[0]));
        Assert.Equal(0.6f, concert.spawnChance(main, new[] { police, police }));
        Assert.Equal(0.3f, concert.spawnChance(main, new[] { police, fire }));
        Assert.Equal(0.05f, concert.spawnChance(main, new[] { medical, police, fire }));
    }

    [Fact]
    public void TheEventRunsWithItsAddOnOnItsDutiesAndItsCounterAdvancesAtEachDutysEnd()
    {
        // Without the add-on, the blizzard is logged but not run: there are no possible events and
        // no scenario event. The log's dutyNo still rises to 1 when the duty ends.
        Deploy(Under("event_blizzard"));
        EventLog log = game.levelData.eventsLog.Single();
        Assert.Empty(game.levelData.getPossibleEvents());
        Assert.Null(game.levelData.scenarioEvent);
        StartDuty();
        EndDuty();
        Assert.Equal(1, log.dutyNo);

        // With the add-on bought and switched on, the next deployment runs the blizzard and queues
        // its homeless call. After this second duty the counter is 2 and the event is cleared.
        BillingService.SetBoughtForTest("search_and_rescue", true);
        PreferencesEdit.instance.isSearchAndRescueDLC = true;
        StartDeployment();
        Assert.True(ScenarioEvent.isBlizzard());
        StartDuty();
        Assert.Contains(game.levelData.scenarioEvent.dutyConversations, call => call.id == "genhomeless");
        EndDuty();
        Assert.Equal(2, log.dutyNo);
        Assert.Null(game.levelData.scenarioEvent);

        // At the third deployment the blizzard is over, and the counter stays at 2.
        StartDeployment();
        Assert.False(ScenarioEvent.isBlizzard());
        StartDuty();
        EndDuty();
        Assert.Equal(2, log.dutyNo);
    }
}
