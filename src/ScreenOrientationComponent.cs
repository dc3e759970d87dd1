/*
 * Keeps the game orientation, layouts and portrait-only behaviours in step with how the device is
 * held. Start derives GameOrientation.current from the screen and applies the layouts. A coroutine
 * then polls every DELAY seconds, rotates the screen when needed and repeats those steps. Each
 * change, including the manual toggle, ends by raising onScreenOrientationChange, and OnDestroy
 * clears isActive to end the polling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScreenOrientationComponent : MonoBehaviour {

    public delegate void ScreenOrientationEvent(GameOrientation.ORIENTATION_MODE orientationState);

    /// <summary>
    /// The event is static, so it reports changes from any instance. It is null with no
    /// subscribers, which is why it is checked before raising.
    /// </summary>
    public static event ScreenOrientationEvent onScreenOrientationChange;

    private const float DELAY = 0.5f;

    public Layout[] layoutsContainer;
    public PortraitMode portrait;

    private bool isActive = true;

    /// <summary>
    /// Starting value for the manual toggle, matching the default chosen for tablets and phones.
    /// </summary>
    private DeviceOrientation previousOrientation = GameOrientationHelper.IsTablet() ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;

    public Text infoText;

    void Start() {
        switchCameraOrientation(Screen.orientation);
        switchLayout();
        StartCoroutine(checkScreenOrientationChange());
    }

    IEnumerator checkScreenOrientationChange() {
        while (isActive) {
            yield return new WaitForSeconds(DELAY);
            bool isAutoRotateEnabled = GameOrientationHelper.IsAutoRotateEnabled();
            // Acts when the screen or game mode disagrees with a known device pose, or when
            // auto-rotate is off and the screen has left its default. Because && binds tighter
            // than ||, the UNKNOWN test guards only the first part.
            if (((Screen.orientation != GameOrientationHelper.deviceToScreenOrientation[Input.deviceOrientation])
                || (GameOrientation.current != GameOrientationHelper.deviceToGameOrientation[Input.deviceOrientation]))
                && GameOrientationHelper.deviceToGameOrientation[Input.deviceOrientation] != GameOrientation.ORIENTATION_MODE.UNKNOWN
                || ((!isAutoRotateEnabled) && (Screen.orientation != GameOrientationHelper.defaultScreenOrientaion))) {
                
                if (isAutoRotateEnabled) {
                    
                    // Upside-down portrait is shown as normal portrait.
                    if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) {
                        Screen.orientation = ScreenOrientation.Portrait;
                    } else {
                        Screen.orientation = GameOrientationHelper.deviceToScreenOrientation[Input.deviceOrientation];
                    }
                    
                } else if (!isAutoRotateEnabled && Screen.orientation != GameOrientationHelper.defaultScreenOrientaion) {
                    
                    // With auto-rotate off, the screen returns to its default. If it is already
                    // there, the loop skips the rest and raises nothing.
                    Screen.orientation = GameOrientationHelper.defaultScreenOrientaion;
                    
                } else continue;

                // The mode is recomputed from the screen orientation just set, so listeners
                // receive the new value.
                switchCameraOrientation(Screen.orientation);
                switchLayout();
                
                if(onScreenOrientationChange != null) {
                    onScreenOrientationChange (GameOrientation.current);
                }
            }
        }
    }

    private void switchLayout() {
        if (isActive) {

            foreach (Layout layout in layoutsContainer) {
                // Only a layout whose wrong variant is active is swapped, and one with neither
                // object active is left alone.
                if (layout.portrait.activeSelf && GameOrientation.current == GameOrientation.ORIENTATION_MODE.LANDSCAPE) {
                    layout.portrait.SetActive(false);
                    layout.landscape.SetActive(true);
                }

                if (layout.landscape.activeSelf && GameOrientation.current == GameOrientation.ORIENTATION_MODE.PORTRAIT) {
                    layout.landscape.SetActive(false);
                    layout.portrait.SetActive(true);
                }
            }

            // In UNKNOWN mode the portrait behaviours keep their current state.
            if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.LANDSCAPE) {
                portrait.SetDisabled();
            }
            if (GameOrientation.current == GameOrientation.ORIENTATION_MODE.PORTRAIT) {
                portrait.SetEnabled();
            }

            infoText.text = GameOrientation.current.ToString();
        }
    }

    /// <summary>
    /// Poses other than landscape and portrait, such as FaceUp or Unknown, leave
    /// GameOrientation.current unchanged.
    /// </summary>
    private void switchCameraOrientation(DeviceOrientation orientation) {
        switch (orientation) {
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                GameOrientation.current = GameOrientation.ORIENTATION_MODE.LANDSCAPE;
                break;
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                GameOrientation.current = GameOrientation.ORIENTATION_MODE.PORTRAIT;
                break;
        }
    }

    /// <summary>
    /// Same mapping for ScreenOrientation, and other values leave the mode unchanged.
    /// </summary>
    private void switchCameraOrientation(ScreenOrientation orientation) {
        switch (orientation) {
            case ScreenOrientation.LandscapeLeft:
            case ScreenOrientation.LandscapeRight:
                GameOrientation.current = GameOrientation.ORIENTATION_MODE.LANDSCAPE;
                break;
            case ScreenOrientation.Portrait:
            case ScreenOrientation.PortraitUpsideDown:
                GameOrientation.current = GameOrientation.ORIENTATION_MODE.PORTRAIT;
                break;
        }
    }

    void OnDestroy() {
        isActive = false;
    }

    public void orientationCamera_Click() {
        // Flips between Portrait and LandscapeLeft, changing only the game mode and layouts, never
        // Screen.orientation.
        if (previousOrientation == DeviceOrientation.Portrait) {
            previousOrientation = DeviceOrientation.LandscapeLeft;
        } else {
            previousOrientation = DeviceOrientation.Portrait;
        }
        switchCameraOrientation(previousOrientation);
        switchLayout();
        
        if(onScreenOrientationChange != null) {
            onScreenOrientationChange (GameOrientation.current);
        }
    }
}
