/*
 * Turns off promo notifications in PreferencesEdit and stores 0 under the PlayerPrefs key
 * isPromoNotification. GoToExtensionsWindow steps back in the mobile menu, opens the extensions
 * window, then disables promos.
 */
using Call911.General;
using Call911.Managers;
using Call911.Services;
using UnityEngine;
using UnityEngine.Events;

public class PromoNotificationHelper
{
	public static void DisablePromoNotifications()
	{
		if (PreferencesEdit.instance)
		{
			PreferencesEdit.instance.isPromoNotification = false;
			PlayerPrefs.SetInt("isPromoNotification", PreferencesEdit.instance.isPromoNotification ? 1 : 0);
		}
	}

	public static void GoToExtensionsWindow()
	{
		if (GUIMenuManager.instance)
		{
			MobileMenuManager.instance.back();
			GUIMenuManager.instance.showExtensionsWindow();
			PromoNotificationHelper.DisablePromoNotifications();
		}
		else
		{
			Debug.LogWarning("GUI MENU MANAGER PROBLEM!!!!");
		}
	}
}
