using UnityEngine;

public class GameOrientation {

	public enum ORIENTATION_MODE {LANDSCAPE, PORTRAIT, UNKNOWN} // --> do not mix up screen orientaion mode, game orientation is one only

    /// <summary>
    /// Screens with a diagonal over 6.75 inches start in landscape and all others in portrait.
    /// </summary>
    static GameOrientation() {
        ORIENTATION_MODE ORIENTATION_MODE_DEFAULT;

        if (GameOrientationHelper.IsTablet()) {
            ORIENTATION_MODE_DEFAULT = ORIENTATION_MODE.LANDSCAPE;
        } else {
            ORIENTATION_MODE_DEFAULT = ORIENTATION_MODE.PORTRAIT;
        }

        current = ORIENTATION_MODE_DEFAULT;
        
    }

    public static ORIENTATION_MODE current;

}
