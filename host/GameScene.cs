// The "Game" scene: the game manager with its duty UI, the map's layers, the management screen,
// the loaders of the chosen city and game, and the prefabs spawned on the map, wired as the
// editor scene wires them.
using System.Reflection;
using Assets.Scripts.GameLogic;
using Call911.Assets;
using Call911.Behaviour;
using Call911.Follower;
using Call911.GameLogic;
using Call911.GUI;
using Call911.Loaders;
using Call911.Managers;
using Call911.Map;
using Call911.Police;
using Call911.Report;
using Pathfinding;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// Builds the "Game" scene in code; Scenes.Register hands Build to the engine under that name. The
/// names and active states set here are the ones DutyPlayer looks up when it plays a duty.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Creates the scene in one pass: shared managers first, then the GameManager and map, the duty
    /// UI, the management screen, and last the player base and loaders. Prefab entries are only
    /// registered here, not built.
    /// </summary>
    public static void Build()
    {
        // Root of this scene's UI; the tips, pop-ups, tutorial, duty UI and management screen
        // below are all parented to it.
        Transform canvas = Node("Canvas", null).transform;
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<PreferencesEdit>().gameVersion = "1.0";
        // Each entry stores a factory delegate, not a built object, so nothing is created yet;
        // each call of a factory returns a new parentless root. "PathLine" reuses the Menu scene's
        // factory, so both scenes make the same line.
        PrefabsDatabase prefabs = managers.AddComponent<PrefabsDatabase>();
        prefabs.prefabs["PoliceBase"] = PoliceBasePrefab;
        prefabs.prefabs["ReportBase"] = ReportBasePrefab;
        prefabs.prefabs["ObjectBase"] = ObjectBasePrefab;
        prefabs.prefabs["PathLine"] = MenuScene.PathLine;
        // The Button goes on the PanelsTreeItemInd node's own GameObject, and that node is
        // returned, so the button is the prefab's root.
        prefabs.prefabs["UnitPanel"] = () => Node<PanelsTreeItemInd>("UnitPanel", null).gameObject.AddComponent<Button>().gameObject;
        prefabs.prefabs["OnSiteElement"] = OnSiteElementPrefab;
        prefabs.prefabs["ReportPanel"] = ReportPanelPrefab;
        prefabs.prefabs["ReportWindow"] = ReportWindowPrefab;
        prefabs.prefabs["TeamMemeberSummary"] = TeamMemberSummaryPrefab;
        // Label returns the child Text; going up through transform.parent returns the
        // DragableTagPoliceman node instead, so the tag is the root and "Name" its child.
        // "ShopItem" below uses the same climb.
        prefabs.prefabs["DragableTagPoliceman"] = () => Label("Name", Node<DragableTagPoliceman>("DragableTagPoliceman", null).transform).transform.parent.gameObject;
        prefabs.prefabs["SearchSector"] = SearchSectorPrefab;
        prefabs.prefabs["SquadPanel"] = SquadPanelPrefab;
        prefabs.prefabs["ShopItem"] = () => Label("Text", Node<ShopItem>("ShopItem", null).transform).transform.parent.gameObject;
        // The Menu scene's builders are reused here. This scene has no menu buttons, so the
        // TipManager gets an empty array. DutyPlayer waits on the two loaders made by BuildTips
        // and presses the pop-up's first button after quitting the tutorial.
        MenuScene.BuildTips(managers, canvas).menuButtons = new GameObject[0];
        MenuScene.BuildPopUp(managers, canvas);
        // Called with no layouts, so the params array is empty; the orientation label goes
        // straight on the canvas.
        MenuScene.BuildOrientation(managers, canvas);
        managers.AddComponent<InAppPurchaseComponent>();
        managers.AddComponent<GameContent>();
        managers.AddComponent<GoogleAnalyticsV3>();
        managers.AddComponent<AchievementManager>();
        TutorialManager tutorial = Node<TutorialManager>("Tutorial", canvas);
        // Given no text, the step label gets no LELocalize.
        tutorial.stepText = Label("Step", tutorial.transform);
        CreditsManager credits = managers.AddComponent<CreditsManager>();
        // The chapter title exists from the start but starts hidden.
        credits.chapterTitle = Label("ChapterTitle", canvas);
        credits.chapterTitle.gameObject.SetActive(false);
        managers.AddComponent<MapDownloader>();
        new GameObject("Camera").AddComponent<CameraWork>();
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        // The radio plays through an AudioSource on the same Managers object; music and scenario
        // audio get their own objects below, each with its own AudioSource.
        managers.AddComponent<RadioControllerNew>().radio = managers.AddComponent<AudioSource>();
        GameObject music = new GameObject("Music");
        music.AddComponent<MenuAudio>().music = music.AddComponent<AudioSource>();
        GameObject scenarioMusic = new GameObject("ScenarioMusic");
        scenarioMusic.AddComponent<ScenarioEventBehaviour>().audioSource = scenarioMusic.AddComponent<AudioSource>();
        LocalizationFollowComponent gps = managers.AddComponent<LocalizationFollowComponent>();
        // The GPS pointer starts inactive; its Lat and Lon labels sit on the canvas.
        gps.pointer = Node("GpsPointer", canvas, false);
        gps.latTestText = Label("Lat", canvas);
        gps.lonTestText = Label("Lon", canvas);

        // The GameManager shares the Managers object with the other managers; DutyPlayer reaches
        // it through GameManager.instance.
        GameManager game = managers.AddComponent<GameManager>();
        // The map root starts inactive and sits outside the canvas; police, reports, paths and
        // other objects each get their own child node under it.
        MapBase map = Node<MapBase>("Map", null, false);
        map.PoliceNode = Node("Police", map.transform).transform;
        map.ReportNode = Node("Reports", map.transform).transform;
        map.PathsNode = Node("Paths", map.transform).transform;
        map.OtherNode = Node("Other", map.transform).transform;
        map.gameObject.AddComponent<CityImput>();
        // map is a non-public instance field of GameManager, so it is set through reflection.
        // GetField matches the exact name "map"; if the field is renamed it returns null and
        // SetValue throws a NullReferenceException.
        typeof(GameManager).GetField("map", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, map);

        // The duty UI is a Canvas under the root canvas and starts active; DutyPlayer taps
        // StartDeployment only once the game has made this object inactive.
        game.dutyUI = Node<Canvas>("DutyUI", canvas);
        Transform duty = game.dutyUI.transform;
        game.topPanel = Node<TopPanel>("TopPanel", duty);
        game.topPanel.clock = Node<Clock>("Clock", game.topPanel.transform);
        game.topPanel.clock.timeText = Label("Time", game.topPanel.clock.transform);
        // One speed button per entry of Clock.speeds, in the same order, so speedButtons[i]
        // belongs to speeds[i]. For an entry 2 the button is named "Speed2" and labelled "x2", and
        // since the label has text, "x2" also becomes its localization key.
        game.topPanel.clock.speedButtons = new Button[Clock.speeds.Length];
        for (int i = 0; i < Clock.speeds.Length; i++)
        {
            game.topPanel.clock.speedButtons[i] = LabelledButton("Speed" + Clock.speeds[i], game.topPanel.clock.transform, "x" + Clock.speeds[i]);
        }
        game.infoPanel = Node<InfoPanel>("InfoPanel", duty);
        game.infoPanel.reputationText = Label("Reputation", game.infoPanel.transform);
        game.infoPanel.cashText = Label("Cash", game.infoPanel.transform);
        // The new-call button starts hidden; its Answer button calls answer on that same
        // NewCallInd.
        game.newCallButton = Node<NewCallInd>("NewCall", duty, false);
        LabelledButton("Answer", game.newCallButton.transform, "call.answer").onClick.AddListener(game.newCallButton.answer);
        // Node creates its GameObject with a RectTransform, so this GetComponent finds it. The
        // panel's unlabelled button has an empty Text and calls newReportGet.
        game.newReportPanel = Node("NewReportPanel", duty).GetComponent<RectTransform>();
        game.newReportPanel.gameObject.AddComponent<Animator>();
        game.newReportPanel.gameObject.AddComponent<AudioSource>();
        game.newReportPanel.gameObject.AddComponent<NewReportPanelComponent>();
        LabelledButton("Button", game.newReportPanel).onClick.AddListener(game.newReportGet);
        // DutyPlayer presses this button by calling onClick.Invoke on game.finishDeployment, which
        // runs the startDuty listener added just below.
        game.finishDeployment = LabelledButton("FinishDeployment", duty, "deployment.finish");
        game.finishDeployment.gameObject.AddComponent<Animator>();
        game.finishDeployment.onClick.AddListener(game.startDuty);
        // The tab components sit on Managers, while their TabControllers, each with a "Panels"
        // container from Tab, sit in the duty UI.
        UnitsTab units = managers.AddComponent<UnitsTab>();
        units.tabController = Tab("UnitsTab", duty);
        LabelledButton("Reinforcement", units.tabController.transform, "units.reinforcement").onClick.AddListener(units.callReinforcement);
        managers.AddComponent<ReportsTab>().tabController = Tab("ReportsTab", duty);
        // The summary starts inactive; DutyPlayer ends the run once it becomes active, and its
        // Close button calls hideSummary.
        game.dutySummary = Node<DutySummary>("DutySummary", canvas, false);
        game.dutySummary.summaryText = Label("Summary", game.dutySummary.transform);
        game.dutySummary.teamMembersParent = Node("TeamMembers", game.dutySummary.transform).transform;
        LabelledButton("Close", game.dutySummary.transform, "summary.close").onClick.AddListener(game.dutySummary.hideSummary);

        game.managementUI = Node<ManagmentManager>("Management", canvas);
        Transform management = game.managementUI.transform;
        // DutyPlayer finds this button with managementUI.transform.Find("StartDeployment"), which
        // searches direct children only, so its name and parent must stay as they are. Pressing it
        // runs startDeployment.
        LabelledButton("StartDeployment", management, "management.start_deployment").onClick.AddListener(game.startDeployment);
        game.managementUI.cashText = Label("Cash", management);
        game.managementUI.unassignedContainer = Node("Unassigned", management).transform;
        game.managementUI.squadsContainer = Node("Squads", management).transform;
        game.managementUI.shopContainer = Node("Shop", management).transform;
        // The Save button gets a SaveButton component and no onClick listener here.
        LabelledButton("Save", management, "management.save").gameObject.AddComponent<SaveButton>();
        // The assignment view starts inactive; its Return button only hides it again.
        AssignmentManager assignment = Node<AssignmentManager>("Assignment", management, false);
        Transform assignmentCanvas = Node("Canvas", assignment.transform).transform;
        LabelledButton("ReturnButton", assignmentCanvas, "assignment.return").onClick.AddListener(() => assignment.gameObject.SetActive(false));
        Label("Text", Node("InfoMessage", assignmentCanvas).transform);
        Node("Auto", assignmentCanvas);

        // The player's base and resources share one GameObject outside the canvas.
        GameObject headquarters = new GameObject("PlayerBase");
        headquarters.AddComponent<Call911.Player.PlayerBase>();
        headquarters.AddComponent<Call911.Player.PlayerResources>();

        // The map and player loaders are added last, on their own object.
        GameObject loaders = new GameObject("Loaders");
        loaders.AddComponent<MapLoader>();
        loaders.AddComponent<PlayerLoader>();
    }

    /// <summary>
    /// Makes a TabController whose container is a "Panels" child node.
    /// </summary>
    static TabController Tab(string name, Transform parent)
    {
        TabController tab = Node<TabController>(name, parent);
        tab.container = Node("Panels", tab.transform).transform;
        return tab;
    }

    /// <summary>
    /// Builds one parentless police unit: a Touch child with a PressGesture, the visual's icon,
    /// seats and status as children, and a Collider, Seeker and behaviour component on the root.
    /// </summary>
    static GameObject PoliceBasePrefab()
    {
        GameObject unit = Node("PoliceBase", null);
        Node<PressGesture>("Touch", unit.transform);
        unit.AddComponent<PoliceBase>();
        PoliceVisual visual = unit.AddComponent<PoliceVisual>();
        visual.icon = Node<Image>("Icon", unit.transform);
        visual.seatsTransform = Node("Seats", unit.transform).transform;
        visual.status = Label("Status", unit.transform);
        unit.AddComponent<Collider>();
        unit.AddComponent<Seeker>();
        unit.AddComponent<PoliceBehaviourComponent>();
        return unit;
    }

    static GameObject ReportBasePrefab()
    {
        GameObject report = Node("ReportBase", null);
        ReportBase reportBase = report.AddComponent<ReportBase>();
        // The search-area panel starts inactive. The trigger Collider is on a child node, not on
        // the report root.
        reportBase.searchAreaPanel = Node("SearchArea", report.transform, false).GetComponent<RectTransform>();
        report.AddComponent<ReportVisual>().icon = Node<Image>("Icon", report.transform);
        report.AddComponent<Animator>();
        Node<Collider>("Trigger", report.transform);
        report.AddComponent<ReportBehaviourComponent>();
        report.AddComponent<Seeker>();
        report.AddComponent<GroundFollower>();
        return report;
    }

    static GameObject ObjectBasePrefab()
    {
        GameObject building = Node("ObjectBase", null);
        ObjectBase objectBase = building.AddComponent<ObjectBase>();
        objectBase.icon = Node<SpriteRenderer>("Icon", building.transform);
        objectBase.pin = Node("Pin", building.transform).transform;
        // The Collider and its ObjectInput share the Trigger child, so input comes from that
        // child, not from the building root.
        Node<Collider>("Trigger", building.transform).gameObject.AddComponent<ObjectInput>();
        return building;
    }

    static GameObject ReportPanelPrefab()
    {
        ReportPanel panel = Node<ReportPanel>("ReportPanel", null);
        // The panel root is both the ReportPanel and its Button; its Time label has no text and so
        // no localization key.
        panel.gameObject.AddComponent<Button>();
        panel.time = Label("Time", panel.transform);
        return panel.gameObject;
    }

    static GameObject ReportWindowPrefab()
    {
        ReportWindow window = Node<ReportWindow>("ReportWindow", null);
        window.talkDetailsPanel = Node<TalkDetailsPanel>("Talk", window.transform);
        window.talkDetailsPanel.gameObject.AddComponent<Animator>();
        window.talkDetailsPanel.gameObject.AddComponent<AudioSource>();
        window.talkDetailsPanel.callerText = Label("Caller", window.talkDetailsPanel.transform);
        // Both answer buttons get empty labels, so neither has a localization key. The talk
        // panel's own Close button is separate from the window's.
        window.talkDetailsPanel.answerButtons = new[] { LabelledButton("Answer1", window.talkDetailsPanel.transform), LabelledButton("Answer2", window.talkDetailsPanel.transform) };
        window.talkDetailsPanel.closeButton = LabelledButton("Close", window.talkDetailsPanel.transform, "report.close");
        window.onSiteDetailsPanel = Node<OnSiteDetailsPanel>("OnSite", window.transform, false);
        // This listener binds to GameManager.instance at the moment the window is built, so the
        // factory needs a GameManager instance then. A later GameManager would not receive the
        // click.
        LabelledButton("Close", window.transform, "report.close").onClick.AddListener(GameManager.instance.hideDisplayed);
        return window.gameObject;
    }

    static GameObject SquadPanelPrefab()
    {
        SquadPanel panel = Node<SquadPanel>("SquadPanel", null);
        panel.vehicleText = Label("Vehicle", panel.transform);
        panel.membersContainer = Node("Members", panel.transform).transform;
        return panel.gameObject;
    }

    static GameObject OnSiteElementPrefab()
    {
        OnSiteElementUI icon = Node<OnSiteElementUI>("OnSiteElement", null);
        icon.text = Label("Text", icon.transform);
        return icon.gameObject;
    }

    static GameObject SearchSectorPrefab()
    {
        GameObject sector = Node("SearchSector", null);
        sector.AddComponent<Image>();
        // The Animator is added disabled. The Area child holds the SearchCollider and a Collider
        // with radius 3.
        sector.AddComponent<Animator>().enabled = false;
        sector.AddComponent<SearchArea>();
        Node<SearchCollider>("Area", sector.transform).gameObject.AddComponent<Collider>().radius = 3f;
        return sector;
    }

    static GameObject TeamMemberSummaryPrefab()
    {
        // The root's name is the same string as its key in the prefabs database; the slot node and
        // the information label are its only children.
        GameObject summary = Node("TeamMemeberSummary", null);
        Node("teamMemberSlot", summary.transform);
        Label("information", summary.transform);
        return summary;
    }
}
