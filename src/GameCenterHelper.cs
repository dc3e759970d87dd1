/*
 * Keeps a local copy of the platform's achievements and reports progress to the platform.
 * LoadAchievements fills gameCenterAchievements, or sets it to null when none come back, and then
 * always has AchievementManager reload. IsAchievementUnlocked and AchievementProgress read that
 * copy; they return false or 0 when the list is not loaded or the id is unknown.
 * IncrementAchievementBy adds a step to the percent stored in AchievementManager and reports the
 * total.
 */
using System;
using System.Collections.Generic;
using Call911.General;
using Call911.Managers;
using UnityEngine;

public class GameCenterHelper
{
	public static List<UnityEngine.SocialPlatforms.IAchievement> gameCenterAchievements;

	static Action<UnityEngine.SocialPlatforms.IAchievement[]> loadAchievementsCallback;

	public static void LoadAchievements()
	{
		// The callback is built once and reused on every later load.
		if (loadAchievementsCallback == null)
		{
			loadAchievementsCallback = achievements =>
			{
				if (achievements == null || achievements.Length == 0)
				{
					gameCenterAchievements = null;
					Debug.Log("Error: no achievements found");
				}
				else
				{
					Debug.Log("Got " + achievements.Length + " achievements");
					gameCenterAchievements = new List<UnityEngine.SocialPlatforms.IAchievement>();
					foreach (UnityEngine.SocialPlatforms.IAchievement a in achievements)
					{
						gameCenterAchievements.Add(a);
						Debug.Log("Load Game Center Achievement= " + a + "; id= " + a.id);
					}
				}
				AchievementManager.instance.loadAchievements();
				
			};
		}
		Social.LoadAchievements(loadAchievementsCallback);
	}

	public static void IncrementAchievementBy(string ID, int value)
	{
		double progress = AchievementManager.instance.allAchievements[ID].percentCompleted;
		// Expresses value as a percent of valueCondition: a value of 3 with a valueCondition of 10
		// adds 30.
		double stepProgress = ((double)value / AchievementManager.instance.allAchievements[ID].valueCondition) * 100.0;
		double fullProgress = progress + stepProgress;

		// The internal key is translated through AchievementsHelper.toMobileAchievementID before
		// reporting.
		Social.ReportProgress(AchievementsHelper.toMobileAchievementID[ID], fullProgress, success =>
		{
			if (success)
			{
				// The local record changes only on success. For example, 80 plus 30 gives 110,
				// which is stored as 100 with unlocked set.
				if(fullProgress < 100){
					AchievementManager.instance.allAchievements[ID].percentCompleted = fullProgress;
				}
				else{
					AchievementManager.instance.allAchievements[ID].percentCompleted = 100;
					AchievementManager.instance.allAchievements[ID].unlocked = true;
				}

			}
			Debug.Log("Game Center Service " + success + ": On Increment By " + value + "; Step progress " + stepProgress + "; Full progress " + fullProgress + " steps - id = " + ID);
		});
	}

	public static bool IsAchievementUnlocked(string id)
	{
		if (gameCenterAchievements != null)
		{
			foreach (UnityEngine.SocialPlatforms.IAchievement achievement in gameCenterAchievements)
			{
				if (achievement.id == id)
				{
					return achievement.completed;
				}
			}
		}
		return false;
	}

	public static double AchievementProgress(string id)
	{
		if (gameCenterAchievements != null)
		{
			foreach (UnityEngine.SocialPlatforms.IAchievement achievement in gameCenterAchievements)
			{
				if (achievement.id == id)
				{
					return achievement.percentCompleted;
				}
			}
		}
		return 0;
	}
}
