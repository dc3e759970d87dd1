using UnityEngine;

public class GameOrientation {

	public enum ORIENTATION_MODE {LANDSCAPE, PORTRAIT, UNKNOWN} // --> do not mix up screen orientaion mode, game orientation is one only

    /// <summary>
    /// Screens with a diagonal over 6.75 inches start in landscape and all others in portrait.
    /// </summary>
    static GameOrientation() {
        int ORIENTATION_MODE_DEFAULT;

        if (GameOrientationHelper.IsTablet()) {
            // These integers rely on the enum order: LANDSCAPE is 0 and PORTRAIT is 1.
            ORIENTATION_MODE_DEFAULT = 0; // landscape
        } else {
            ORIENTATION_MODE_DEFAULT = 1; // portrait
        }

        current = (ORIENTATION_MODE)ORIENTATION_MODE_DEFAULT;
        
    }

    public static ORIENTATION_MODE current;

}
