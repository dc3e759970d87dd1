using Assets.Scripts.General;
using Call911.General;
using Call911.Managers;
using UnityEngine;

namespace Call911.Loaders
{
	/// <summary>
	/// Loads the chosen city's game for the game manager, brings an old save up to date, and puts
	/// its buildings on the map.
	/// </summary>
	public class PlayerLoader : MonoBehaviour
	{
		void Awake()
		{
			GameManager.instance.levelData = Call911.GameLogic.LevelData.load(Preferences.cityID);
			GameManager.instance.checkIfOldSave();
			GameManager.instance.createObjects();
		}
    }
}
