/*
 * Loads the player profile from PlayerProfile.xml in the persistent data folder, or builds and
 * saves a new one, and keeps it in the static profileInstance. After loading, unless scenario
 * modding is on, the saved campaign level list is lined up index by index against the current
 * scenario list. Where they differ, DLC cities are dropped or inserted, and the profile is saved
 * if any index differed. A newly inserted DLC city starts unlocked only if the city before it
 * reached its goal, read from single values in its Stories or Career save. setPlayerProfile ends
 * by checking achievements on the loaded or new profile.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Call911.Managers;
using Call911.General;
using Call911.GameLogic;

/// <summary>
/// PlayerProfile manager.
/// </summary>
public class PlayerProfileManager : Singleton<PlayerProfileManager>
{
	/// <summary>
	/// Shared static state, null until Load or createNewPlayerProfile assigns it.
	/// </summary>
	public static PlayerProfile profileInstance;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
	}
	
	/// <summary>
	/// Sets player profile.
	/// </summary>
	public void setPlayerProfile ()
	{
		if (File.Exists(Application.persistentDataPath + "/PlayerProfile.xml")) {
			Load (Application.persistentDataPath + "/PlayerProfile.xml");
		} else {
			createNewPlayerProfile();
		}
		profileInstance.checkAchievements();
	}

	#region deserialization / serialization
	/// <summary>
	/// Load the specified path.
	/// </summary>
	/// <param name="path">Path.</param>
	public void Load (string path)
	{
		Debug.Log ("Loading PlayerProfile from: " + path);
		// A missing or malformed file throws out of here, because deserializeXML does not catch.
		profileInstance = (PlayerProfile)deserializeXML (path, typeof(PlayerProfile));
		if (!PreferencesEdit.instance.modScenario) {
			checkScenarioDifference ();
		}	    
	}

	/// <summary>
	/// Only the i == j pass of the inner loop acts, so both lists are walked in step. For example,
	/// with available [A, D, B], saved [A, B] and D a DLC city: index 1 holds B instead of D, B is
	/// not DLC and D is, so D is inserted to give [A, D, B], and index 2 then matches.
	/// </summary>
	private void checkScenarioDifference() {
		bool needSave = false;
		
		List<Scenario> avaiableCities = profileInstance.CreateScenario();
		for (int i = 0; i < avaiableCities.Count; i++) {
			for (int j = 0; j < profileInstance.campaign.levelList.Count; j++) {
				if (i == j) {
					string cityIdFromSave = profileInstance.campaign.levelList[j].cityId;
					if (avaiableCities[i].cityId == cityIdFromSave) {
						// This break leaves only the inner loop and skips setting needSave for a
						// matching index.
						break;
					} else {
						List<Scenario> dlcCities = profileInstance.GetDlcCities();
						// A saved DLC city that is out of place is removed. Otherwise a missing
						// DLC city from the current list is inserted. If neither is DLC, the list
						// is left alone but still marked for saving.
						if (dlcCities.Exists(x => x.cityId == cityIdFromSave)) {
							profileInstance.campaign.levelList.RemoveAt(j);
						} else if (dlcCities.Exists(x => x.cityId == avaiableCities[i].cityId)) {
							Scenario insertedElement = avaiableCities[i];
							// The entry just before the insertion point decides whether the new
							// city opens.
							if (isNewCityUnlocked(profileInstance.campaign.levelList[j - 1])) {
								insertedElement.locked = false;
							}
							profileInstance.campaign.levelList.Insert(i, insertedElement);
						}
					}
					
					needSave = true;
				}
			}
		}
		if (needSave) {
			profileInstance.Save();
		}
	}

	/// <summary>
	/// True only for an unlocked city whose Stories or Career save shows it was finished.
	/// </summary>
	private bool isNewCityUnlocked(Scenario dlcCity) {
		if (!dlcCity.locked) {
			string storiesSavePath = Application.persistentDataPath + "/Stories/" + dlcCity.cityId + ".xml";
			string careerSavePath = Application.persistentDataPath + "/Career/" + dlcCity.cityId + ".xml";
			return isPreviousCityCompleted(storiesSavePath) || isPreviousCityCompleted(careerSavePath);
		}
		return false;
	}

	/// <summary>
	/// The save kind is told from the path text, with Stories checked before Career; a missing file,
	/// or a value missing or unreadable in it, counts as not completed.
	/// </summary>
	private bool isPreviousCityCompleted(string path) {
		bool completed = false;
		if (File.Exists(path)) {
			if (path.Contains("Stories")) {
				// Stories counts as done when globalStatistics/dutiesDone reaches
				// endCityAfterDuties, for example 12 duties against 10.
				completed = Int32.TryParse(getFromXML(path, "globalStatistics", "dutiesDone"), out int dutiesDone) && Int32.TryParse(getFromXML(path, "endCityAfterDuties"), out int endCityAfterDuties) && dutiesDone >= endCityAfterDuties; 
			} else  if (path.Contains("Career") ) {
				// Invariant culture makes a stored "3.5" parse the same under any system locale.
				completed = float.TryParse(getFromXML(path, "globalStatistics", "reputation"), NumberStyles.Float, CultureInfo.InvariantCulture, out float reputation) && float.TryParse(getFromXML(path, "reputationBorder"), NumberStyles.Float, CultureInfo.InvariantCulture, out float reputationBorder) && reputation >= reputationBorder; 
			}
		}
		return completed;
	}
	/// <summary>
	/// Deserializes the generic xml.
	/// </summary>
	/// <returns>The generic xml.</returns>
	/// <param name="path">Path.</param>
	/// <param name="type">Type.</param>
	public object deserializeXML (string path, System.Type type)
	{
		XmlSerializer serializer = new XmlSerializer (type);
		using (FileStream stream = new FileStream (path, FileMode.Open)) {
			return serializer.Deserialize (stream);
		}
	}

	#endregion

	/// <summary>
	/// Reads forward to the first firstFollow element, then to the next secondFollow after it if
	/// one is given. ReadStartElement steps inside so Value holds its text. Any exception,
	/// including an element that is not found, returns an empty string.
	/// </summary>
	public string getFromXML (string path, string firstFollow, string secondFollow = null)
	{

		XmlReader reader = XmlReader.Create(path);
		string elementvalue;

		try
		{	
			reader.ReadToFollowing(firstFollow);

			if (secondFollow != null) {
				reader.ReadToFollowing(secondFollow);
			}

			reader.ReadStartElement();
			elementvalue = reader.Value;
			reader.Close();
			return elementvalue;
		}
		catch(Exception ex)
		{
			reader.Close();
			return string.Empty;
		}	
	}

	/// <summary>
	/// The new profile gets the full current scenario list as its campaign levels and is saved at
	/// once. The achievements passed in, if any, replace the defaults.
	/// </summary>
	internal void createNewPlayerProfile(List<Achievement> achievementsList = null) {
		profileInstance = new PlayerProfile();
		profileInstance.campaign.levelList = profileInstance.CreateScenario();
		
		if (achievementsList != null) {
			profileInstance.achievementList = achievementsList;
		}
		
		profileInstance.Save();
	}

	#region oneCity
	/// <summary>
	/// One-city saves go under OneCity/&lt;cityId&gt;/, with file names taken from OneCitySaves
	/// members.
	/// </summary>
	public static string oneCityDirectory {
		get {
			return Path.Combine(Application.persistentDataPath, "OneCity");
		}
	}
	public static string oneCityLastSave(string cityId) {
		return Path.Combine(Path.Combine(oneCityDirectory, cityId), OneCitySaves.lastduty + ".xml");
	}
	public static string oneCityCheckpoint(string cityId) {
		return Path.Combine(Path.Combine(oneCityDirectory, cityId), OneCitySaves.checkpoint + ".xml");
	}
	#endregion
}
