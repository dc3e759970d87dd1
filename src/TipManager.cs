using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Call911.General;

/// <summary>
/// The loader and the tip of the day, each in a landscape and a portrait form, with the abort and
/// close-tip buttons, and the menu buttons they hide while loading.
/// </summary>
public class TipManager : Singleton<TipManager>
{
    public GameObject loader;
    public GameObject loaderMobile;
    public GameObject tip;
    public GameObject tipMobile;
    /// <summary>
    /// The tips' contents: the tip text first, then any city buttons added to it.
    /// </summary>
    public GameObject iPad;
    public GameObject iPhone;
    public Button abortButton;
    public Button abortButtonMobile;
    public Button closeTipButton;
    public Button closeTipButtonMobile;
    public GameObject[] menuButtons;
    /// <summary>
    /// Tips are the localized strings "tip.0" to "tip.(tipsCount - 1)".
    /// </summary>
    public int tipsCount = 1;
    public string levelScene = "Game";

    protected override void InitializeSingleton()
    {
        abortButton.onClick.AddListener(abort);
        abortButtonMobile.onClick.AddListener(abort);
        closeTipButton.onClick.AddListener(closeTip);
        closeTipButtonMobile.onClick.AddListener(closeTip);
    }

    private bool isLandscape
    {
        get { return GameOrientation.current == GameOrientation.ORIENTATION_MODE.LANDSCAPE; }
    }

    public void displayLoaderWithTip(string message, bool withTip = false, bool hideButtons = true)
    {
        (isLandscape ? loader : loaderMobile).SetActive(true);
        loader.GetComponentInChildren<Text>(true).text = message;
        loaderMobile.GetComponentInChildren<Text>(true).text = message;
        if (withTip)
        {
            displayTip(0);
        }
        if (hideButtons)
        {
            setButtonsVisible(false);
        }
    }

    /// <summary>
    /// The tip of the day: a different one each day, offset moving on from it. Both forms carry
    /// it and their Close, so a turned device shows it whole.
    /// </summary>
    public void displayTip(int offset)
    {
        (isLandscape ? tip : tipMobile).SetActive(true);
        string text = LocalizationEditor.LEManager.Get("tip." + (DateTime.Now.DayOfYear + offset) % tipsCount);
        iPad.GetComponentInChildren<Text>(true).text = text;
        iPhone.GetComponentInChildren<Text>(true).text = text;
        closeTipButton.gameObject.SetActive(true);
        closeTipButtonMobile.gameObject.SetActive(true);
    }

    /// <summary>
    /// Loading is over: a tip still shown can now only be closed.
    /// </summary>
    public void changeTipState()
    {
        abortButton.gameObject.SetActive(false);
        abortButtonMobile.gameObject.SetActive(false);
        closeTipButton.gameObject.SetActive(tip.activeSelf || tipMobile.activeSelf);
        closeTipButtonMobile.gameObject.SetActive(tip.activeSelf || tipMobile.activeSelf);
    }

    public void setButtonsVisible(bool visible)
    {
        foreach (GameObject button in menuButtons)
        {
            button.SetActive(visible);
        }
    }

    public IEnumerator levelLoadCoroutine()
    {
        displayLoaderWithTip(LocalizationEditor.LEManager.Get("popup.loader.loading_level"), true, true);
        yield return null;
        SceneManager.LoadScene(levelScene);
    }

    void closeTip()
    {
        tip.SetActive(false);
        tipMobile.SetActive(false);
        closeTipButton.gameObject.SetActive(false);
        closeTipButtonMobile.gameObject.SetActive(false);
        if (!loader.activeSelf && !loaderMobile.activeSelf)
        {
            setButtonsVisible(true);
        }
    }

    void abort()
    {
        if (MapDownloader.instance.isRunning)
        {
            MapDownloader.instance.abortDownload();
        }
        loader.SetActive(false);
        loaderMobile.SetActive(false);
        abortButton.gameObject.SetActive(false);
        abortButtonMobile.gameObject.SetActive(false);
        closeTip();
    }
}
