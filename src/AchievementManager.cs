/*
 * Drives the achievements screen and progress: Start wires the open and back buttons, then
 * activates Google Play Games and, when the user is already signed in, fills allAchievements with
 * the known ids. Opening the screen switches the window for the current orientation through
 * GUIMenuManager and spawns one badge per achievement, shown as unlocked or locked from the player
 * profile. Closing it destroys the badges so the next opening rebuilds them. Progress goes both to
 * the platform and to the profile, where checkAchievementState decides the local unlock and saves.
 * A separate coroutine gives authentication ten seconds before hiding the loaders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Call911.Managers;
using Call911.Assets;
using LocalizationEditor;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using Assets.Scripts.General;
using Call911.General;

public class AchievementManager : Singleton<AchievementManager> {

    public GameObject badgesGrid, achievementsWindow;
    public GameObject achievementsWindowMobile;

    public Button achievementButton,backButton;
    public Button achievementButtonMobile, backButtonMobile;

    /// <summary>
    /// Keyed by achievement id. The same id is the key into the profile's copies and into
    /// AchievementsHelper.toMobileAchievementID, so lookups here throw NiceKeyNotFoundException
    /// until loadAchievements has run.
    /// </summary>
    public NiceDictionary<string, Achievement> allAchievements = new NiceDictionary<string, Achievement>();
   	internal bool isAuthenticationError;
    /// <summary>
    /// Set by waitForAuthentication and cleared either by other code or by its own timeout; the
    /// coroutine reads it to tell which of the two happened.
    /// </summary>
    internal bool isOnAuthenticate;

    void Start(){
        if(achievementButton)
            achievementButton.onClick.AddListener(showAchievements);
        if(backButton)
            backButton.onClick.AddListener(hideAchievementWindow);
        if(backButtonMobile)
            backButtonMobile.onClick.AddListener(hideAchievementWindow);
        if (achievementButtonMobile)
            achievementButtonMobile.onClick.AddListener(showAchievements);
       
        // Each listener is attached only when its button reference is set, so any of the four
        // buttons may be left empty.
        load();
    }

    public void load(){
        googlePlayGamesInit();
    }

    void gameCenterInit()
    {
    }

    void googlePlayGamesInit()
    {
        PlayGamesPlatform.Activate();
        // loadAchievements runs here only on the already signed-in path; when the Authenticate
        // call is taken instead, this method does not fill the list.
        if (Social.localUser.authenticated)
            loadAchievements();
        else
            Social.localUser.Authenticate(AuthenticationHelper.authenticationResult);
    }

    void hideAchievementWindow(){
        if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.LANDSCAPE)
        {
            GUIMenuManager.instance.changeStateWindow(achievementsWindow);
        }
        else if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.PORTRAIT)
        {
            GUIMenuManager.instance.changeStateWindow(achievementsWindowMobile);
        }
        // Clearing the grid lets fillAchievements, which only fills an empty grid, rebuild the
        // badges with current unlock states next time. Object.Destroy completes at the end of the
        // frame, so childCount stays nonzero until then.
        foreach (Transform child in badgesGrid.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    void showAchievements(){
        // Showing is gated by this preference and otherwise only shows a popup, while hiding
        // always switches the window.
        if (Preferences.showAchievements == true)
        {
            if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.LANDSCAPE)
            {
                GUIMenuManager.instance.changeStateWindow(achievementsWindow);
            }
            else if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.PORTRAIT)
            {
                GUIMenuManager.instance.changeStateWindow(achievementsWindowMobile);
            }
            fillAchievements();
        }
        else
        {
            PopUpManager.instance.displayPopUp("Sorry, achievements are not yet available.");
        }
        
    }

    void fillAchievements(){
        // Skips building when badges are already present, so opening the window twice without
        // closing it doesn't duplicate them.
        if (badgesGrid.transform.childCount == 0)
        {
            foreach (Achievement item in allAchievements.Values)
            {
                addAchievements(item);
            }
        }
    }
      
    void addAchievements(Achievement item)
    {
        GameObject tmpBadge = PrefabsDatabase.instance.Spawn("BadgePanel");
        tmpBadge.transform.SetParent(badgesGrid.transform, false);
        Badge badge = tmpBadge.GetComponent<Badge>();
        
        // The id forms the localization keys, e.g. "achiv_valor" gives "achiv_valor_name" and
        // "achiv_valor_desc", and below it also forms the sprite path "Achievements/achiv_valor".
        badge.title.GetComponent<LELocalize>().localized_string_key = item.id + "_name";
        badge.description.GetComponent<LELocalize>().localized_string_key = item.id + "_desc";
        // Unlock state comes from the player profile's copy, not from the allAchievements entry. A
        // locked badge hides its image and leaves the light effects as the prefab spawned them.
        if (PlayerProfileManager.profileInstance.getAchivBId(item.id).unlocked == true)
        {
            badge.imageBadge.gameObject.SetActive(true);
            badge.lightEffects.SetActive(true);
            badge.imageBadge.sprite = Resources.Load<Sprite>("Achievements/" + item.id);
        }
        else
        {
            badge.imageBadge.gameObject.SetActive(false);
        }
    }

	public void loadAchievements(){

        // Registers 18 ids. NiceDictionary.Add logs an error and keeps the existing entry on a
        // repeated id, so a second call only produces 18 error logs.
        allAchievements.Add("achiv_field", new Achievement("achiv_field", 0));
        allAchievements.Add("achiv_heart", new Achievement("achiv_heart", 0));
        allAchievements.Add("achiv_valor", new Achievement("achiv_valor", 3));
        allAchievements.Add("achiv_meritorius", new Achievement("achiv_meritorius", 30));
        allAchievements.Add("achiv_community", new Achievement("achiv_community", 0));

        allAchievements.Add("achiv_lifesaving", new Achievement("achiv_lifesaving", 0));
        allAchievements.Add("achiv_driving", new Achievement("achiv_driving", 50));
        allAchievements.Add("achiv_tactical", new Achievement("achiv_tactical", 0));
        allAchievements.Add("achiv_advanced", new Achievement("achiv_advanced", 0));
        allAchievements.Add("achiv_sacrefice", new Achievement("achiv_sacrefice", 0));

        allAchievements.Add("achiv_honor", new Achievement("achiv_honor", 0));
        allAchievements.Add("achiv_smile", new Achievement("achiv_smile", 0));
        allAchievements.Add("achiv_meds", new Achievement("achiv_meds", 50));
        allAchievements.Add("achiv_fires", new Achievement("achiv_fires", 50));
        allAchievements.Add("achiv_intern", new Achievement("achiv_intern", 15));

        allAchievements.Add("achiv_above", new Achievement("achiv_above", 0));
        allAchievements.Add("achiv_honorary", new Achievement("achiv_honorary", 0));
        allAchievements.Add("achiv_overtime", new Achievement("achiv_overtime", 0));
	}

    public int getAchievementStat(string stat_ID)
    {
        return 0;
    }

		public void setAchievementStat(string stat_ID,int changeValue,string achivID){
                    // Adds changeValue steps on Google Play, and the callback only logs the
                    // outcome. The local check below runs at once without waiting for it, so the
                    // profile can advance even when the platform call fails.
                    GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(AchievementsHelper.toMobileAchievementID[achivID], changeValue, (bool success) =>
                    {
                        Debug.Log("Google Play Games Service " + success + ": On Increment By " + changeValue + " steps - id = " + achivID);
                    });
                    checkAchievementState(achivID, changeValue);
		}
    
    /// <summary>
    /// Reports 100 percent progress through Unity's Social API, which unlocks the achievement on
    /// the active platform, and unlocks it in the profile.
    /// </summary>
    internal void unlockAchievement(string achivID)
    {
        Social.ReportProgress(AchievementsHelper.toMobileAchievementID[achivID], 100, (bool success) => Debug.Log("Google Play Games Service " + success + ": On Achievement Unlock - id = " + achivID));
        // Uses the default changeValue of 0, which checkAchievementState treats as an immediate
        // unlock.
        checkAchievementState(achivID);

    }

    /// <summary>
    /// Updates the profile copy of an achievement whose getState() is false, then saves the
    /// profile. A positive changeValue adds progress and unlocks once currentValue reaches
    /// valueCondition from allAchievements: 28 plus 2 against a condition of 30 gives 30, which
    /// unlocks. Zero unlocks directly, and a negative value changes nothing but still saves.
    /// </summary>
    public void checkAchievementState(string achivID, int changeValue = 0)
    {
        Achievement currentAchiv = PlayerProfileManager.profileInstance.getAchivBId(achivID);
        if(currentAchiv.getState() == false)
        {
            if(changeValue > 0)
            {
                currentAchiv.currentValue = currentAchiv.currentValue + changeValue;
                if (currentAchiv.currentValue >= allAchievements[achivID].valueCondition)
                {
                    currentAchiv.unlocked = true;
                }
            }
            else if(changeValue == 0)
            {
                currentAchiv.unlocked = true;
            }
            PlayerProfileManager.profileInstance.Save();
        }
    }

    /// <summary>
    /// Starts a timeout for a sign-in attempt. Clearing isOnAuthenticate elsewhere ends the wait
    /// early.
    /// </summary>
    public void waitForAuthentication()
    {
        isOnAuthenticate = true;
        StartCoroutine(waitForAuthenticationCTN());
    }

    IEnumerator waitForAuthenticationCTN()
    {
        float time = 0;
        // Polls once per frame and sums deltaTime, so the limit is about 10 seconds of game time.
        // The loop stops early if the flag is cleared.
        while (time < 10 && isOnAuthenticate==true)
        {
            time += Time.deltaTime;
            yield return null;
        }
        // If the flag is still set, the timeout expired and the loader overlays are hidden here;
        // if it was cleared early, the loaders are left as they are.
        if(isOnAuthenticate == true)
        {
            TipManager.instance.loader.SetActive(false);
            TipManager.instance.loaderMobile.SetActive(false);
        }
        isOnAuthenticate = false;
    }
}
