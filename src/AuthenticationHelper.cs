/*
 * Handles the outcome of Google Play Games sign-in. authenticationResult always hides both loaders
 * and clears isOnAuthenticate. On success it loads achievements, logs player stats, hides the
 * popup and loads external assets. On failure it clears the menu's tip UI and shows a popup whose
 * choices are to open the Play Games store listing, retry through TryAgain, or quit.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Call911.General;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AuthenticationHelper
{
	/// <summary>
	/// Retry path: signs out so authentication starts fresh, clears the error flag and hides the
	/// popup, reloads external assets and signs in again.
	/// </summary>
	public static void TryAgain()
	{
		// Shows the wait loader while the retry runs; authenticationResult deactivates both loader
		// objects again.
		TipManager.instance.displayLoaderWithTip(LocalizationEditor.LEManager.Get("popup.loader.please_wait"), false, true);
		PlayGamesPlatform.Instance.SignOut();
		AchievementManager.instance.waitForAuthentication();
		AchievementManager.instance.isAuthenticationError = false;
		PopUpManager.instance.hidePopUp();
		ExternalAssetsManager.instance.load();
		AchievementManager.instance.load();
	}

	internal static void authenticationResult(bool success)
	{
		TipManager.instance.loader.SetActive(false);
		TipManager.instance.loaderMobile.SetActive(false);
		AchievementManager.instance.isOnAuthenticate = false;
		Debug.Log("[Android] Google Play Games Service: On Authenticate");

		if (success)
		{
			AchievementManager.instance.loadAchievements();
			AchievementManager.instance.isAuthenticationError = false;
			((PlayGamesLocalUser)Social.localUser).GetStats((CommonStatusCodes rc, PlayerStats stats) =>
			{
				// Accepts Success and any status code ordered below it in the enum.
				if (rc <= CommonStatusCodes.Success && stats.HasDaysSinceLastPlayed())
				{
					Debug.Log("It has been " + stats.DaysSinceLastPlayed + " days");
				}
				else
				{
					Debug.LogWarning("Cannot get stats!");
				}
			});
			PopUpManager.instance.hidePopUp();
			ExternalAssetsManager.instance.load();
		}
		else
		{
			Debug.Log("Google Play Game Services: error during authentication");
			// Tip objects are touched only in the Menu scene, and only when both tip variants
			// exist.
			if(SceneManager.GetActiveScene().name.Equals("Menu") && TipManager.instance != null)
			{
				if (TipManager.instance.tip != null && TipManager.instance.tipMobile != null)
				{
					TipManager.instance.tip.SetActive(false);
					TipManager.instance.tipMobile.SetActive(false);
					TipManager.instance.loader.SetActive(false);
					TipManager.instance.loaderMobile.SetActive(false);
					TipManager.instance.abortButton.gameObject.SetActive(false);
					TipManager.instance.abortButtonMobile.gameObject.SetActive(false);
					Debug.Log("Google Play Game Services: tip disabled");
				}
			}

			PopUpManager.instance.displayPopUp(LocalizationEditor.LEManager.Get("mobile.playgamesservice.authenticationerror2"), MobileStore.goToGooglePlayGamesStore, TryAgain, Application.Quit, false);
			// Hiding cancel after the popup is shown leaves only the store, retry and quit
			// choices.
			PopUpManager.instance.cancelButton.gameObject.SetActive(false);
			// While this is true, NotificationHelper ignores its popup requests, so this popup is
			// not replaced.
			AchievementManager.instance.isAuthenticationError = true;
		}
	}
}
