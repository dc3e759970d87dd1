using System;
using System.IO;
using System.Linq;
using Call911.GameLogic;
using Call911.Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tests in the Game scene, on the default city.
/// </summary>
public abstract class GameTest : EngineTest
{
    protected GameManager game;

    /// <summary>
    /// The default city's game, signed in and loaded as the menu leaves it, then deployed.
    /// </summary>
    protected GameManager Deploy(Action<LevelData> setUp = null)
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Maps"));
        File.Copy(Path.Combine(Application.streamingAssetsPath, "Maps", "150921582.xml"), Path.Combine(Application.persistentDataPath, "Maps", "150921582.xml"));
        GooglePlayGames.PlayGamesPlatform.Instance.localUser.Authenticate(signedIn => { });
        Preferences.cityID = "150921582";
        PlayerPrefs.SetInt("searchTutorialCompleted", 1);
        LevelData.isCareer = false;
        Load("Game");
        game = GameManager.instance;
        game.levelData.answerCalls = false;
        setUp?.Invoke(game.levelData);
        game.managementUI.transform.Find("StartDeployment").GetComponent<Button>().onClick.Invoke();
        Frames(2);
        return game;
    }

    protected void StartDuty()
    {
        game.finishDeployment.onClick.Invoke();
        game.reportGenerator.reportTypes.Values.ToList().ForEach(type => type.popularity = 0);
        game.reportGenerator.updatePopularity();
    }

    protected void EndDuty()
    {
        game.timeLeft = 0.5f;
        game.reportList.ToList().ForEach(report => game.destroyReportWithoutStats(report.reportInstance));
        Frames(10, 1f);
    }

    protected Vector3 At(string poiType)
    {
        return game.mapPointToVect(game.cityData.POIs[poiType][0]);
    }

}
