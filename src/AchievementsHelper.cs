/*
 * Translates internal achievement keys to mobile platform achievement IDs. It also offers a
 * one-shot lookup of an achievement's percent complete through Social.LoadAchievements.
 */
using System;
using System.Collections.Generic;

public abstract class AchievementsHelper
{
	/// <summary>
	/// GameCenterHelper.IncrementAchievementBy indexes this table directly, so a key missing here
	/// throws KeyNotFoundException there.
	/// </summary>
	public static Dictionary<string, string> toMobileAchievementID = new Dictionary<string, string>()
	{
		{ "achiv_field", "YOUR_ACHIEVEMENT_ID_FIELD" },
		{ "achiv_heart", "YOUR_ACHIEVEMENT_ID_HEART" },
		{ "achiv_valor", "YOUR_ACHIEVEMENT_ID_VALOR" },
		{ "achiv_meritorius", "YOUR_ACHIEVEMENT_ID_MERITORIUS" },
		{ "achiv_community", "YOUR_ACHIEVEMENT_ID_COMMUNITY" },
		{ "achiv_lifesaving", "YOUR_ACHIEVEMENT_ID_LIFESAVING" },
		{ "achiv_driving", "YOUR_ACHIEVEMENT_ID_DRIVING" },
		{ "achiv_tactical", "YOUR_ACHIEVEMENT_ID_TACTICAL" },
		{ "achiv_advanced", "YOUR_ACHIEVEMENT_ID_ADVANCED" },
		{ "achiv_sacrefice", "YOUR_ACHIEVEMENT_ID_SACREFICE" },
		{ "achiv_honor", "YOUR_ACHIEVEMENT_ID_HONOR" },
		{ "achiv_smile", "YOUR_ACHIEVEMENT_ID_SMILE" },
		{ "achiv_meds", "YOUR_ACHIEVEMENT_ID_MEDS" },
		{ "achiv_fires", "YOUR_ACHIEVEMENT_ID_FIRES" },
		{ "achiv_intern", "YOUR_ACHIEVEMENT_ID_INTERN" },
		{ "achiv_above", "YOUR_ACHIEVEMENT_ID_ABOVE" },
		{ "achiv_honorary", "YOUR_ACHIEVEMENT_ID_HONORARY" },
		{ "achiv_overtime", "YOUR_ACHIEVEMENT_ID_OVERTIME" }
	};

	public static double getGameCenterAchievementProgress(string ID)
	{
		double progress = 0;

		Action<UnityEngine.SocialPlatforms.IAchievement[]> loadAchievementsCallback =
		(achievements) =>
		{
			// An empty result, or one with no matching id, leaves progress at 0; the first match
			// wins.
			if (achievements.Length > 0)
			{
				foreach (UnityEngine.SocialPlatforms.IAchievement achievement in achievements)
				{
					if (achievement.id == ID)
					{
						progress = achievement.percentCompleted;
						break;
					}
				}
			}
		};
		UnityEngine.Social.LoadAchievements(loadAchievementsCallback);

		// Returns progress as it stands when LoadAchievements returns; it is still 0 unless the
		// callback has already run by then and matched ID.
		return progress;
	}
}
