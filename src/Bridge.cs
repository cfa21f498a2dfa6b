/*
 * Keeps one object alive across scenes that forwards UI actions to rewarded or interstitial ads, a
 * consumable in-app purchase and Firebase Analytics.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Text.RegularExpressions;
public class Bridge : MonoBehaviour
{
	public static Bridge instance;

	void Awake()
	{
		// The first Bridge to wake becomes the shared instance; a later copy destroys its own game
		// object.
		if (instance == null)
			instance = this;
		else if (instance != this)
			Destroy(gameObject);
		DontDestroyOnLoad(gameObject);

	}

	public void RatePressed()
	{
		
	}

	public void Buycoins(UnityEvent e, float newPrice)
	{
		// Keeps letters, digits, spaces and hyphens only, so a price of 4.99 gives product id
		// beattiles_coins_499.
		Regex rgx = new Regex("[^a-zA-Z0-9 -]");
		string s = "beattiles_coins_" + rgx.Replace(newPrice + "", "");
		PurchaseInappHandler.mInstance.BuyConsumable(e, s);
	}

	public void FreeCoinsPressed(UnityEvent e)
	{
		ShowAds.Instance.ShowAd(e);
	}
	public void FreekeyPressed(UnityEvent e)
	{
		ShowAds.Instance.ShowAd(e);
	}

	public void TrySongPressed(UnityEvent e)
	{
		ShowAds.Instance.ShowAd(e);
	}
	public void DoubleReward(UnityEvent e)
	{
		ShowAds.Instance.ShowAd(e);
	}
	public void ContinuePressed(UnityEvent e)
	{
		ShowAds.Instance.ShowAd(e);
	}

	public void ShowInterstitial()
	{
		ShowAds.Instance.ShowInterstitial();
	}

	public void TutorialPlayed(int lession)
	{
		// The lesson number is appended straight to the event name, e.g. tutorial_played3.
		Firebase.Analytics.FirebaseAnalytics.LogEvent("tutorial_played" + lession);
	}
	public void SongLoaded(string song)
	{
		Firebase.Analytics.FirebaseAnalytics.LogEvent("song_loaded" + song);
		Firebase.Analytics.FirebaseAnalytics.SetUserProperty("song_loaded", song);
	}

}
