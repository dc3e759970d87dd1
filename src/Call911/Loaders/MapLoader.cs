using UnityEngine;
using System.Xml.Serialization;
using Call911.Managers;

namespace Call911.Loaders
{
	/// <summary>
	/// Builds the chosen city from its map, kept with the maps or cached by the downloader, for
	/// the game manager.
	/// </summary>
	public class MapLoader : MonoBehaviour
	{
		void Awake()
		{
			string mapPath = Application.persistentDataPath + "/Maps/" + Preferences.cityID + ".xml";
			if (!System.IO.File.Exists(mapPath))
				mapPath = Application.temporaryCachePath + "/Maps/" + Preferences.cityID + ".xml";
			GameManager.instance.cityData = MapDownloader.instance.GetCity(mapPath, MapDownloader.size.fullMap, Preferences.drawRoads, MapDownloader.PlayerDistrict.all, Preferences.cityID);
		}
	}
}
