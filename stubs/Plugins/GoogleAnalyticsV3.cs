// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3). Events are only written with
// Debug.Log; nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    private static GoogleAnalyticsV3 instance;

    /// <summary>
    /// The one that last woke, so null (or destroyed) when there is none in the scene.
    /// </summary>
    public static GoogleAnalyticsV3 getInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("Analytics event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }
}
