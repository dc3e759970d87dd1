// Stand-in for the Google Play Games plug-in (GooglePlayGames). There is no Play Games service:
// sign-in always succeeds, achievement progress is kept in memory and answered back, and the
// achievements screen is not shown.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        private readonly Dictionary<string, PlayGamesAchievement> achievements = new Dictionary<string, PlayGamesAchievement>();

        /// <summary>
        /// When set, every call is written with Debug.Log.
        /// </summary>
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Makes this the platform that UnityEngine.Social forwards to.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            Log("activated");
            return instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void SignOut()
        {
            user.authenticated = false;
            Log("signed out");
        }

        /// <summary>
        /// Keeps the percent last reported for the id.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Record(achievementID).percent = progress;
            Log("progress " + progress + " reported for " + achievementID);
            callback?.Invoke(true);
        }

        /// <summary>
        /// Adds the steps to those already given for the id.
        /// </summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Record(achievementID).steps += steps;
            Log(steps + " steps added to " + achievementID);
            callback?.Invoke(true);
        }

        /// <summary>
        /// Answers with a copy of every achievement reported or incremented so far.
        /// </summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            Log("achievements loaded");
            callback?.Invoke(achievements.Values.Select(a => new PlayGamesAchievement(a.id) { percent = a.percent, steps = a.steps }).ToArray<IAchievement>());
        }

        public void ShowAchievementsUI()
        {
            Log("achievements screen requested");
        }

        private PlayGamesAchievement Record(string achievementID)
        {
            if (!achievements.TryGetValue(achievementID, out PlayGamesAchievement achievement))
            {
                achievement = new PlayGamesAchievement(achievementID);
                achievements[achievementID] = achievement;
            }
            return achievement;
        }

        internal static void Log(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[Play Games] " + message);
            }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            PlayGamesPlatform.Log("signed in");
            callback?.Invoke(true);
        }

        /// <summary>
        /// Success when signed in, SignInRequired when not; the stats hold no days since last
        /// played.
        /// </summary>
        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            callback?.Invoke(authenticated ? CommonStatusCodes.Success : CommonStatusCodes.SignInRequired, new PlayerStats());
        }
    }

    internal class PlayGamesAchievement : IAchievement
    {
        internal double percent;
        internal int steps;

        internal PlayGamesAchievement(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }

        public double percentCompleted
        {
            get { return percent; }
        }

        public bool completed
        {
            get { return percent >= 100; }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Codes at or below Success are successes.
    /// </summary>
    public enum CommonStatusCodes
    {
        SuccessCached = -1,
        Success = 0,
        SignInRequired = 1,
        NetworkError = 2,
        InternalError = 3
    }

    public class PlayerStats
    {
        /// <summary>
        /// -1 when unknown.
        /// </summary>
        public int DaysSinceLastPlayed { get; internal set; } = -1;

        public bool HasDaysSinceLastPlayed()
        {
            return DaysSinceLastPlayed >= 0;
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    // Only named in a using. A namespace with no type isn't written to the assembly, and the
    // game's using would then not compile; this type keeps it.
    internal static class NamespaceMarker
    {
    }
}
