// A player's taps for one duty, with no one at the screen: from the menu it picks the first city;
// in the game it starts the deployment, finishes it, skips the tutorial, and when the duty's
// settlement shows, quits.
using Call911.Managers;
using UnityEngine;
using UnityEngine.UI;

public class DutyPlayer
{
    private bool cityPicked;
    private bool deploying;
    private bool onDuty;

    /// <summary>
    /// Called between frames; taps what the screen offers next.
    /// </summary>
    public void Tap()
    {
        if (!cityPicked && GUIMenuManager.instance && !ExternalAssetsManager.instance.IsOnLoad && GUIMenuManager.instance.citiesList.childCount > 0)
        {
            cityPicked = true;
            GUIMenuManager.instance.citiesList.GetChild(0).GetComponent<Button>().onClick.Invoke();
        }
        GameManager game = GameManager.instance;
        if (!game)
        {
            return;
        }
        if (!deploying && !game.dutyUI.gameObject.activeSelf)
        {
            deploying = true;
            game.managementUI.transform.Find("StartDeployment").GetComponent<Button>().onClick.Invoke();
        }
        else if (!onDuty && game.deploymentMode && !TipManager.instance.loaderMobile.activeSelf && !TipManager.instance.loader.activeSelf)
        {
            onDuty = true;
            game.finishDeployment.onClick.Invoke();
        }
        else if (onDuty && game.dutyMode && TutorialManager.instance.state != TutorialManager.TUTORIAL_PHASE.OFF)
        {
            game.QuitDuty();
            PopUpManager.instance.buttons[0].onClick.Invoke();
        }
        else if (onDuty && game.dutySummary.gameObject.activeSelf)
        {
            Engine.quitRequested = true;
        }
    }
}
