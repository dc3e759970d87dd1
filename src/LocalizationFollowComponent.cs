/*
 * Shows the device's GPS position as a pointer on the city map. changeVisibilityStatus sets
 * isEnabled and, when enabling, calls run. run starts the locationControl coroutine, which starts
 * the location service. While deployment or duty mode is on and the component is enabled, the
 * coroutine calls localize every DELAY seconds. On exit it hides the pointer, stops the service
 * and clears the test texts.
 */
using System.Collections;
using System.Collections.Generic;
using Call911.General;
using Call911.Managers;
using MKGlowSystem;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationFollowComponent : Singleton<LocalizationFollowComponent>
{

	/// <summary>
	/// Margin added on every side of the city bounds before a position counts as inside.
	/// </summary>
	private const float LOCALIZATION_EXTENSION = 0.5f; // in degrees
	private const float DELAY = 10f;

	public GameObject pointer;
	public Text latTestText;
	public Text lonTestText;

	private bool isRunning = false;
	private bool isEnabled = false;


	public void run()
	{
		// isRunning keeps a second coroutine from starting while one is active.
		if (!isRunning && isEnabled)
			StartCoroutine(locationControl());
	}


	private void setPointerPosition(Vector3 point)
	{
		if(!pointer.activeSelf){
			pointer.SetActive(true);
		}			
		// Only x and y of the mapped point are used, as the pointer's anchored position.
		pointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(point.x, point.y);
	}

	IEnumerator locationControl()
	{
		isRunning = true;
		Input.location.Start();
		Debug.Log("On START localization follow");
		// The condition is checked only once per DELAY, so after disabling, the service can run up
		// to 10 s longer. Re-enabling inside that gap keeps the same loop going.
		while (((GameManager.instance.deploymentMode || GameManager.instance.dutyMode) && isEnabled))
		{
			localize();
			yield return new WaitForSeconds(DELAY);
		}
		isRunning = false;
		pointer.SetActive(false);
		Input.location.Stop();
		Debug.Log("On END localization follow");
		latTestText.text = string.Empty;
		lonTestText.text = string.Empty;
	}


	private void localize()
	{
		double latitude = 52.2318375; 	// default- Warsaw
		double longitude = 21.0059935;
		if (isEnabled)
		{
			// If the user has location turned off, this tick does nothing.
			if (Input.location.isEnabledByUser)
			{
				latitude = Input.location.lastData.latitude;
				longitude = Input.location.lastData.longitude;
			}
			else
			{
				return;
			}

			latTestText.text = "Lat= " + latitude.ToString();
			lonTestText.text = "Lon= " + longitude.ToString();

			// ymin/ymax bound latitude and xmin/xmax bound longitude, each widened by 0.5. For
			// example, with ymin at 52.1, a latitude of 51.7 still passes.
			if (latitude > (GameManager.instance.cityData.ymin - LOCALIZATION_EXTENSION) &&
				latitude < (GameManager.instance.cityData.ymax + LOCALIZATION_EXTENSION) &&
				longitude > (GameManager.instance.cityData.xmin - LOCALIZATION_EXTENSION) &&
				longitude < (GameManager.instance.cityData.xmax + LOCALIZATION_EXTENSION))
			{
				Vector3 result = GameManager.instance.latLonToVect(latitude, longitude);
				Debug.Log("Localization= " + result);
				setPointerPosition(result);
			}
			else
			{
				Debug.Log("CityData= " + latitude + "- " + GameManager.instance.cityData.ymin + " " + GameManager.instance.cityData.ymax + "; " + longitude + "- " + GameManager.instance.cityData.xmin + " " + GameManager.instance.cityData.xmax);
			}
		}
	}

	public void changeVisibilityStatus(bool isVisible){
		isEnabled = isVisible;
		if (!isVisible)
		{
			pointer.SetActive(false);
		}
		else
		{
			run();
		}
	}
}
