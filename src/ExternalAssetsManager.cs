/*
 * Prepares the content the game needs before the menu is usable: the calls asset bundle is
 * downloaded when absent and then loaded, add-on content is loaded, the player profile and version
 * text are set, and the career map files are copied from streaming assets into persistent storage.
 * load starts one coroutine that runs these steps in that order, and isOnLoad blocks a second run
 * until that coroutine finishes or stops. Each early stop resets isOnLoad, so tryLoadAgain can
 * start the sequence again. When every step is done, the loader is hidden and the windows due
 * after a game are shown.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LocalizationEditor;
using Call911.GameLogic;
using Call911.General;
using Call911.Managers;

public class ExternalAssetsManager : Singleton<ExternalAssetsManager>
{
	private bool isInitialized = false;
	private bool isOnLoad = false;
	public bool IsOnLoad { get { return isOnLoad; } }

	private readonly List<ContentInfo> requiredMaps = new List<ContentInfo>();
	private readonly List<ContentInfo> requiredAssetBundles = new List<ContentInfo>();

	/// <summary>
	/// Refills both content lists; on a repeat call they are cleared first, so a retry does not add
	/// the same entries twice.
	/// </summary>
	void init()
	{
		if(isInitialized)
		{
			requiredMaps.Clear();
			requiredAssetBundles.Clear();
		}

		//Maps
		requiredMaps.Add(new ContentInfo("default city", "150921582", Application.persistentDataPath + "/Maps/150921582.xml"));

		//Calls
		requiredAssetBundles.Add(new ContentInfo("calls", "0", AssetBundleManager.instance.assetBundleDir + "/calls"));

		isInitialized = true;
	}

	public void load()
	{
		// A call made while the coroutine is still running is ignored.
		if(isOnLoad)
			return;

		isOnLoad = true;

		init();
		StartCoroutine(getRequiredContentCoroutine());
	}

	public void tryLoadAgain()
	{
		// With the flag cleared, a retry that fails again raises the loading error popup once more
		// instead of being judged by the earlier error.
		NotificationHelper.isError = false;
		load();
	}

	public IEnumerator getRequiredContentCoroutine()
	{
		// Bundles are fetched only while the bundle manager reports nothing loaded, so a retry
		// after a success skips this step.
		if(!AssetBundleManager.instance.isLoaded)
			yield return getCallsAudio();

		// An authentication error whose popup is still open stops loading here.
		if (AchievementManager.instance.isAuthenticationError && PopUpManager.instance.popUp.activeSelf)
		{
			isOnLoad = false;
			yield break;
		}

		// If bundles are still missing and no error was raised yet, the loading error popup is
		// shown and the run stops. If an error was raised and its alert panel is still open, the
		// run stops without a second popup. Otherwise it goes on.
		if(!AssetBundleManager.instance.isLoaded && !NotificationHelper.isError)
		{
			Debug.Log("Asset Bundle loading error!!!");
			NotificationHelper.displayErrorPopup("popup.message.loading_error");
			isOnLoad = false;
			yield break;
		}
		else if(NotificationHelper.isError && PopUpManager.instance.alertPanel.activeSelf)
		{
			isOnLoad = false;
			yield break;
		}

		// Add-ons load before the profile is set, and maps load after it; showAfterGame reads the
		// profile's campaign, so it runs last.
		yield return getDLC();

		PlayerProfileManager.instance.setPlayerProfile();

		if(GUIMenuManager.instance && GUIMenuManager.instance.versionDisplay)
			GUIMenuManager.instance.versionDisplay.setVersionInfo();

		yield return getMaps();

		turnOffLoader();
		// isOnLoad is cleared before showAfterGame, so a load started from one of those windows is
		// not ignored.
		isOnLoad = false;
		showAfterGame();
	}

	/// <summary>
	/// Back from a won city, the career's next city is unlocked and the career shown, with the rate
	/// us popup while it is enabled; sent to the add-ons, the extensions window opens, and otherwise
	/// the add-ons' promo is offered while it is enabled and that window isn't open.
	/// </summary>
	void showAfterGame()
	{
		// The city after the one in Preferences.cityID is unlocked and saved. For example, with 5
		// cities and the current one at index 2, index 3 is unlocked. If the current city is the
		// last one, or not found (index -1), nothing is unlocked, but the career window still
		// opens.
		if (ScenarioManager.canShowUnlockedCity)
		{
			ScenarioManager.canShowUnlockedCity = false;
			List<Scenario> cities = PlayerProfileManager.profileInstance.campaign.levelList;
			int won = cities.FindIndex(city => city.cityId == Preferences.cityID);
			if (won >= 0 && won + 1 < cities.Count)
			{
				cities[won + 1].locked = false;
				PlayerProfileManager.profileInstance.Save();
			}
			GUIMenuManager.instance.careerWindow.SetActive(true);
			if (PreferencesEdit.instance.isRateUsEnabled)
				RateUsComponent.instance.displayPopUp();
		}
		// Because of the else, the promo popup never appears in the same pass that opens the
		// extensions window.
		if (ScenarioManager.canShowExtensions)
		{
			ScenarioManager.canShowExtensions = false;
			GUIMenuManager.instance.showExtensionsWindow();
		}
		else if (PreferencesEdit.instance.isPromoNotification && !GUIMenuManager.instance.extensionsWindow.activeSelf)
			PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.promo"), PromoNotificationHelper.GoToExtensionsWindow, null);
	}

	/// <summary>
	/// Returns false when there is no connection, after hiding any visible tip and showing a popup
	/// whose action is Application.Quit.
	/// </summary>
	public bool checkNetworkReachability()
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if(TipManager.instance.tip.activeSelf || TipManager.instance.tipMobile.activeSelf)
			{
				TipManager.instance.tip.SetActive(false);
				TipManager.instance.tipMobile.SetActive(false);
			}

			PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.no_connection"), Application.Quit, true);
			return false;
		}

        return true;
	}

	IEnumerator getMaps()
	{
		// Each file is copied only when it is not yet in the persistent Maps folder. The city list
		// is filled only while it has no children.
		yield return getFullContent(MapsIds.toCareerMapsId[MapsIds.CAREER_MAPS.KAPOLEI] + ".xml");
		yield return getFullContent(MapsIds.toCareerMapsId[MapsIds.CAREER_MAPS.KAPOLEI] + "BCGsmall.png");
		yield return getFullContent(MapsIds.toCareerMapsId[MapsIds.CAREER_MAPS.KAPOLEI] + "BCGbig.png");
		yield return getFullContent(MapsIds.toCareerMapsId[MapsIds.CAREER_MAPS.KAPOLEI] + "BCG.png");

		if(GUIMenuManager.instance.citiesList.childCount == 0)
			GUIMenuManager.instance.GetCities();
	}

	IEnumerator getCallsAudio()
	{
		// A bundle missing from its path is downloaded first, then loaded.
		foreach(ContentInfo content in requiredAssetBundles)
		{
			if(!File.Exists(content.path))
				yield return AssetBundleManager.instance.downloadAssetBundle(content.name);
			yield return AssetBundleManager.instance.loadAssetBundles();
		}
	}

	IEnumerator getDLC()
	{
		if (AssetDLCManager.instance)
			yield return AssetDLCManager.instance.loadAll();
	}

	//Saving all Maps in user persistans data path.
	private IEnumerator getMapsContent(string sourcePath, string fileName)
	{
		// The folder is created on demand, and a file that is already present is never
		// overwritten.
		if(!Directory.Exists(Application.persistentDataPath + "/Maps"))
			Directory.CreateDirectory(Application.persistentDataPath + "/Maps");

		if(!File.Exists(Application.persistentDataPath + "/Maps/" + fileName))
		{
			Debug.Log("On copying files...");
			yield return copy(sourcePath + fileName, Application.persistentDataPath + "/Maps/" + fileName);
			Debug.Log("Copying file " + fileName + " succed!");
		}
	}

	private IEnumerator getFullContent(string fileName)
	{
		yield return getMapsContent(Application.streamingAssetsPath + "/Maps/", fileName);
	}

	private IEnumerator getDemoContent(string fileName)
	{
		yield return getMapsContent(Application.streamingAssetsPath + "/DemoContent/Maps/", fileName);
	}

	//Copying from streaming assets directory to persistans data path.
	private IEnumerator copy(string inputFilePath, string outputFilePath)
	{
		// The request is polled once per frame until done. On an error only a log line is written
		// and no file is created, so getMapsContent tries the copy again on the next run.
		WWW www = new WWW (inputFilePath);

		while(!www.isDone)
			yield return null;

		if (string.IsNullOrEmpty(www.error))
		{
			Debug.Log ("Copying completed!");

			File.WriteAllBytes (outputFilePath, www.bytes);
		}
		else
			Debug.Log("Streaming Assets Loading Error= " + www.error);
		www.Dispose ();
	}

	public void turnOffLoader()
	{
		// The desktop and mobile loaders are hidden together. The tip buttons are turned back on
		// only when neither close button is visible.
		if(TipManager.instance.loader.activeSelf || TipManager.instance.loaderMobile.activeSelf)
		{
			TipManager.instance.loader.SetActive(false);
			TipManager.instance.loaderMobile.SetActive(false);
			
			TipManager.instance.abortButton.gameObject.SetActive(false);
			TipManager.instance.abortButtonMobile.gameObject.SetActive(false);
			
			if(!TipManager.instance.closeTipButton.gameObject.activeSelf && !TipManager.instance.closeTipButtonMobile.gameObject.activeSelf)
				TipManager.instance.setButtonsVisible(true);
		}
	}
}
