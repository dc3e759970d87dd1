/*
 * On Start, activates the Play Games platform with debug logging, begins player authentication
 * with a callback that only logs, and immediately requests player stats. The stats request does
 * not wait for authentication to finish, and its results are only logged.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayGamesComponent : MonoBehaviour
{
    #region android google play services
    static System.Action<bool> LogInCallBack;
    static System.Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> GetPlayerStatsCallBack;

    void Start()
    {
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) => {
            Debug.Log("Google Play Games Service: On Authenticate");
        });


        ((PlayGamesLocalUser)Social.localUser).GetStats((CommonStatusCodes rc, PlayerStats stats) => {
            // Accepts Success and any status code numbered below it. Stats without a
            // days-since-last-played value fall into the warning branch.
            if (rc <= CommonStatusCodes.Success && stats.HasDaysSinceLastPlayed())
            {
                Debug.Log("It has been " + stats.DaysSinceLastPlayed + " days");
            }
            else
            {
                Debug.LogWarning("Cannot get stats!");
            }
        });
    }
    #endregion
}
