/*
 * The Menu scene's map downloader is driven through its search popups, download coroutines and
 * city loader, and the messages, listed cities, server switching and files left in the temporary
 * map cache are checked. StartMenu loads the menu and waits for assets; Search and
 * SearchFromTheWindow start a lookup and wait for a popup, Downloaded polls for a cached file, and
 * ListedCities reads the popup's city labels. The service address, network reachability and towns
 * preference are put back by the tests that change them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Call911.GameLogic;
using Call911.Managers;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : EngineTest
{
    private static string TempMaps
    {
        // Downloads land in this folder, which tests poll and which an abort is expected to empty.
        get { return Path.Combine(Application.temporaryCachePath, "Maps"); }
    }

    private static MapDownloader StartMenu()
    {
        Load("Menu");
        Until(() => !ExternalAssetsManager.instance.IsOnLoad);
        return MapDownloader.instance;
    }

    private static void Search(string cityName)
    {
        // Hides any earlier popup so the wait below ends only on the one this search opens.
        PopUpManager.instance.hidePopUp();
        MapDownloader.instance.StartCoroutine(MapDownloader.instance.checkTranslator(cityName));
        Until(() => PopUpManager.instance.popUp.activeSelf);
    }

    private static void Downloaded(string file)
    {
        Until(() => File.Exists(Path.Combine(TempMaps, file)));
    }

    private static string[] ListedCities()
    {
        return PopUpManager.instance.citiesContainer.GetComponentsInChildren<Text>(true).Select(text => text.text).ToArray();
    }

    /// <summary>
    /// The name typed into the free game window's field and searched with its button.
    /// </summary>
    private static void SearchFromTheWindow(string cityName, bool answered = true)
    {
        Transform window = GUIMenuManager.instance.freeGameMobileWindow.transform;
        window.Find("CityName").GetComponent<InputField>().text = cityName;
        window.Find("Search").GetComponent<Button>().onClick.Invoke();
        // With answered false the condition is already true, so the call returns at once and
        // leaves the search running.
        Until(() => PopUpManager.instance.popUp.activeSelf || !answered);
    }

    [Fact]
    public void ACitySearchedInTheFreeGameWindowIsDownloadedAndPlayed()
    {
        StartMenu();
        TipManager.instance.closeTipButtonMobile.onClick.Invoke();
        SearchFromTheWindow("Waipahi");
        Assert.Equal(new[] { "Waipahu" }, ListedCities());

        PopUpManager.instance.citiesContainer.GetChild(0).GetComponent<Button>().onClick.Invoke();
        // The abort button is expected while the picked city downloads, and the game then opens on
        // its full map.
        Assert.True(TipManager.instance.abortButtonMobile.gameObject.activeSelf);
        Until(() => GameManager.instance != null);
        Assert.Equal("9000003 fullMap", GameManager.instance.cityData.name);
    }

    [Fact]
    public void AnEmptySearchFromTheWindowGivesTheMenuBack()
    {
        StartMenu();
        TipManager.instance.closeTipButtonMobile.onClick.Invoke();
        SearchFromTheWindow("");

        // Answering the empty-search popup brings back the tip's close button; closing it shows
        // the menu with no download running.
        PopUpManager.instance.buttons[0].onClick.Invoke();
        Assert.True(TipManager.instance.closeTipButtonMobile.gameObject.activeSelf);
        TipManager.instance.closeTipButtonMobile.onClick.Invoke();
        Assert.True(TipManager.instance.menuButtons[0].activeSelf);
        Assert.False(MapDownloader.instance.isRunning);
    }

    [Fact]
    public void SeveralMatchesAreListedWithPopulationCountryAndRegion()
    {
        StartMenu();
        Search("Springfield");

        Assert.Equal(new[] { "Springfield, population: 116250, USA, Illinois", "Springfield, population: 155929, USA, Massachusetts" }, ListedCities());
        Assert.Equal("9000002", PopUpManager.instance.citiesContainer.GetChild(1).GetComponent<DetectedCityTag>().cityId);
    }

    [Fact]
    public void ACityMissingOnTheCDNIsOfferedInTheTipEvenClosedAndPickedAgainReplacesIt()
    {
        StartMenu();
        SearchFromTheWindow("Springfield");
        TipManager.instance.closeTipButtonMobile.onClick.Invoke();
        PopUpManager.instance.citiesContainer.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Frames(1);
        // Picking a Springfield absent from the CDN puts it in the tip's list even with the tip
        // closed; picking the other later replaces it, leaving one entry.
        Assert.Equal(new[] { "9000001" }, TipManager.instance.iPhone.GetComponentsInChildren<DetectedCityTag>().Select(city => city.cityId));

        SearchFromTheWindow("Springfield");
        PopUpManager.instance.citiesContainer.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Frames(1);
        Assert.Equal(new[] { "9000002" }, TipManager.instance.iPhone.GetComponentsInChildren<DetectedCityTag>().Select(city => city.cityId));
    }

    [Fact]
    public void APickedSuggestionIsSearchedAndItsOnlyMatchDownloaded()
    {
        StartMenu();
        Search("Kapolel");
        Assert.Equal("Did you mean:", PopUpManager.instance.messageText.text);
        Assert.Equal(new[] { "Kapolei" }, ListedCities());

        PopUpManager.instance.citiesContainer.GetChild(0).GetComponent<Button>().onClick.Invoke();
        // The background image arriving marks the end of the download, and the cached map is
        // expected to be XML.
        Downloaded("150921582BCG.png");
        Assert.StartsWith("<?xml", File.ReadAllText(Path.Combine(TempMaps, "150921582.xml")));
    }

    [Fact]
    public void NoMatchOffersTheTownsSearchWhichRetriesWithTowns()
    {
        StartMenu();
        TipManager.instance.closeTipButtonMobile.onClick.Invoke();
        SearchFromTheWindow("Ewa Beach");
        Assert.Equal("No city found. Search towns too?", PopUpManager.instance.messageText.text);

        // Accepting turns town search on in the preferences and the window's toggle and downloads
        // the found town; with towns on, a name with no match gets the plain message.
        PopUpManager.instance.buttons[0].onClick.Invoke();
        Assert.True(Preferences.searchTowns);
        Assert.True(GUIMenuManager.instance.freeGameMobileWindow.GetComponent<SingleGameWindow>().searchTownsToggle.isOn);
        Assert.True(TipManager.instance.abortButtonMobile.gameObject.activeSelf);
        Until(() => GameManager.instance != null);
        Assert.Equal("9000005", Preferences.cityID);

        StartMenu();
        Search("Nowhere");
        Assert.Equal("No city found with that name.", PopUpManager.instance.messageText.text);
        // Put back so later tests search cities only.
        Preferences.searchTowns = false;
    }

    [Theory]
    [InlineData("Venice", "This city can't be played. Choose another.")]
    [InlineData("", "No internet connection. Check it and try again.")]
    public void ServiceErrorsShowTheirPopups(string cityName, string message)
    {
        StartMenu();
        Search(cityName);

        Assert.Equal(message, PopUpManager.instance.messageText.text);
        // Such errors are expected to leave the default service address in place.
        Assert.Equal(MapDownloader.serviceAddrDef, MapDownloader.serviceAddr);
    }

    [Fact]
    public void AServiceThatIsDownSwitchesToTheOtherServer()
    {
        StartMenu();
        // The failure is expected to move the downloader to the backup address, switchServer moves
        // it back, and finally restores the default either way.
        MapDownloader.serviceAddr = "http://home.gamemaps.example:8080/down";
        try
        {
            Search("Kapolei");
            Assert.Equal("No internet connection. Check it and try again.", PopUpManager.instance.messageText.text);
            Assert.Equal(MapDownloader.serviceAddrBack, MapDownloader.serviceAddr);
            MapDownloader.instance.switchServer();
            Assert.Equal(MapDownloader.serviceAddrDef, MapDownloader.serviceAddr);
        }
        finally
        {
            MapDownloader.serviceAddr = MapDownloader.serviceAddrDef;
        }
    }

    [Fact]
    public void DownloadingByNameCachesTheMapAndAnIdOutsideTheCacheIsRejected()
    {
        MapDownloader maps = StartMenu();
        // The id "0" with a name is expected to find the city by name and cache it under its own
        // id.
        maps.downloadCity("0", "Waipahu");
        Downloaded("9000003BCG.png");
        Assert.True(File.Exists(Path.Combine(TempMaps, "9000003.xml")));

        string outside = Path.Combine(AppContext.BaseDirectory, "content", "911maps", "escape.xml");
        File.WriteAllText(outside, "<osm/>");
        try
        {
            // An id with a parent-folder part is expected to leave no file above the cache, though
            // a matching file exists beside the bundled maps; the wait ends when the download's
            // bookkeeping empties, plus a frame.
            maps.StartCoroutine(maps.GetCity("../escape", "Escape"));
            Until(() => maps.finishedCoroutines.Count == 0);
            Frames(1);
            Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "escape.xml")));
        }
        finally
        {
            File.Delete(outside);
        }
    }

    [Fact]
    public void AQuietDownloadBuildsTheCityOrItsPreviewWithoutABackground()
    {
        MapDownloader maps = StartMenu();
        // With quietDownloading on, a plain city id gives the full map and a campaign id only a
        // preview map with its small background, and no popup appears.
        maps.quietDownloading = true;

        maps.StartCoroutine(maps.GetCity("150921582", "Kapolei"));
        Until(() => maps.city != null);
        Assert.Equal("150921582 fullMap", maps.city.name);

        maps.finishedCoroutines.Clear();
        maps.StartCoroutine(maps.GetCity("campaign_detroit", "Detroit"));
        Until(() => maps.city != null && maps.city.name == "campaign_detroit previewMap");
        Assert.True(File.Exists(Path.Combine(TempMaps, "campaign_detroitBCGn.jpg")));
        Assert.False(PopUpManager.instance.popUp.activeSelf);
    }

    [Fact]
    public void TheScenarioDownloadsWalkEveryScenarioMap()
    {
        MapDownloader maps = StartMenu();
        bool ended = false;

        // downloadContent ends through its callback, after which both campaign backgrounds are
        // expected in the cache.
        maps.StartCoroutine(maps.downloadContent(() => ended = true));
        Until(() => ended);
        Downloaded("campaign_detroitBCGn.jpg");
        Downloaded("campaign_miamiBCG.png");

        // Each abort empties the cache, so every later variant is checked only on the files it
        // fetches itself.
        maps.abortDownload();
        Assert.Empty(Directory.GetFiles(TempMaps));
        maps.StartCoroutine(maps.downloadContentBIG());
        Downloaded("campaign_detroitBCGn.jpg");

        maps.abortDownload();
        maps.StartCoroutine(maps.downloadContentPL());
        Downloaded("campaign_miamiBCG.png");
        Downloaded("campaign_detroitBCG.png");
    }

    [Fact]
    public void AbortingClearsTheCacheAndReturnsFromAnIncompleteCareerWindow()
    {
        MapDownloader maps = StartMenu();
        // Leaves a partial file, a finished-coroutine entry and an open career window on a cleared
        // campaign screen, so the abort has each of these to undo.
        File.WriteAllText(Path.Combine(TempMaps, "partial.xml"), "<osm>");
        GUIMenuManager.instance.careerWindowMobile.SetActive(true);
        GUIMenuManager.instance.cityWindowMobile.clearCampaignScreen();
        Frames(1);
        maps.finishedCoroutines.Add("xml");

        maps.abortDownload();

        Assert.False(GUIMenuManager.instance.careerWindowMobile.activeSelf);
        Assert.Empty(Directory.GetFiles(TempMaps));
        Assert.Empty(maps.finishedCoroutines);
    }

    [Fact]
    public void AbortStopsTheRunningDownload()
    {
        MapDownloader maps = StartMenu();
        TipManager.instance.closeTipButtonMobile.onClick.Invoke();
        SearchFromTheWindow("Waipahu", false);
        // Waits for the search's city data so the abort lands while the download is under way.
        Until(() => maps.citiesXML.Count > 0);

        TipManager.instance.abortButtonMobile.onClick.Invoke();
        // A real one-second sleep and then twenty 0.1 s frames give the stopped download time to
        // wind down before the checks.
        System.Threading.Thread.Sleep(1000);
        Frames(20, 0.1f);

        Assert.False(maps.isRunning);
        Assert.Equal(1, GUIMenuManager.instance.citiesList.childCount);
        Assert.True(TipManager.instance.menuButtons[0].activeSelf);
        SearchFromTheWindow("Waipahi");
        Assert.Equal(new[] { "Waipahu" }, ListedCities());
    }

    [Fact]
    public void OfflineTheDownloaderSaysSoUnlessQuiet()
    {
        MapDownloader maps = StartMenu();
        // Reachability is forced off and restored in finally; quietDownloading decides only
        // whether the popup shows, not the result.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            maps.quietDownloading = true;
            Assert.False(maps.checkNetworkReachability());
            Assert.False(PopUpManager.instance.popUp.activeSelf);
            maps.quietDownloading = false;
            Assert.False(maps.checkNetworkReachability());
            Assert.Equal("No internet connection. Check it and try again.", PopUpManager.instance.messageText.text);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void TheCityLoaderReadsBoundsRoadsPlacesAndTheRoadGraph()
    {
        MapDownloader maps = StartMenu();

        // This overload returns the CityData directly, read from the bundled map with the full-map
        // size and all districts.
        CityData city = maps.GetCity(Path.Combine(Application.streamingAssetsPath, "Maps", "150921582.xml"), MapDownloader.size.fullMap, true, MapDownloader.PlayerDistrict.all, "150921582");

        Assert.Equal(-158.09, city.xmin, 6);
        Assert.Equal(21.341, city.ymax, 6);
        Assert.Equal(11132, city.latFactor, 3);
        Assert.Equal(7, city.ways.Count);
        MapPoint police = city.POIs["police"].Single();
        Assert.Equal("Kapolei Police Station", police.name);
        Assert.Equal("Kamokila Boulevard", city.ways[police.wayidx].name);
        // A point inside the bounds, latitude first, is expected to name the street there.
        Assert.Equal("Kalaimoku Street", city.getWayNameFor(21.337, -158.0801));
        Assert.Equal(0, city.getCityLevel());
        // Loading also fills the shared pathfinding graph, twelve nodes with at most four
        // connections each, and makes one line object per way, seven in all.
        Assert.Equal(12, Pathfinding.AstarPath.graph.Count);
        Assert.Equal(4, Pathfinding.AstarPath.graph.Max(node => node.connections.Count));
        Assert.Equal(7, city.GetComponentsInChildren<PathLineNew>().Length);
    }
}
