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
    /// The city's game (the default city's unless named), loaded and then deployed.
    /// </summary>
    protected GameManager Deploy(Action<LevelData> setUp = null, string cityId = "150921582")
    {
        LoadGame(cityId);
        setUp?.Invoke(game.levelData);
        StartDeployment();
        return game;
    }

    /// <summary>
    /// The city's game, signed in and loaded with a profile as the menu leaves it; the main
    /// tutorial comes only for a new player.
    /// </summary>
    protected GameManager LoadGame(string cityId = "150921582", bool newPlayer = false)
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Maps"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "content", "911maps", "0.92.1", cityId, cityId + ".xml"), Path.Combine(Application.persistentDataPath, "Maps", cityId + ".xml"));
        GooglePlayGames.PlayGamesPlatform.Instance.localUser.Authenticate(signedIn => { });
        Preferences.cityID = cityId;
        PlayerPrefs.SetInt("searchTutorialCompleted", 1);
        if (!newPlayer)
        {
            PlayerPrefs.SetInt("showTutorial", 0);
        }
        LevelData.isCareer = false;
        Load("Game");
        PlayerProfileManager.profileInstance = new PlayerProfile();
        PlayerProfileManager.profileInstance.checkAchievements();
        game = GameManager.instance;
        game.levelData.answerCalls = false;
        return game;
    }

    protected void StartDeployment()
    {
        game.managementUI.transform.Find("StartDeployment").GetComponent<Button>().onClick.Invoke();
        Frames(2);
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

    protected void Answer()
    {
        game.newCallButton.transform.Find("Answer").GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Answers the ringing call and talks it to its end with the first answers.
    /// </summary>
    protected void AnswerThrough()
    {
        Call911.Report.Conversation call = game.newCallButton.ringing;
        Answer();
        Frames(1);
        while (call.rolling)
        {
            call.reportInstance.reportWindow.talkDetailsPanel.answerButtons[0].onClick.Invoke();
        }
    }

    /// <summary>
    /// A tap (button 0) or right click (button 1) on the map at the point.
    /// </summary>
    protected static void Click(Vector3 point, int button = 0)
    {
        Engine.mousePoint = point;
        Engine.Step(0.1f, null, new[] { button });
        Engine.mousePoint = null;
    }

    /// <summary>
    /// The panel of the unit or report in its tab.
    /// </summary>
    protected static void PressPanel(Call911.Report.TabController tab, Component related)
    {
        tab.container.GetComponentsInChildren<Call911.Report.PanelsTreeItemInd>().First(panel => panel.related == related).GetComponent<Button>().onClick.Invoke();
    }

    protected Vector3 At(string poiType)
    {
        return game.mapPointToVect(game.cityData.POIs[poiType][0]);
    }

}
