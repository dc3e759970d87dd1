using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Call911.General;
using LocalizationEditor;

/// <summary>
/// One popup for every message: a text, up to three buttons, a cancel button (which callers hide
/// when the popup must be answered) and, for alerts, the dark panel behind it. Each button hides
/// the popup before its action runs.
/// </summary>
public class PopUpManager : Singleton<PopUpManager>
{
    public GameObject popUp;
    public GameObject alertPanel;
    public Text messageText;
    /// <summary>
    /// Each with its label as a child Text; unused ones are hidden.
    /// </summary>
    public Button[] buttons;
    public Button cancelButton;
    /// <summary>
    /// The list shown by displayPopUpWithList.
    /// </summary>
    public Transform citiesContainer;

    protected override void InitializeSingleton()
    {
        cancelButton.onClick.AddListener(hidePopUp);
    }

    public void displayPopUp(string message)
    {
        show(message, false, LEManager.Get("popup.button.OK"), null);
    }

    public void displayPopUp(string message, UnityAction onOK, bool isAlert)
    {
        show(message, isAlert, LEManager.Get("popup.button.OK"), onOK);
    }

    /// <summary>
    /// Yes and No; a null action only closes.
    /// </summary>
    public void displayPopUp(string message, UnityAction onYes, UnityAction onNo)
    {
        show(message, false, LEManager.Get("popup.button.Yes"), onYes, LEManager.Get("popup.button.No"), onNo);
    }

    /// <summary>
    /// OK, Try again and Quit; a button whose action is null is not shown.
    /// </summary>
    public void displayPopUp(string message, UnityAction onOK, UnityAction onTryAgain, UnityAction onQuit, bool isAlert)
    {
        show(message, isAlert,
            onOK == null ? "" : LEManager.Get("popup.button.OK"), onOK,
            onTryAgain == null ? "" : LEManager.Get("popup.button.TryAgain"), onTryAgain,
            onQuit == null ? "" : LEManager.Get("popup.button.Quit"), onQuit);
    }

    /// <summary>
    /// Buttons labelled by the caller; an empty label hides its button.
    /// </summary>
    public void displayPopUp(string message, string aText, UnityAction onA, string bText, UnityAction onB, string cText = "", UnityAction onC = null)
    {
        show(message, true, aText, onA, bText, onB, cText, onC);
    }

    /// <summary>
    /// Clears the list for the caller to fill; the popup's only button is cancel.
    /// </summary>
    public void displayPopUpWithList(string message)
    {
        foreach (Transform item in citiesContainer)
        {
            Destroy(item.gameObject);
        }
        show(message, false);
        citiesContainer.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);
    }

    public void hidePopUp()
    {
        popUp.SetActive(false);
        alertPanel.SetActive(false);
    }

    /// <summary>
    /// buttonsSetup holds a label and an action per button, in order.
    /// </summary>
    private void show(string message, bool isAlert, params object[] buttonsSetup)
    {
        messageText.text = message;
        citiesContainer.gameObject.SetActive(false);
        for (int i = 0; i < buttons.Length; i++)
        {
            string label = 2 * i < buttonsSetup.Length ? (string)buttonsSetup[2 * i] : "";
            UnityAction action = 2 * i < buttonsSetup.Length ? (UnityAction)buttonsSetup[2 * i + 1] : null;
            buttons[i].gameObject.SetActive(!string.IsNullOrEmpty(label));
            buttons[i].GetComponentInChildren<Text>(true).text = label;
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].onClick.AddListener(hidePopUp);
            if (action != null)
            {
                buttons[i].onClick.AddListener(action);
            }
        }
        alertPanel.SetActive(isAlert);
        popUp.SetActive(true);
    }
}
