/*
 * Counts Update calls over one-second intervals and shows the total in testText1 as a rough
 * frames-per-second value. The coroutine resets the counter after each display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FPSComponent : MonoBehaviour
{
    public Text testText1;
    public Text testText2;

    int count = 0;

    void Start()
    {
        StartCoroutine(counterFPS());
    }

    IEnumerator counterFPS()
    {
        while (true)
        {
            // WaitForSeconds uses scaled time, so a changed Time.timeScale stretches or shrinks
            // the counting window.
            yield return new WaitForSeconds(1);
            updateTestUI();
            count = 0;
        }
    }

    void Update()
    {
        count += 1;
    }

    private void OnApplicationQuit()
    {
        StopAllCoroutines();
    }

    void updateTestUI()
    {
        testText1.text = count.ToString();
    }
}
