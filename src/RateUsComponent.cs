/*
 * Drives the rate us popup, whose three buttons are wired once when the singleton initializes.
 * Rating opens the store and, like choosing never, clears isRateUsEnabled and saves it to
 * PlayerPrefs, so showAfterGame stops offering the popup. Rating later only hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using Call911.General;


public class RateUsComponent : Singleton<RateUsComponent>
{
	public GameObject popUp;
	public GameObject alertPanel;
	public Button rateUsButton;
	public Button rateLaterButton;
	public Button rateNeverButton;

	protected override void InitializeSingleton()
	{
		rateUsButton.onClick.AddListener(rateUsButton_OnClick);
		rateLaterButton.onClick.AddListener(rateLaterButton_OnClick);
		rateNeverButton.onClick.AddListener(rateNeverButton_OnClick);
	}

	void rateUsButton_OnClick()
	{
		rateOnMarket();

		PreferencesEdit.instance.isRateUsEnabled = false;
		PlayerPrefs.SetInt("isRateUsEnabled", PreferencesEdit.instance.isRateUsEnabled ? 1 : 0);

		hidePopUp();
	}

	void rateLaterButton_OnClick()
	{
		hidePopUp();
	}

	void rateNeverButton_OnClick()
	{
		PreferencesEdit.instance.isRateUsEnabled = false;
		PlayerPrefs.SetInt("isRateUsEnabled", PreferencesEdit.instance.isRateUsEnabled ? 1 : 0);

		hidePopUp();
	}

	public void hidePopUp()
	{
		alertPanel.SetActive(false);
		popUp.SetActive(false);
	}

	internal void displayPopUp()
	{
		popUp.SetActive(true);
		alertPanel.SetActive(true);
	}

	public void rateOnMarket()
	{
		MobileStore.goToStore();
	}
}
