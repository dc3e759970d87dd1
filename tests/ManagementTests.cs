/*
 * The Game and Menu scenes are driven through their buttons, drag handlers and simulated input to
 * check the management screen, purchases, squads, saving and the career flow. Most tests get a
 * game from the GameTest helpers, which load a city, deploy and run a duty, and then read
 * LevelData and the screen's widgets. Career tests instead start from the menu through
 * CareerCities and PlayCareerCity and wait on scene changes with Until. Drag replays begin, drag
 * and end events on one pointer, and Engine.mousePoint decides where a drop on the map lands.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Call911.GameLogic;
using Call911.GUI;
using Call911.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ManagementTests : GameTest
{
    /// <summary>
    /// Back on the management screen after a duty.
    /// </summary>
    private LevelData AfterADuty()
    {
        // The order matters: deploying closes the management screen, the duty starts with report
        // popularity zeroed, and EndDuty runs out the clock and clears the reports so the screen
        // comes back.
        Deploy();
        StartDuty();
        EndDuty();
        return game.levelData;
    }

    private static string[] Tags()
    {
        // Reads each pool tag's name label in sibling order, for comparison with the staff pool
        // list.
        return ManagmentManager.instance.unassignedContainer.Cast<Transform>().Select(tag => tag.GetComponentInChildren<Text>().text).ToArray();
    }

    /// <summary>
    /// A drag of the tag or offer that ends over onto (nothing: the map under the mouse).
    /// </summary>
    private static void Drag(Component what, Component onto)
    {
        // One pointer object carries all three events in the order a real drag raises them, and
        // the frame after lets the screen update its containers before the caller checks them.
        PointerEventData pointer = new PointerEventData(null) { pointerEnter = onto ? onto.gameObject : null };
        what.GetComponent<IBeginDragHandler>().OnBeginDrag(pointer);
        what.GetComponent<IDragHandler>().OnDrag(pointer);
        what.GetComponent<IEndDragHandler>().OnEndDrag(pointer);
        Frames(1);
    }

    private static ShopItem Offer(string name)
    {
        // The space after the name keeps a label that begins with a longer name from matching;
        // First throws when no offer matches.
        return ManagmentManager.instance.shopContainer.GetComponentsInChildren<ShopItem>().First(offer => offer.GetComponentInChildren<Text>().text.StartsWith(name + " "));
    }

    private static DragableTagPoliceman TagOf(TeamMember member)
    {
        // Single throws when no tag or more than one tag belongs to the member, so a duplicated
        // tag also fails here.
        return ManagmentManager.instance.GetComponentsInChildren<DragableTagPoliceman>().Single(tag => tag.member == member);
    }

    [Fact]
    public void TheScreenShowsTheLevelWhenTheGameStartsAndMakesWayForTheDeployment()
    {
        LevelData level = LoadGame().levelData;
        ManagmentManager screen = ManagmentManager.instance;
        Assert.Equal("20000", screen.cashText.text);
        Assert.Equal(level.squads.Count, screen.squadsContainer.childCount);
        Assert.Equal("1 Police car", level.squads[0].squadLabel.vehicleText.text);
        Assert.Equal(new[] { "John Carter", "Maria Lopez" }, level.squads[0].squadLabel.membersContainer.GetComponentsInChildren<Text>().Select(name => name.text));
        Assert.Equal(level.recruitablePoliceman.Count + 4 + 5 + 1, screen.shopContainer.childCount);

        StartDeployment();
        Assert.False(screen.gameObject.activeSelf);
    }

    [Fact]
    public void MembersAreDraggedOutOfASquadIntoThePoolAndIntoASquadWithASeatLeft()
    {
        LevelData level = LoadGame().levelData;
        PoliceSquad squad = level.squads[0];
        TeamMember driver = squad.members[0];
        TeamMember second = squad.members[1];

        // Taking the driver out to the pool is expected to strip his first equipment slot.
        Drag(TagOf(driver), ManagmentManager.instance.unassignedContainer);
        Assert.Equal(new[] { second }, squad.members);
        Assert.Contains(driver, level.unassignedPoliceman);
        Assert.Null(driver.equipment1);
        Drag(TagOf(level.unassignedPoliceman[0]), squad.squadLabel);
        Assert.Equal(2, squad.members.Count);
        // With the recruit in, the squad is back at two and refuses a third: the driver stays in
        // the pool and the count stays 2.
        Drag(TagOf(driver), squad.squadLabel);
        Assert.Equal(2, squad.members.Count);
        Assert.Contains(driver, level.unassignedPoliceman);

        // Empties the squad, refills it with the second member, then drops the driver on that
        // member's tag instead of the squad label; the driver is expected to join the tag's squad
        // after the member already there.
        Drag(TagOf(second), ManagmentManager.instance.unassignedContainer);
        Drag(TagOf(squad.members[0]), ManagmentManager.instance.unassignedContainer);
        Drag(TagOf(second), squad.squadLabel);
        Drag(TagOf(driver), TagOf(second));
        Assert.Equal(new[] { second, driver }, squad.members);
    }

    [Fact]
    public void OffersAreBoughtWithTheLevelsCashOntoWhereTheyAreDroppedAndABuildingCanBeReturned()
    {
        LevelData level = LoadGame().levelData;
        level.cash = 100000;
        TeamMember recruit = level.recruitablePoliceman[0];

        // A recruit dropped on nothing joins the staff pool, equipment dropped on a tag goes to
        // that member, and a vehicle dropped on a squad label leaves the helicopter as that
        // squad's only vehicle.
        Drag(Offer(recruit.appearance.name), null);
        Assert.Contains(recruit, level.unassignedPoliceman);
        Drag(Offer("Fire mask"), TagOf(recruit));
        Assert.Equal("e_firemask", recruit.equipment1.ofTypeId);
        Drag(Offer("Police helicopter"), level.squads[0].squadLabel);
        Assert.Equal("v_helicopter", level.squads[0].vehicles.Single().ofTypeId);
        // The expected cash takes the recruit's price, 600 for the mask and 30000 for the
        // helicopter off the 100000.
        Assert.Equal(100000 - recruit.price - 600 - 30000, level.cash);
        Assert.Equal(level.cash.ToString(), ManagmentManager.instance.cashText.text);

        int buildings = level.infrastructure.Count;
        // A building dropped on nothing is placed at Engine.mousePoint, here the city's first
        // hospital, and is expected within 0.5 units of it.
        Engine.mousePoint = At("hospital");
        Drag(Offer("Police station"), null);
        AssignmentManager window = ManagmentManager.instance.GetComponentInChildren<AssignmentManager>(true);
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal(buildings + 1, game.infastructureList.Count);
        Assert.InRange(Vector3.Distance(At("hospital"), game.infastructureList.Last().transform.position), 0f, 0.5f);
        GameObject placed = game.infastructureList.Last().gameObject;
        // Returning a building bought in the same session removes its object and its entry from
        // both lists and closes the window; Assert.False on the GameObject relies on Unity's
        // destroyed-object null check.
        window.transform.Find("Canvas/ReturnButton").GetComponent<Button>().onClick.Invoke();
        Frames(1);
        Assert.False(placed);
        Assert.Equal(buildings, level.infrastructure.Count);
        Assert.Equal(buildings, game.infastructureList.Count);
        Assert.False(window.gameObject.activeSelf);

        level.cash = 100;
        // With 100 cash the car can't be bought, so the squad keeps the helicopter and a popup
        // says why.
        Drag(Offer("Police car"), level.squads[0].squadLabel);
        Assert.Equal("v_helicopter", level.squads[0].vehicles.Single().ofTypeId);
        Assert.Equal("Not enough cash.", PopUpManager.instance.messageText.text);
    }

    [Fact]
    public void ABuildingKeptThroughADutyCanNotBeReturnedAfter()
    {
        LevelData level = LoadGame().levelData;
        level.cash = 100000;
        // Counts the station about to be bought, so this is also the total expected after the
        // duty.
        int buildings = level.infrastructure.Count + 1;
        Engine.mousePoint = At("hospital");
        Drag(Offer("Police station"), null);
        Engine.mousePoint = null;
        AssignmentManager window = ManagmentManager.instance.GetComponentInChildren<AssignmentManager>(true);

        StartDeployment();
        StartDuty();
        EndDuty();
        int cash = level.cash;
        Assert.False(window.gameObject.activeSelf);
        // Once a duty has passed, the return button is expected to do nothing: no refund and no
        // building removed.
        window.transform.Find("Canvas/ReturnButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(cash, level.cash);
        Assert.Equal(buildings, level.infrastructure.Count);
        Assert.Equal(buildings, game.infastructureList.Count);
    }

    [Fact]
    public void ARecruitBoughtJoinsTheStaffPoolAndTheScreenShowsTheCash()
    {
        LevelData level = AfterADuty();
        Assert.Equal(level.unassignedPoliceman.Select(member => member.appearance.name), Tags());
        Assert.Equal(level.cash.ToString(), ManagmentManager.instance.cashText.text);

        TeamMember recruit = level.recruitablePoliceman[0];
        // Buying through the member itself rather than a drag is expected to move it from the
        // recruitable list to the end of the pool and add its tag last.
        recruit.buyThisType();

        Assert.Same(recruit, level.unassignedPoliceman.Last());
        Assert.DoesNotContain(recruit, level.recruitablePoliceman);
        Assert.Equal(recruit.appearance.name, Tags().Last());

        StartDeployment();
        // game.startDuty is called directly instead of StartDuty, so report popularity is left as
        // it is; the frame after lets the pool container empty.
        game.startDuty();
        Frames(1);
        Assert.Empty(Tags());
    }

    [Fact]
    public void ASquadTakesOneVehicleOfItsTypeAndItsDriverGivesItsVoice()
    {
        // With squads 1 and 2 already in the level, the new squad is expected to get 3.
        LevelData level = new LevelData { squads = { new PoliceSquad { squadNo = 1 }, new PoliceSquad { squadNo = 2 } } };
        PoliceSquad squad = new PoliceSquad(level);
        Assert.Equal(3, squad.squadNo);

        PoliceVehicleInstance car = new PoliceVehicleInstance { ofTypeId = "v_police" };
        Assert.True(squad.assignVehicle(car));
        Assert.Same(squad, car.assignedTo);
        // A squad takes one vehicle: a second car of the same type and a vehicle of another type
        // are both refused.
        Assert.False(squad.assignVehicle(new PoliceVehicleInstance { ofTypeId = "v_police" }));
        Assert.False(squad.assignVehicle(new PoliceVehicleInstance { ofTypeId = "v_firetruck" }));

        Policeman driver = new Policeman();
        driver.appearance.sex = "W";
        Assert.True(squad.assignPoliceman(driver, true));
        Assert.Same(squad, driver.assignedTo);
        // A woman driver gives voice3; a man added as non-driver leaves it, and only once he is
        // made driver does it change to voice1 or voice2.
        Assert.Equal("voice3", squad.getVoiceId());
        Policeman second = new Policeman();
        second.appearance.sex = "M";
        squad.assignPoliceman(second, false);
        Assert.Equal("voice3", squad.getVoiceId());
        squad.assignPoliceman(second, true);
        Assert.Contains(squad.getVoiceId(), new[] { "voice1", "voice2" });
    }

    [Fact]
    public void SalariesRiseWithRankAndOnTheHardDifficulties()
    {
        LevelData level = Deploy().levelData;
        TeamMember member = level.squads[0].members[0];
        // With salary 200 and rank 3 the expected pay is 300 at difficulty 1, 400 at 3 and 500 at
        // 4, each hard setting adding 100 over the one before.
        member.salary = 200;
        member.appearance.rank = 3;

        level.difficulty = 1f;
        Assert.Equal(300, member.getSalary());
        level.difficulty = 3f;
        Assert.Equal(400, member.getSalary());
        level.difficulty = 4f;
        Assert.Equal(500, member.getSalary());
    }

    [Fact]
    public void ASavedLevelLoadsWithItsSquadsStaffAndStatistics()
    {
        LevelData level = AfterADuty();
        // Saves through the screen's Save button, as a player would, before LevelData.load reads
        // the level back.
        ManagmentManager.instance.transform.Find("Save").GetComponent<Button>().onClick.Invoke();

        LevelData loaded = LevelData.load(level.cityId);

        Assert.Equal(level.squads.Select(squad => squad.squadNo), loaded.squads.Select(squad => squad.squadNo));
        // Member types are compared one by one so subclasses such as Medic survive saving and
        // loading, and each loaded member's assignedTo is expected to point back at its loaded
        // squad.
        Assert.Equal(level.squads.SelectMany(squad => squad.members).Select(member => member.GetType()), loaded.squads.SelectMany(squad => squad.members).Select(member => member.GetType()));
        Assert.Contains(loaded.squads.SelectMany(squad => squad.members), member => member is Medic);
        Assert.Same(loaded.squads[0], loaded.squads[0].members[0].assignedTo);
        Assert.Equal(level.unassignedPoliceman.Select(member => member.appearance.name), loaded.unassignedPoliceman.Select(member => member.appearance.name));
        Assert.Equal(1, loaded.globalStatistics.dutiesDone);
        Assert.Equal(level.cash, loaded.cash);
    }

    [Fact]
    public void AnOldDailyRoutineSaveGetsEndConditionsAndItsCitysScenarioCalls()
    {
        // Builds an old-style save from another city's bundled level with no end conditions,
        // written with XmlSerializer as the career save the first daily-routine city is expected
        // to load.
        LevelData old = LevelData.fromResources("158368533");
        old.endConditions = null;
        string save = Path.Combine(Application.persistentDataPath, "Career", "150921582.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(save));
        using (StreamWriter writer = new StreamWriter(save))
        {
            new XmlSerializer(typeof(LevelData)).Serialize(writer, old);
        }
        PlayCareerCity(CareerCities(CareerModes.DAILYROUTINE), 0);
        StartDeployment();
        LevelData level = game.levelData;

        // Loading it is expected to fill in end conditions and the city's scenario conversations,
        // call time limit and scenario event.
        Assert.Equal(500f, level.endConditions.reputationBorder);
        Assert.Equal(new[] { "wa3", "wa1", "steve", "wa2" }, level.scenarioConversations.conversationsSpec.Select(spec => spec.id));
        Assert.Equal(35f, level.callTimesMax);
        Assert.Contains(level.eventsLog, log => log.id == "event_wa");
    }

    [Fact]
    public void DoubleClickingABuildingSendsTheSelectedUnitThereAndOffDutyMakesItTheSquadsPlace()
    {
        Deploy();
        ObjectBase building = game.infastructureList[0];
        Call911.Police.PoliceBase unit = game.policeList[0];
        game.gameEvents.RaiseOnPoliceSelect(unit);
        // Two 0.25 s steps pressing button 0 at the building make the double click while the unit
        // is selected.
        Engine.mousePoint = building.transform.position;
        Engine.Step(0.25f, null, new[] { 0 });
        Engine.Step(0.25f, null, new[] { 0 });
        Vector3 place = building.transform.position;
        Assert.Equal(place, unit.behaviour.currentOrder.getTargetPlace());

        // Escape asks to leave, the first button confirms, and three frames let the scene go;
        // after reloading Game the unit is expected to start at the building it was sent to.
        Frames(1, 0.25f, KeyCode.Escape);
        PopUpManager.instance.buttons[0].onClick.Invoke();
        Frames(3);
        Load("Game");
        game = GameManager.instance;
        StartDeployment();
        Assert.InRange(Vector3.Distance(place, game.policeList[0].transform.position), 0f, 0.5f);
    }

    /// <summary>
    /// The menu, loaded, with its Career window open and the mode chosen.
    /// </summary>
    private static Transform CareerCities(CareerModes mode = CareerModes.CHAPTER)
    {
        PlayerPrefs.SetInt("showTutorial", 0);
        Load("Menu");
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        TipManager.instance.menuButtons[0].transform.Find("Portrait/Career").GetComponent<Button>().onClick.Invoke();
        // The mode button is found by the enum member's name, so each CareerModes value used must
        // match a child of the career window.
        GUIMenuManager.instance.careerWindowMobile.transform.Find(mode.ToString()).GetComponent<Button>().onClick.Invoke();
        return GUIMenuManager.instance.cityWindowMobile.ActiveContainer;
    }

    private void PlayCareerCity(Transform cities, int index)
    {
        cities.GetChild(index).GetComponent<Button>().onClick.Invoke();
        // Picking a city loads the Game scene over later frames, so this waits for the new
        // GameManager.
        Until(() => GameManager.instance != null);
        game = GameManager.instance;
    }

    /// <summary>
    /// Each case is won only by its own mode's rule: the chapter's duties, the daily routine's
    /// reputation border.
    /// </summary>
    [Theory]
    [InlineData(CareerModes.CHAPTER, 1, 100f)]
    [InlineData(CareerModes.DAILYROUTINE, 2, 0f)]
    public void ACareerCityPickedInTheCareerWindowIsPlayedToItsWinInTheModeChosenAndTheNextIsUnlocked(CareerModes mode, int duties, float reputationBorder)
    {
        Transform cities = CareerCities(mode);
        // Six cities are expected with only the first playable; clicking the locked second must
        // not start a game within two frames.
        Assert.Equal(6, cities.childCount);
        Assert.False(cities.GetChild(1).GetComponent<Button>().interactable);
        cities.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Frames(2);
        Assert.Null(GameManager.instance);

        PlayCareerCity(cities, 0);
        Assert.True(LevelData.isCareer);
        // Both end conditions are set in each case so only the mode's own rule is met after the
        // single duty played: one duty needed with a border of 100, or two duties with a border of
        // 0.
        game.levelData.endCityAfterDuties = duties;
        game.levelData.endConditions.reputationBorder = reputationBorder;
        game.levelData.answerCalls = false;
        StartDeployment();
        StartDuty();
        EndDuty();
        game.dutySummary.transform.Find("Close").GetComponent<Button>().onClick.Invoke();

        // Waits for the menu and for the unlocked-city flag to clear before reading the campaign.
        Until(() => GUIMenuManager.instance != null && !ScenarioManager.canShowUnlockedCity);
        Assert.False(PlayerProfileManager.profileInstance.campaign.levelList[1].locked);
    }

    [Fact]
    public void ABadgeEarnedOnDutyShowsInTheAchievementsWindowAfterARestart()
    {
        PlayCareerCity(CareerCities(), 0);
        game.levelData.answerCalls = false;
        StartDeployment();
        // Sets the first pool member's health to 30 before the duty; the badge checked later is
        // expected to come from that duty.
        game.levelData.unassignedPoliceman[0].fighter.healthPoints = 30f;
        StartDuty();
        EndDuty();

        // Clearing the profile makes the menu obtain it anew, as after a restart; the badge
        // checked is the second in the grid, inactive ones included.
        PlayerProfileManager.profileInstance = null;
        CareerCities();
        AchievementManager.instance.achievementButtonMobile.onClick.Invoke();
        Badge heart = AchievementManager.instance.badgesGrid.GetComponentsInChildren<Badge>(true)[1];
        Assert.True(heart.imageBadge.gameObject.activeSelf);
    }

    [Fact]
    public void ACareerCityWithoutItsMapIsDownloadedFirst()
    {
        // The add-on is switched on only for this test and switched off in finally, so later tests
        // don't see it.
        UseAddOn("every_life_matters", "isEveryLifeMattersDlc");
        try
        {
            PlayerProfileManager.profileInstance = null;
            Transform cities = CareerCities();
            // Clears the campaign screen and unlocks the second city, then hides the career window
            // for a frame and shows it again so it is built anew with that city open.
            GUIMenuManager.instance.cityWindowMobile.clearCampaignScreen();
            PlayerProfileManager.profileInstance.campaign.levelList[1].locked = false;
            GUIMenuManager.instance.careerWindowMobile.SetActive(false);
            Frames(1);
            GUIMenuManager.instance.careerWindowMobile.SetActive(true);
            PlayCareerCity(cities, 1);
            Assert.Equal("campaign_miami fullMap", game.cityData.name);
        }
        finally
        {
            UseAddOn("every_life_matters", "isEveryLifeMattersDlc", false);
        }
    }

    [Fact]
    public void AWonSingleCityChapterStocksTheShopAndIsTheCheckpointAFailedOneRestartsFrom()
    {
        PlayCareerCity(CareerCities(CareerModes.SINGLECITY), 0);
        LevelData level = game.levelData;
        // Takes the vest and every vehicle out of the shop and sets an easy one-duty win, so the
        // restock after winning can be seen.
        level.buyableEquipent.Remove("e_vest");
        level.buyableVehicle.Clear();
        level.endCityAfterDuties = 1;
        level.endConditions.efficiency = 0;
        StartDeployment();
        StartDuty();
        EndDuty();

        // The won chapter is expected to put the vest back last, restore all four vehicles, move
        // to chapter 1 and write the one-city checkpoint.
        Assert.Equal(new[] { "e_pistol", "e_firesuit", "e_firemask", "e_searchvest", "e_vest" }, level.buyableEquipent);
        Assert.Equal(new[] { "v_police", "v_ambulance", "v_firetruck", "v_helicopter" }, level.buyableVehicle);
        Assert.Equal(1, level.globalStatistics.chapter);
        Assert.True(File.Exists(PlayerProfileManager.oneCityCheckpoint(level.cityId)));
        game.dutySummary.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        Until(() => GUIMenuManager.instance != null && !ScenarioManager.canShowUnlockedCity);

        PlayCareerCity(CareerCities(CareerModes.SINGLECITY), 0);
        // Efficiency 50 makes the replay fail; Try again is expected to show the chapter title and
        // restart from the checkpoint with its one duty and chapter 1.
        game.levelData.endConditions.efficiency = 50;
        StartDeployment();
        StartDuty();
        EndDuty();
        game.dutySummary.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        PopUpManager.instance.buttons[0].onClick.Invoke();
        Assert.Equal("Chapter 1", CreditsManager.instance.chapterTitle.text);
        GameManager before = game;
        Until(() => GameManager.instance != before);
        Assert.Equal(1, GameManager.instance.levelData.globalStatistics.dutiesDone);
        Assert.Equal(1, GameManager.instance.levelData.globalStatistics.chapter);
    }

    /// <summary>
    /// Single city chosen in the portrait window holds for a city picked in the landscape one; the
    /// chapter failed before anything is saved, Try again (0) restarts it and No (1) goes to the menu.
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ASingleCityChosenBeforeTheDeviceTurnsIsFailedWithNothingSavedAndBothAnswersWork(int answer)
    {
        // Orientation is left unlocked so the turn applied over the next frames brings up the
        // landscape city window used below.
        PlayerPrefs.SetInt("lockOrientation", 0);
        CareerCities(CareerModes.SINGLECITY);
        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Frames(3);
        PlayCareerCity(GUIMenuManager.instance.cityWindow.ActiveContainer, 0);
        game.levelData.endCityAfterDuties = 1;
        game.levelData.endConditions.efficiency = 50;
        StartDeployment();
        StartDuty();
        EndDuty();
        game.dutySummary.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("You failed. Try again?", PopUpManager.instance.messageText.text);

        GameManager before = game;
        PopUpManager.instance.buttons[answer].onClick.Invoke();

        // Try again is expected to restart with no duties done since nothing was saved; No only
        // needs the menu to appear.
        if (answer == 0)
        {
            Until(() => GameManager.instance != null && GameManager.instance != before);
            Assert.Equal(0, GameManager.instance.levelData.globalStatistics.dutiesDone);
        }
        else
        {
            Until(() => GUIMenuManager.instance != null);
        }
    }

    [Fact]
    public void LeavingTheManagementScreenForTheMenuSavesTheLevel()
    {
        LevelData level = AfterADuty();
        game.dutySummary.hideSummary();
        Frames(1, 0.25f, KeyCode.Escape);
        Assert.Equal("Save and go back to the menu?", PopUpManager.instance.messageText.text);

        // Confirming saves and leaves; three frames let the menu load before the saved file is
        // read.
        PopUpManager.instance.buttons[0].onClick.Invoke();
        Frames(3);

        Assert.Equal(1, LevelData.load(level.cityId).globalStatistics.dutiesDone);
        Assert.NotNull(GUIMenuManager.instance);
    }
}
