/*
 * Downloads city maps into the temporary cache's Maps folder: one XML file per city plus one or
 * two background images, each fetched from the CDN when it answers there, else from the current
 * storage server. A typed city name is first resolved by checkTranslator, which reads a stored
 * translator file or asks the live service. parseXML turns that answer into popups, a list of
 * buttons, or a direct call to checkMaps. checkMaps and the buttons lead to downloadAndPlay, which
 * runs GetCity (XML, then backgrounds through GetMap) before the menu plays the city. The
 * coroutines share isRunning, quietDownloading, citiesXML, finishedCoroutines and the server
 * addresses that switchServer swaps, while abortDownload stops them all and empties the cache
 * folder.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Call911.GameLogic;
using System.Xml;
using LocalizationEditor;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using Call911.General;
using UnityEngine.Networking;
using System.Net;
using Call911.Assets;
using Call911.Managers;

public partial class MapDownloader : Singleton<MapDownloader>
{
	/// <summary>
	/// Set before a search starts. While true, displayLoader also shows the tip and the abort
	/// buttons. turnOffLoader and abortDownload reset it.
	/// </summary>
	public bool isRunning = false;
	/// <summary>
	/// While true, turnOffLoader leaves the tip buttons hidden. abortDownload clears it when it
	/// returns to a career window.
	/// </summary>
	public bool downloadingCampaign = false;
	/// <summary>
	/// When true, loader texts and the no-connection popup of checkNetworkReachability are
	/// suppressed, and GetCity builds the city itself rather than waiting on images.
	/// </summary>
	internal bool quietDownloading = false;
	/// <summary>
	/// Holds "xml" once a city's XML is written and each image postfix once that image is written.
	/// GetCity's quiet branch polls it, and abortDownload clears it.
	/// </summary>
	public List<string> finishedCoroutines = new List<string>();
	/// <summary>
	/// Current storage server, swapped together with serviceAddr by switchServer. Every lookup
	/// falls back to it when the CDN lacks a file.
	/// </summary>
	private string storageAddr = "http://maps.gamemaps.example/911maps/";
	private string storageAddrDef = "http://maps.gamemaps.example/911maps/";
	private string storageAddrBack = "http://maps2.gamemaps.example/911maps/";
	private string storageCDNAddr = "http://cdn.gamemaps.example/911maps/";
	/// <summary>
	/// Path segment after every base address, as in base + serviceVer + "/" + id + "/" + id +
	/// ".xml".
	/// </summary>
	public static string serviceVer = "0.92.1";
	/// <summary>
	/// Static, so a switch made by one search holds for every later translator request.
	/// </summary>
	public static string serviceAddr = "http://home.gamemaps.example:8080/call911_s";
	public static string serviceAddrDef = "http://home.gamemaps.example:8080/call911_s";
	public static string serviceAddrBack = "http://203.0.113.36:8080/call911_s";
	private string tempPath;
	/// <summary>
	/// Candidates from the last translator answer. Buttons keep their own item reference, so
	/// clearing the list after parsing leaves them working.
	/// </summary>
	public List<CityHeaderData> citiesXML = new List<CityHeaderData>();

	/// <summary>
	/// For each scenario enum name, a png already on the CDN or storage is fetched through GetMap
	/// (default "BCG.png") and a second request for id + ".png". Otherwise GetCity runs with an
	/// empty name when no XML exists, so its missing-map branch neither switches server nor shows a
	/// popup. The started coroutines are not awaited, only spaced by 0.1 s.
	/// </summary>
	public IEnumerator downloadContentPL()
	{
		Debug.Log("Preparation level content");
		foreach (string element in Enum.GetNames(typeof(Call911.GameLogic.Scenario.Scenarios)))
		{
			displayLoader(LEManager.Get("popup.loader.please_wait"));
			string pl_map = storageAddr + serviceVer + "/" + element + "/" + element;
			string pl_map_cdn = storageCDNAddr + serviceVer + "/" + element + "/" + element;
			
			if(fileAtUrlExists(pl_map_cdn + ".png",6000))
			{
				StartCoroutine(GetMap(element));
				yield return new WaitForSeconds(0.1f);
				StartCoroutine(WaitForImage(element, ".png"));
				continue;
			}
			if(fileAtUrlExists(pl_map + ".png",6000))
			{
				StartCoroutine(GetMap(element));
				yield return new WaitForSeconds(0.1f);
				StartCoroutine(WaitForImage(element, ".png"));
				continue;
			}
			if (!fileAtUrlExists(pl_map + ".xml", 3000)){
				StartCoroutine(GetCity(element, ""));
			}
			else StartCoroutine(GetCity(element, element));
			yield return new WaitForSeconds(0.1f);
			StartCoroutine(WaitForImage (element));
		}
	}
	
	void Start ()
	{
		// GetCity and GetMap write here without creating the folder, and CreateDirectory leaves an
		// existing folder as it is.
		Directory.CreateDirectory(Application.temporaryCachePath + "/Maps/");
	}
	
	/// <summary>
	/// Starts GetCity for each scenario, passing "name, country", or the id when both are empty.
	/// onEnd runs once every download has been started, not finished.
	/// </summary>
	public IEnumerator downloadContent(System.Action onEnd)
	{
		foreach( var scenario in ScenariosDatabase.instance.scenarios)
		{
			displayLoader(LEManager.Get("popup.loader.please_wait"));
			
			string cityId = scenario.scenario.ToString();
			string cityName = scenario.city.GetName();
			string country = scenario.city.GetCountry();
			if (cityName=="" && country=="") StartCoroutine(GetCity(cityId, cityId));
			else StartCoroutine(GetCity(cityId, cityName+", "+country));
			yield return new WaitForSeconds(0.1f);
		}
		
		if (onEnd != null)
			onEnd();
	}

	/// <summary>
	/// Sends a HEAD request synchronously, so the main thread blocks for up to timeOut milliseconds
	/// (6000 means 6 s). Any exception, such as an error status or a timeout, gives false.
	/// </summary>
	public bool fileAtUrlExists(string url, int timeOut)
	{
		bool isTaken = true;
		var timer = Time.realtimeSinceStartup;
		WebRequest request = WebRequest.Create (url);
		request.Timeout = timeOut;
		//defaults to 100 seconds
		request.Method = "HEAD";
		try
		{
			request.GetResponse().Close();
		}
		catch(Exception e)
		{
			isTaken = false;
			Debug.Log("url "+url+" err: "+e);
		}
		Debug.LogWarning("checking url " + url + " result: " + isTaken+ "\nexec time : "+(Time.realtimeSinceStartup - timer) + "s");
		return isTaken;
	}

	/// <summary>
	/// A synchronous GET whose reader owns the response stream. parseXML closes it through
	/// CloseInput.
	/// </summary>
	public StreamReader returnStreamReader(string url)
	{
		WebRequest request = WebRequest.Create (url);
		WebResponse response = request.GetResponse ();
		Stream responseStream = response.GetResponseStream ();
		return new StreamReader (responseStream);
	}

	/// <summary>
	/// Tries three sources in order: the stored translator file on the CDN (2 s check), then on
	/// storage (5 s), then the live service. The stored files and the service are both given the
	/// lowercased, escaped name.
	/// </summary>
	public IEnumerator checkTranslator(string citynameDisplay)
	{
		string cityname = citynameDisplay.ToLower();
		displayLoader (LEManager.Get("popup.loader.please_wait"));
		String storagePath = storageCDNAddr + serviceVer + "/translatorData/" + Uri.EscapeDataString(cityname) + ".xml";
		String storagePathBack = storageAddr + serviceVer + "/translatorData/" + Uri.EscapeDataString(cityname) + ".xml";
		var getFiles = serviceAddr + "/translator?cityname=" +Uri.EscapeDataString(cityname);

		// For a non-English locale such as "de-DE", "de" becomes a subfolder
		// ("/translatorData/de/") and a lang parameter.
		if (!String.Equals (LEManager.CurrentLocSet, "en-US")) {
			String postfix = LEManager.CurrentLocSet.Substring (0, 2);
			storagePath = storagePath.Replace("/translatorData/", "/translatorData/"+postfix+"/");
			storagePathBack = storagePathBack.Replace("/translatorData/", "/translatorData/"+postfix+"/");
			getFiles += "&lang=" + postfix;
		}

		// Applied after the language step, so the path becomes "/translatorDataTowns/de/".
		if (Preferences.searchTowns) {
			storagePath = storagePath.Replace("/translatorData/", "/translatorDataTowns/");
			storagePathBack = storagePathBack.Replace("/translatorData/", "/translatorDataTowns/");
			getFiles += "&towns=yes";
		}

		if (fileAtUrlExists (storagePath, 2000)) {
			StreamReader reader = returnStreamReader (storagePath);
			StartCoroutine(parseXML(reader, citynameDisplay, storagePath));
			yield return null;
			yield break;
		}
		else if (fileAtUrlExists(storagePathBack, 5000)) {
			StreamReader reader = returnStreamReader (storagePathBack);
			StartCoroutine(parseXML(reader, citynameDisplay, storagePathBack));
			yield return null;
			yield break;
		}

		// The name is already escaped, so "new york" is "new%20york" and "a&b" is "a%26b".
		getFiles = getFiles.Replace (" ", "%20");
		Debug.Log ("getting " + getFiles);
		UnityWebRequest www = UnityWebRequest.Get (getFiles);
		// The live request is given 5 s, counted in frame time. On timeout the popup shows, the
		// loader hides and the request is disposed.
		float localTimer = 0.0f;
		www.Send ();
		
		while (!www.downloadHandler.isDone) {
			yield return null;
			localTimer += Time.deltaTime;
			if(localTimer > 5f){
				PopUpManager.instance.displayPopUp(LEManager.Get ("popup.message.no_connection"));
				turnOffLoader ();
				www.Dispose ();
				yield break;
			}
		}
		
		// Only a body that starts with '<' and is longer than one character counts as an answer.
		// Anything else also switches server, so the next search goes to the other pair.
		if (string.IsNullOrEmpty (www.error) && !www.isError && www.downloadHandler.isDone && www.downloadHandler.text.Length>1 && www.downloadHandler.text[0]=='<')
		{
			StringReader reader = new StringReader(www.downloadHandler.text);
			StartCoroutine(parseXML(reader, citynameDisplay, getFiles));
		}
		else
		{
			Debug.LogWarning("server error? : "+www.error);
			PopUpManager.instance.displayPopUp(LEManager.Get ("popup.message.no_connection"));
			switchServer();
			turnOffLoader ();
		}
		www.Dispose ();
		yield return null;
	}

	/// <summary>
	/// Swaps both serviceAddr and storageAddr between their default and backup values. The CDN
	/// address never changes.
	/// </summary>
	public void switchServer()
	{
		if (MapDownloader.serviceAddr==MapDownloader.serviceAddrBack) {
			MapDownloader.serviceAddr = MapDownloader.serviceAddrDef;
			storageAddr = storageAddrDef;
		}
		else {
			MapDownloader.serviceAddr = MapDownloader.serviceAddrBack;
			storageAddr = storageAddrBack;
		}
		Debug.LogWarning ("Server switched to: "+MapDownloader.serviceAddr);
	}

	/// <summary>
	/// Reads one node per frame. It expects a root "osm" element whose first child is either
	/// "error" or a run of "city" elements. When reading ends, it logs the elapsed time as an
	/// analytics event, then clears citiesXML and closes the reader.
	/// </summary>
	public IEnumerator parseXML(TextReader streamReader, string cityname, string url)
	{
		float timer = Time.realtimeSinceStartup;
		Debug.Log ("parsing xml at:" + url);
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;
		settings.CloseInput = true;
		var reader = XmlReader.Create (streamReader, settings);
		while (reader.Read()) {
			if (reader.Name == "osm" && reader.NodeType == XmlNodeType.Element){
				reader.ReadStartElement();
				if (reader.Name == "error") {
					reader.ReadStartElement();
					// Code "0" means nothing was found. If town search is already on, a plain
					// popup shows. Otherwise the popup offers to search again with towns included.
					if (reader.Value=="0") {
						if (Preferences.searchTowns) PopUpManager.instance.displayPopUp (LEManager.Get ("popup.message.no_citiesFound"));
						else PopUpManager.instance.displayPopUp (LEManager.Get ("popup.message.no_citiesSearchTowns"), delegate {
							reCheckTranslator(cityname);
						}, null);
						
					}
					else if (reader.Value=="1") {
						while (reader.ReadToFollowing("sug")) {
							CityHeaderData xObj = new CityHeaderData ();
							xObj.name = reader.GetAttribute ("name");
							citiesXML.Add (xObj);
						}
						if (reader.EOF) {
							PopUpManager.instance.displayPopUpWithList(LEManager.Get ("popup.message.whatDidYouMean"));
							foreach (var item in citiesXML) {
								addDetectedCityButt(item,item.name, item.name);
							}
						}
					}
					
					else if (reader.Value=="2")
						PopUpManager.instance.displayPopUp (LEManager.Get ("popup.message.unplayableCity"));
					
					else if (reader.Value=="255")
						PopUpManager.instance.displayPopUp (LEManager.Get ("popup.message.no_connection"));
					
					// Runs for any error code, including ones not matched above.
					turnOffLoader ();
				}
				else if (reader.Name == "city") {
					// The do-while stops after the thousandth city, since i is checked after each
					// one is added.
					int i = 0;	//city limit
					do{
						i++;
						CityHeaderData xObj = new CityHeaderData ();
						XmlReader inner = reader.ReadSubtree ();
						xObj.parseFromSubtree(inner);
						citiesXML.Add (xObj);

					}while (reader.ReadToFollowing("city") && i<1000);
					if (reader.EOF) {
						// A single match goes straight to checkMaps. Otherwise each button label
						// starts with the searched name, for example "springfield, population:
						// 30000, <country>, <region>". When either country or region is missing,
						// is_in is used instead.
						if(citiesXML.Count != 1){
							turnOffLoader ();
							PopUpManager.instance.displayPopUpWithList(LEManager.Get ("menu.singlegame.selectCity")+":");
							foreach (var item in citiesXML) {
								string cityInfo = cityname;
								if(item.population != 0){
									cityInfo += ", population: "+item.population;
								}
								if(item.Country != null && item.region != null){
									cityInfo +=  ", " + item.Country;
									cityInfo +=  ", " + item.region;
								}
								else if(item.is_in != null){
									cityInfo +=  ", " + item.is_in;
								}
								addDetectedCityButt(item,cityname, cityInfo);
							}
						}
						else{
							StartCoroutine(checkMaps(citiesXML[0].id,cityname));
						}
					}
				}
			}
			
			yield return null;
		}
		Debug.LogWarning ("parseXML exec time : " + (Time.realtimeSinceStartup - timer));
		long elapsedMs = (long)( (Time.realtimeSinceStartup - timer)*1000);
		GoogleAnalyticsV3.getInstance().LogEvent("TRANSLATOR", cityname, url, elapsedMs);
		citiesXML.Clear ();
		reader.Close ();
	}

	/// <summary>
	/// Turns the town toggle on in both the desktop and mobile game windows, then reruns the search
	/// with isRunning set.
	/// </summary>
	private void reCheckTranslator(string cityname){
		Singleton<GUIMenuManager>.instance.freeGameWindow.GetComponent<SingleGameWindow>().setSearchTowns(true);
		Singleton<GUIMenuManager>.instance.freeGameWindow.GetComponent<SingleGameWindow>().searchTownsToggle.isOn = true;
		Singleton<GUIMenuManager>.instance.freeGameMobileWindow.GetComponent<SingleGameWindow>().setSearchTowns(true);
		Singleton<GUIMenuManager>.instance.freeGameMobileWindow.GetComponent<SingleGameWindow>().searchTownsToggle.isOn = true;
		isRunning = true;
		StartCoroutine (checkTranslator(cityname));
	}

	public void displayLoader(string message)
	{
		// The loader with its message is shown on every call. The rest depends on the tips
		// preference.
		Singleton<TipManager>.instance.displayLoaderWithTip (message);
		// The abort buttons are shown only while running, and the tip only when none is already
		// visible.
		if (Preferences.showTotd) {
			if (isRunning) {
				if(!Singleton<TipManager>.instance.tip.activeSelf && !Singleton<TipManager>.instance.tipMobile.activeSelf){
					Singleton<TipManager>.instance.displayTip(0);
					
				}
				Singleton<TipManager>.instance.abortButton.gameObject.SetActive(true);
				Singleton<TipManager>.instance.abortButtonMobile.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// An id of "0" means the id is unknown. It is resolved by a translator request, which blocks
	/// for up to 60 s while checked, using the id attribute of the first "node" under the first
	/// "city".
	/// </summary>
	public void downloadCity(string cityID, string cityName){
		InAppPurchaseComponent.instance.InitializePurchasing ();
		if (checkNetworkReachability ()) {
			if (!cityID.Equals ("0")) {
				GoogleAnalyticsV3.getInstance().LogEvent("MENU", "DOWNLOAD", cityID, 0);
				StartCoroutine (GetCity (cityID,cityName));
			}
			else{
				string url = serviceAddr + "/translator?cityname=" + Uri.EscapeDataString(cityName);
				if (fileAtUrlExists(url,60000)) {
					XmlTextReader reader = new XmlTextReader(url);
					// With no resolver, the reader fetches no external references named in the
					// answer.
					reader.XmlResolver = null;
					string resolvedCityId = null;
					while (reader.Read() && resolvedCityId == null)
					{
						if (reader.Name == "city")
						{
							reader.ReadToDescendant("node");
							resolvedCityId = reader.GetAttribute("id");
						}
					}
					reader.Close();
					// The check looks in persistentDataPath, while GetCity writes to the temporary
					// cache.
					if(!File.Exists(Application.persistentDataPath+"/Maps/"+resolvedCityId+".xml"))
						StartCoroutine (GetCity (resolvedCityId,cityName));
				}	
			}
		}
	}
	
	/// <summary>
	/// Looks for the XML on the CDN (6 s) and then on storage (up to 50 s). It downloads and saves
	/// the XML, fetches the backgrounds, and then either builds the city quietly or waits for the
	/// image.
	/// </summary>
	public IEnumerator GetCity(string cityId, string cityName)
	{
		float timer = Time.realtimeSinceStartup;
		string url = storageAddr + serviceVer + "/" + cityId + "/" + cityId + ".xml";
		string cdnUrl = storageCDNAddr + serviceVer + "/" + cityId + "/" + cityId + ".xml";
		
		if (fileAtUrlExists (cdnUrl,6000)) {
			url = cdnUrl;
		}
		else{
			if(!quietDownloading){
				displayLoader(LEManager.Get("popup.loader.mapServer_connecting"));
			}
			// abortDownload stops every coroutine on this component, including any caller awaiting
			// this one, so downloadAndPlay never reaches playCity.
			if (!fileAtUrlExists (url,50000)) {
				Debug.LogWarning("there is no " +url+ " in repository");
				if (!String.Equals (cityName, "")) {
					switchServer();
					PopUpManager.instance.displayPopUp (LEManager.Get ("popup.message.mapDoesntExists"));
				}
				foreach (Scenario item in ScenariosDatabase.instance.scenarios) {
					if (item.scenario.ToString ().Equals (cityId)) {
						if (item.noDownload) {
							url = storageAddrDef + serviceVer + "/" + cityId + "/" + cityId + ".xml";
							Debug.LogWarning("using resource server instead of CDN...");
						}
					}
				}
				abortDownload ();
				yield break;
			}
		}
		if(!quietDownloading){
			displayLoader(LEManager.Get("popup.loader.downloading_xml"));
		}
		WWW loadedData = new WWW (url);
		Debug.LogWarning("Downloading xml map from "+url);
		yield return new WaitForEndOfFrame();
		
		while (!loadedData.isDone) {
			yield return null;
		}
		// A null name downloads the XML but saves nothing.
		if (cityName == null)
			yield break;
		string cachedXml = Application.temporaryCachePath + "/Maps/" + cityId + ".xml";
		// An id such as "../x" would resolve outside Maps, so it is rejected before any write.
		if (!isInsideFolder (Application.temporaryCachePath + "/Maps/", cachedXml)) {
			Debug.LogWarning("invalid map id: " + cityId);
			abortDownload ();
			yield break;
		}
		try {
			// A write or decode failure stops the download, as an invalid id does.
			string text = WWWDecode.ToString(loadedData.bytes);
			File.WriteAllText (cachedXml, text);
		} catch (Exception ex) {
			Debug.LogWarning("EXCEPTION while trying to decode WWW.text and then write to file: "+ex.Message);
			abortDownload ();
			yield break;
		}
		finishedCoroutines.Add("xml");
		GoogleAnalyticsV3.getInstance().LogEvent("GET CITY", "MATCH", storageAddr + serviceVer + "/" + cityId + "/" + cityId + ".xml", (long)( (Time.realtimeSinceStartup - timer)*1000));

		// The last scenario with a matching id decides. Day/night charts need BCGd and BCGn
		// backgrounds, otherwise a single BCG. Each is requested in the one format the servers
		// hold.
		String drs = "";
		foreach (Scenario item in ScenariosDatabase.instance.scenarios) {
			if (item.scenario.ToString ().Equals (cityId)) {
				if (item.dayRoadsChart != null) {
					drs = "1";
				}
				else drs = "0";
			}
		}
		
		if (drs == "1") {
			yield return StartCoroutine (GetMap (cityId, backgroundPostfix (cityId, "BCGd")));
			yield return StartCoroutine (GetMap (cityId, backgroundPostfix (cityId, "BCGn")));
		}
		else {
			yield return StartCoroutine (GetMap (cityId, backgroundPostfix (cityId, "BCG")));
		}
		yield return new WaitForSeconds (0.1f);
		// The quiet branch hands the cached XML to the five-argument GetCity overload at full
		// size. If neither "BCG.jpg" nor "BCG.png" is recorded within about 4 s, it calls the
		// overload again at preview size.
		if (quietDownloading) {
			GetCity (Application.temporaryCachePath + "/Maps/" + cityId + ".xml", size.fullMap, false, PlayerDistrict.all, cityId);
			float localTimer = 0.0f;
			while (!finishedCoroutines.Contains("BCG.jpg") && !finishedCoroutines.Contains("BCG.png")) {
				localTimer += Time.deltaTime;
				if (localTimer < 4f) {
					yield return null;
				}
				else {
					GetCity (Application.temporaryCachePath + "/Maps/" + cityId + ".xml", size.previewMap, false, PlayerDistrict.all, cityId);
					break;
				}
			}
			yield break;
		}
		// With the default postfix, this requests "BCG.png" once more before the loader hides.
		yield return StartCoroutine (WaitForImage (cityId));
		turnOffLoader ();
	}

	/// <summary>
	/// A city found by the search is downloaded, then played.
	/// </summary>
	IEnumerator downloadAndPlay(string cityId, string cityName)
	{
		yield return StartCoroutine (GetCity (cityId, cityName));
		// Reached only after GetCity's coroutine has ended without an abort.
		Singleton<GUIMenuManager>.instance.playCity (cityId);
	}
	
	/// <summary>
	/// A background is kept on the servers as a jpg or a png, not both: the jpg where one is found,
	/// else the png, which GetMap waits for while it is converted.
	/// </summary>
	string backgroundPostfix(string cityId, string background)
	{
		string file = serviceVer + "/" + cityId + "/" + cityId + background + ".jpg";
		// For "BCGd", this returns "BCGd.jpg" when the jpg answers on the CDN or on storage, else
		// "BCGd.png". That is up to two blocking 6 s checks.
		return background + (fileAtUrlExists (storageCDNAddr + file, 6000) || fileAtUrlExists (storageAddr + file, 6000) ? ".jpg" : ".png");
	}

	/// <summary>
	/// Finishes only when GetMap does.
	/// </summary>
	public IEnumerator WaitForImage(string cityID, string postfix = "BCG.png"){
		yield return StartCoroutine (GetMap (cityID, postfix));
	}
	
	/// <summary>
	/// Takes the file from the CDN when present. Otherwise it waits on storage, checking up to
	/// every 60 s with 1 s pauses, then waits 3 s more before downloading. The bytes are written to
	/// the cache and the postfix is recorded in finishedCoroutines.
	/// </summary>
	public IEnumerator GetMap(string cityID, string postfix = "BCG.png")
	{
		string url = storageAddr + serviceVer + "/" + cityID + "/" + cityID + postfix;
		string cdnUrl = storageCDNAddr + serviceVer + "/" + cityID + "/" + cityID + postfix;
		WWW webanswer = new WWW(null);
		if (fileAtUrlExists (cdnUrl,6000)) {
			webanswer = new WWW (cdnUrl);
		}
		else {
			if (!fileAtUrlExists (url,6000)) {
				while (!fileAtUrlExists (url,60000)) {
					if(!quietDownloading){
						displayLoader (LEManager.Get ("popup.loader.image_converting"));
					}
					Debug.Log("Image is not ready, please wait...");
					Debug.LogWarning("High probability that server won't respond!!!");
					yield return new WaitForSeconds(1);
				}
				yield return new WaitForSeconds(3);
			}
			webanswer = new WWW (url);
		}
		Debug.LogWarning("Downloading map from " +webanswer.url);
		
		while(!webanswer.isDone)
		{
			if(!quietDownloading){
				// Progress 0.42 shows as "42" in place of "{1}". Zero is not displayed.
				int percentage = (int)(webanswer.progress * 100f);
				if(percentage > 0){
					displayLoader(LEManager.Get("popup.loader.downloading_map").Replace("{1}", percentage.ToString()));
				}
			}
			yield return null;
		}
		String cachedFile = Application.temporaryCachePath + "/Maps/" + cityID + postfix;
		// Rejects a name whose path resolves outside Maps. Unlike GetCity, it returns without
		// aborting.
		if (!isInsideFolder (Application.temporaryCachePath + "/Maps/", cachedFile)) {
			Debug.LogWarning("invalid map file name: " + cityID + postfix);
			yield break;
		}
		File.WriteAllBytes(cachedFile, webanswer.bytes);
		finishedCoroutines.Add(postfix);
		
	}
	
	/// <summary>
	/// Stops every coroutine on this component, including unrelated downloads, forgets the cities
	/// of the search stopped, and deletes the whole temporary Maps folder.
	/// </summary>
	public void abortDownload()
	{
		StopAllCoroutines ();
		citiesXML.Clear ();
		isRunning = false;
		turnOffLoader ();
		Singleton<TipManager>.instance.changeTipState ();
		finishedCoroutines.Clear ();
		Singleton<ConsoleManager>.instance.deleteFiles (Application.temporaryCachePath + "/Maps/");
		// Only when a career window is open and its city count differs from the campaign's level
		// count, that window is shown again and downloadingCampaign is cleared.
		if(Singleton<GUIMenuManager>.instance.careerWindow.activeSelf && Singleton<GUIMenuManager>.instance.cityWindow.ActiveContainer.childCount!=PlayerProfileManager.profileInstance.campaign.levelList.Count){
			Singleton<GUIMenuManager>.instance.changeStateWindow(Singleton<GUIMenuManager>.instance.careerWindow);
			downloadingCampaign = false;
			Debug.LogWarning("Map Download: careerWindow");
		}
		if(Singleton<GUIMenuManager>.instance.careerWindowMobile.activeSelf && Singleton<GUIMenuManager>.instance.cityWindowMobile.ActiveContainer.childCount!=PlayerProfileManager.profileInstance.campaign.levelList.Count){
			Singleton<GUIMenuManager>.instance.changeStateWindow(Singleton<GUIMenuManager>.instance.careerWindowMobile);
			downloadingCampaign = false;
			Debug.LogWarning("Map Download: careerWindowMobile");
		}
		Debug.LogWarning("Map Downloader Issue?");
	}
	
	/// <summary>
	/// Flashes the label three times, Highlighted then Normal, each held timeBreak seconds. For
	/// example, 0.5 takes 3 s in all.
	/// </summary>
	public IEnumerator markLabel(Transform label, float timeBreak)
	{
		for (int i = 0; i < 3; i++) {
			label.GetComponent<Animator>().Play("Highlighted");
			yield return new WaitForSeconds(timeBreak);
			label.GetComponent<Animator>().Play("Normal");
			yield return new WaitForSeconds(timeBreak);
		}
	}
	
	/// <summary>
	/// Scenarios with an empty name are only given the id as a name and are not downloaded.
	/// </summary>
	public IEnumerator downloadContentBIG()
	{
		foreach( var scenario in ScenariosDatabase.instance.scenarios)
		{
			displayLoader(LEManager.Get("popup.loader.please_wait"));
			
			string cityId = scenario.scenario.ToString();
			string cityName = scenario.city.GetName();
			if (cityName=="") cityName = cityId;
			else StartCoroutine(GetCity(cityId, cityName));
			yield return new WaitForSeconds(0.1f);
		}
		
	}
	
	/// <summary>
	/// A 0.5 s CDN check decides the path. If the map is there, it is downloaded and played at
	/// once. Otherwise, with tips on, one "CityPrefab" button offering the city is placed at the
	/// end of the visible tip panel.
	/// </summary>
	public IEnumerator checkMaps(string id, string cityName){
		string cdnUrl = storageCDNAddr + serviceVer + "/"+ id +"/"+ id +".xml";

		if (fileAtUrlExists (cdnUrl,500)){
			StartCoroutine(downloadAndPlay(id, cityName));
		}
		else{
			Transform tip = null;
			if(Preferences.showTotd){
				// A tip closed before the city was picked is shown again to offer the city.
				if(!Singleton<TipManager>.instance.tip.activeSelf && !Singleton<TipManager>.instance.tipMobile.activeSelf)
					Singleton<TipManager>.instance.displayTip(0);
				if(Singleton<TipManager>.instance.tip.activeSelf){
					tip = Singleton<TipManager>.instance.iPad.transform;
					
				}
				else if(Singleton<TipManager>.instance.tipMobile.activeSelf){
					tip = Singleton<TipManager>.instance.iPhone.transform;
				}
				// Removes earlier offered cities from the end so only the newest stays.
				while(tip.GetChild(tip.childCount-1).name == "CityPrefab"){
					DestroyImmediate(tip.GetChild(tip.childCount-1).gameObject);
				}
				
				GameObject cityPrefab = Singleton<PrefabsDatabase>.instance.Spawn("CityPrefab");
				cityPrefab.name = "CityPrefab";
				cityPrefab.AddComponent<DetectedCityTag>().cityId = id;
				cityPrefab.GetComponent<DetectedCityTag>().cityName = cityName;
				cityPrefab.GetComponent<DetectedCityTag>().button.onClick.AddListener(delegate {StartCoroutine(downloadAndPlay(id, cityName));});
				cityPrefab.GetComponentInChildren<Text>().text = cityName;
				cityPrefab.transform.SetParent(tip,false);
				// Waits one frame so the new child exists before both layouts are rebuilt.
				yield return null;
				LayoutRebuilder.ForceRebuildLayoutImmediate(tip.GetComponent<RectTransform>());
				LayoutRebuilder.ForceRebuildLayoutImmediate(tip.parent.GetComponent<RectTransform>());
			}
		}
	}
	
	/// <summary>
	/// Adds a button to the popup's city list. cityname is the searched name for cities and the
	/// suggested name for suggestions.
	/// </summary>
	public void addDetectedCityButt(CityHeaderData cityHeader, string cityname, string cityInfo)
	{
		GameObject city = Singleton<PrefabsDatabase>.instance.Spawn("DetectedCityTag");
		DetectedCityTag cityTag = city.AddComponent<DetectedCityTag> ();
		
		cityTag.cityId = cityHeader.id;
		cityTag.cityName = cityname;
		cityTag.population = cityHeader.population;
		
		city.GetComponentInChildren<Text> ().text = cityInfo;
		// A suggestion has no id: picking it searches again by its name.
		cityTag.button.onClick.AddListener(delegate {
			PopUpManager.instance.hidePopUp();
			isRunning = true;
			StartCoroutine(cityHeader.id == null ? checkTranslator(cityname) : checkMaps(cityHeader.id, cityname));
		});
		
		city.transform.SetParent (Singleton<PopUpManager>.instance.citiesContainer,false);
	}
	
	private static bool isInsideFolder(string baseFolder, string path)
	{
		// The base gets exactly one trailing separator, so "Maps2/x" does not pass as inside
		// "Maps". The comparison is ordinal.
		string fullBase = Path.GetFullPath (baseFolder).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath (path);
		return fullPath.StartsWith (fullBase, StringComparison.Ordinal);
	}

	/// <summary>
	/// The loader and abort buttons always hide. The tip buttons return only if a search was
	/// running, no campaign is downloading, and no close-tip button is showing.
	/// </summary>
	private void turnOffLoader()
	{
		Singleton<TipManager>.instance.loader.SetActive (false);
		Singleton<TipManager>.instance.loaderMobile.SetActive (false);
		Singleton<TipManager>.instance.abortButton.gameObject.SetActive (false);
		Singleton<TipManager>.instance.abortButtonMobile.gameObject.SetActive (false);
		if (isRunning) {
			isRunning = false;
			
			if(!downloadingCampaign && !Singleton<TipManager>.instance.closeTipButton.gameObject.activeSelf && !Singleton<TipManager>.instance.closeTipButtonMobile.gameObject.activeSelf)
				Singleton<TipManager>.instance.setButtonsVisible (true);
		}
	}
	
	public bool checkNetworkReachability()
	{
		// Only the NotReachable state fails. Being reachable does not mean the servers answer.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			if(!quietDownloading)
				PopUpManager.instance.displayPopUp (LEManager.Get ("popup.message.no_connection"));
			return false;
		}
		return true;
	}
}
