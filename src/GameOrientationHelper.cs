/*
 * Maps device orientations to screen and game orientations, and decides whether the device counts
 * as a tablet or may auto-rotate. The static constructor fills both tables and picks the default
 * screen orientation from the tablet test before any member is used. ScreenOrientationComponent
 * polls these lookups and IsAutoRotateEnabled to decide when to rotate the screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameOrientationHelper {

    /// <summary>
    /// Covers all seven DeviceOrientation values, so indexing with Input.deviceOrientation always
    /// finds a key. Flat and unknown poses map to ScreenOrientation.Unknown.
    /// </summary>
    public static Dictionary<DeviceOrientation, ScreenOrientation> deviceToScreenOrientation;

    /// <summary>
    /// Both landscape directions become LANDSCAPE and both portrait directions become PORTRAIT,
    /// while flat and unknown poses give UNKNOWN.
    /// </summary>
    public static Dictionary<DeviceOrientation, GameOrientation.ORIENTATION_MODE> deviceToGameOrientation;

    static GameOrientationHelper() {
        deviceToScreenOrientation = new Dictionary<DeviceOrientation, ScreenOrientation>();
        deviceToScreenOrientation.Add(DeviceOrientation.LandscapeLeft, ScreenOrientation.LandscapeLeft);
        deviceToScreenOrientation.Add(DeviceOrientation.LandscapeRight, ScreenOrientation.LandscapeRight);
        deviceToScreenOrientation.Add(DeviceOrientation.Portrait, ScreenOrientation.Portrait);
        deviceToScreenOrientation.Add(DeviceOrientation.PortraitUpsideDown, ScreenOrientation.PortraitUpsideDown);
		deviceToScreenOrientation.Add(DeviceOrientation.Unknown, ScreenOrientation.Unknown);
		deviceToScreenOrientation.Add(DeviceOrientation.FaceUp, ScreenOrientation.Unknown);
		deviceToScreenOrientation.Add(DeviceOrientation.FaceDown, ScreenOrientation.Unknown);
        

        deviceToGameOrientation = new Dictionary<DeviceOrientation, GameOrientation.ORIENTATION_MODE>();
        deviceToGameOrientation.Add(DeviceOrientation.LandscapeLeft, GameOrientation.ORIENTATION_MODE.LANDSCAPE);
        deviceToGameOrientation.Add(DeviceOrientation.LandscapeRight, GameOrientation.ORIENTATION_MODE.LANDSCAPE);
        deviceToGameOrientation.Add(DeviceOrientation.Portrait, GameOrientation.ORIENTATION_MODE.PORTRAIT);
        deviceToGameOrientation.Add(DeviceOrientation.PortraitUpsideDown, GameOrientation.ORIENTATION_MODE.PORTRAIT);
		deviceToGameOrientation.Add(DeviceOrientation.Unknown, GameOrientation.ORIENTATION_MODE.UNKNOWN);
		deviceToGameOrientation.Add(DeviceOrientation.FaceUp, GameOrientation.ORIENTATION_MODE.UNKNOWN);
		deviceToGameOrientation.Add(DeviceOrientation.FaceDown, GameOrientation.ORIENTATION_MODE.UNKNOWN);

        defaultScreenOrientaion = GameOrientationHelper.IsTablet() ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }

    

    /// <summary>
    /// This is LandscapeLeft on tablets and Portrait otherwise, and it is applied when auto-rotate
    /// is off.
    /// </summary>
    public static ScreenOrientation defaultScreenOrientaion;

    public static bool IsAutoRotateEnabled() {
        // A locked orientation in Preferences wins over the system setting.
        if(Preferences.lockOrientation) {
            return false;
        }
        using (AndroidJavaClass up= new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass settingSystemClass = new AndroidJavaClass("android.provider.Settings$System");

            // Reads Android's accelerometer_rotation system setting, where 1 means rotation is
            // allowed.
            int accelerometerRotation = settingSystemClass.CallStatic<int>("getInt", currentActivity.Call<AndroidJavaObject>("getContentResolver"), "accelerometer_rotation");

            return accelerometerRotation == 1;
        }
    }

    public static bool IsTablet() {
        // The tablet cutoff is 6.75 inches. A 1080x1920 screen at 440 dpi gives about 5.0 inches,
        // so it is not a tablet.
        return DeviceDiagonalSizeInInches() > 6.75f;
    }

    public static float DeviceDiagonalSizeInInches() {
        // Pixels divided by dots per inch give each side in inches.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        Debug.Log("Getting device inches: " + diagonalInches);

        return diagonalInches;
    }

}
