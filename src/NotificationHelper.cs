/*
 * Central entry point for error popups, custom popups and the loading screen. Both popup methods
 * first hide every tip, loader and abort control, plus the popup's cancel button. They then show
 * the popup and set isError. They do nothing when there is no AchievementManager, or while
 * AuthenticationHelper's failure popup is flagged through isAuthenticationError.
 */
using Call911.General;
using Call911.Managers;
using UnityEngine;
using UnityEngine.Events;


public class NotificationHelper {

	public static bool isError = false;

	public static void displayErrorPopup(string message)
	{
		if (AchievementManager.instance && !AchievementManager.instance.isAuthenticationError)
		{
			TipManager.instance.tip.SetActive(false);
			TipManager.instance.tipMobile.SetActive(false);
			TipManager.instance.loader.SetActive(false);
			TipManager.instance.loaderMobile.SetActive(false);
			TipManager.instance.abortButton.gameObject.SetActive(false);
			TipManager.instance.abortButtonMobile.gameObject.SetActive(false);
			PopUpManager.instance.cancelButton.gameObject.SetActive(false);

			// Here message is a localization key resolved through LEManager. The popup has no
			// action for its first choice; the second retries via
			// ExternalAssetsManager.tryLoadAgain, and the third quits.
			PopUpManager.instance.displayPopUp(LocalizationEditor.LEManager.Get(message), null, ExternalAssetsManager.instance.tryLoadAgain, Application.Quit, true);
			// isError is set by both popup methods, and nothing here clears it.
			isError = true;
		}
	}

	public static void displayPopup(string message, string aText, UnityEngine.Events.UnityAction onA,string bText, UnityEngine.Events.UnityAction onB, string cText = "", UnityEngine.Events.UnityAction onC = null)
	{
		if (AchievementManager.instance && !AchievementManager.instance.isAuthenticationError)
		{
			TipManager.instance.tip.SetActive(false);
			TipManager.instance.tipMobile.SetActive(false);
			TipManager.instance.loader.SetActive(false);
			TipManager.instance.loaderMobile.SetActive(false);
			TipManager.instance.abortButton.gameObject.SetActive(false);
			TipManager.instance.abortButtonMobile.gameObject.SetActive(false);
			PopUpManager.instance.cancelButton.gameObject.SetActive(false);

			// Unlike displayErrorPopup, the message and button texts are shown as given, without
			// localization.
			PopUpManager.instance.displayPopUp(message, aText, onA, bText, onB, cText, onC);
			isError = true;
		}
	}

	public static void displayLoader(string message)
	{
		TipManager.instance.displayLoaderWithTip(message, false, true);
		// A tip is added only when Preferences.showTotd is on and neither tip variant is already
		// active; the abort buttons come with it.
		if(Preferences.showTotd && !TipManager.instance.tip.activeSelf && !TipManager.instance.tipMobile.activeSelf)
		{
			TipManager.instance.displayTip(0);
			TipManager.instance.abortButton.gameObject.SetActive(true);
			TipManager.instance.abortButtonMobile.gameObject.SetActive(true);
		}
	}
}
