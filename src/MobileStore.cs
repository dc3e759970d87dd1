using UnityEngine;

public class MobileStore {
	
	public static void goToStore() {
		Application.OpenURL ("market://details?id=com.drarezo.operator911");
	}

	public static void goToDemoStore() {
		Application.OpenURL ("market://details?id=com.drarezo.operator");
	}

	public static void goToGooglePlayGamesStore() {
		Application.OpenURL ("market://details?id=com.google.android.play.games");
	}

	public static void goToFacebookPage(){
		Application.OpenURL ("https://www.facebook.com/ExampleStudioPage/");
	}

	public static void goTo112SteamPage()
	{
		Application.OpenURL("https://store.steampowered.com/app/793460/112_Operator/");
	}

}
