/*
 * Holds game settings as static fields. setDefaultPreferences fills them from Unity PlayerPrefs,
 * where each boolean is stored as an int and any positive value means true. The second argument of
 * each read is the value used when the key was never stored. City IDs are read only when not
 * already set, and the two database names are reset to fixed values rather than read.
 */
using UnityEngine;
using Call911.General;

/// <summary>
/// Preferences model.
/// </summary>
public class Preferences : Singleton<Preferences> {

	public const float expertDifficultyFactor = 4;
	public const string seenELMKey = "seenELM";
	public const string seenSARKey = "seenSAR";
	
	public static bool showDebugLog;
  	public static bool showDebugger;

	public static string cityID;
	public static string lastCityID;
	public static bool drawRoads;
	public static bool showTexts;
	public static float difficulty;
	public static bool instantReports;
	public static bool instantCalls;
	public static bool alwaysFight;
	public static bool showOnSiteinstantly;
	public static bool validateTeams;
	/// <summary>
	/// These initializers hold until setDefaultPreferences runs, and then stored values replace
	/// them.
	/// </summary>
	public static bool showTutorial = true;
	public static string testConversation = string.Empty;
	public static Call911.GameLogic.Scenario currentScenario;
	public static string reportsDB = "reportTypes7";
	public static string conversationsDB = "reportConversation5";
	public static bool preloadImages;
	public static bool autoOneAnswer = true;
	public static bool lockOrientation = true;
	public static bool moveByEdge;
	public static bool selfTalk;
	public static bool showTotd = true;
	public static bool isCareerMode;
	public static bool reimportConv = true;
	public static bool showAchievements = true;
	public static bool deselectPoliceAfterRequest = true;
	public static bool searchTowns;
	public static bool isFirstRun;
	public static bool searchTutorialCompleted;
	public static bool showStuckInSnowPopUp;

	/// <summary>
	/// Sets the default preferences.
	/// </summary>
	public static void setDefaultPreferences() {
		
		showDebugger = PlayerPrefs.GetInt ("showDebugger", 0) > 0;
		showDebugLog = PlayerPrefs.GetInt ("showDebugLog", 0) > 0;
		showTutorial = PlayerPrefs.GetInt ("showTutorial", 1) > 0;
		
		// A city ID already set during this session is kept instead of being replaced from
		// storage.
		if (cityID == null || cityID == string.Empty) {
			cityID = PlayerPrefs.GetString ("cityID", "150921582");	
		}

		if (lastCityID == null || lastCityID == string.Empty) {
			// With no default given, a missing key leaves lastCityID as an empty string.
			lastCityID = PlayerPrefs.GetString ("lastCityID");
		}
	
		isCareerMode = PlayerPrefs.GetInt ("isCareerMode", 0) > 0;
		showTexts = PlayerPrefs.GetInt ("showTexts", 1) > 0;
		instantReports = PlayerPrefs.GetInt ("instantReports", 0) > 0;
		instantCalls = PlayerPrefs.GetInt ("instantCalls", 0) > 0;
		testConversation = PlayerPrefs.GetString ("testConversation", string.Empty);
		alwaysFight = PlayerPrefs.GetInt ("alwaysFight", 0) > 0;
		showOnSiteinstantly = PlayerPrefs.GetInt ("showOnSiteinstantly", 0) > 0;
		validateTeams = PlayerPrefs.GetInt ("validateTeams", 1) > 0;
		// These are not read from PlayerPrefs, so each call undoes any change made to them at
		// runtime.
		reportsDB = "reportTypes7";
		conversationsDB = "reportConversation5";
		preloadImages = PlayerPrefs.GetInt ("preloadImages", 1) > 0;
		autoOneAnswer = PlayerPrefs.GetInt ("autoOneAnswer", 1) > 0;
		lockOrientation = PlayerPrefs.GetInt ("lockOrientation", 1) > 0;
        moveByEdge = PlayerPrefs.GetInt("moveByEdge", 1) > 0;
    	drawRoads = PlayerPrefs.GetInt ("drawRoads", 0) > 0;
		selfTalk = PlayerPrefs.GetInt ("selfTalk", 0) > 0;
		searchTowns = PlayerPrefs.GetInt ("searchTowns", 0) > 0;

		// Counts as a first run until a 0 has been stored under this key.
		isFirstRun = PlayerPrefs.GetInt ("isFirstRun", 1) > 0;
		searchTutorialCompleted = PlayerPrefs.GetInt ("searchTutorialCompleted", 0) > 0;
		showStuckInSnowPopUp = PlayerPrefs.GetInt ("showStuckInSnowPopUp", 1) > 0;
		deselectPoliceAfterRequest = PlayerPrefs.GetInt ("deselectPoliceAfterRequest", 1) > 0;
      }
}
