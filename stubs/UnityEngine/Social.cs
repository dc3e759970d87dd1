// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms). Social
// forwards every call to the active platform, which is the Google Play Games stand-in unless
// another one is set.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        /// <summary>
        /// PlayGamesPlatform.Instance until something else is set; setting null goes back to it.
        /// </summary>
        public static ISocialPlatform Active
        {
            get { return active ?? GooglePlayGames.PlayGamesPlatform.Instance; }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void LoadAchievements(Action<IAchievement[]> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ShowAchievementsUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }

        double percentCompleted { get; }

        bool completed { get; }
    }
}
