/*
 * When Print or Home is pressed, or O in the editor, saves a PNG under Screenshots in the
 * persistent data folder. Its name is a fixed prefix plus the local time to the second, and any
 * exception is swallowed.
 */
using System;
using UnityEngine;

/// <summary>
/// Simple screenshot manipulation.
/// </summary>
public class Screenshoter : MonoBehaviour {
	void Start () {
    
    }

    void Update() {
      if (Input.GetKeyDown (KeyCode.Print) || Input.GetKeyDown (KeyCode.Home) || (Application.isEditor && Input.GetKeyDown (KeyCode.O)))
        {
          try {
              // The quoted part of the format string is copied literally before the timestamp.
              string path = string.Format("{0}/Screenshots/{1}.png", Application.persistentDataPath, DateTime.Now.ToString("'911Operator_'yyyy-MM-dd_HH-mm-ss"));
              Debug.LogWarning("make screenshot: " + path);
              Application.CaptureScreenshot(path);
          } catch (Exception exception) { 
          }
        }
    }
}
