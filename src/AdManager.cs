/*
 * Sets up one ad and analytics object that survives scene loads. At Start it initializes analytics
 * and IronSource with four ad units and sets consent from saved flags. It forwards pause state to
 * IronSource and refreshes the stored login code on pause and on quit.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using GoogleMobileAds.Api;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using IronSourceJSON;

public class AdManager : MonoBehaviour {
	
	string Heyzap_publisherID = "HEYZAP_PUBLISHER_ID";

	void Awake() {
		DontDestroyOnLoad (gameObject);
	}

	void Start () {
		GameAnalyticsSDK.GameAnalytics.Initialize ();
		IronSourceConfig.Instance.setClientSideCallbacks(true);

		string appKey = "IRONSOURCE_APP_KEY";
		IronSource.Agent.init (appKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.OFFERWALL, IronSourceAdUnits.BANNER);
		// Consent is given once the window was accepted (restrict_data), unless ads were restricted.
		IronSource.Agent.setConsent (SavesManager.getI.restrict_data && !SavesManager.getI.restrict_ads);
	}

	public void ShowTest() {
		IronSource.Agent.validateIntegration ();
	}

	/// <summary>
	/// Runs on both pause and resume, keeping the code that Authenticate reads current.
	/// </summary>
	void OnApplicationPause(bool isPaused) {                 
		IronSource.Agent.onApplicationPause(isPaused);
		AchievementsManager.instance.CheckStatus ();
	}

	void OnApplicationQuit() {
		AchievementsManager.instance.CheckStatus ();
	}
}
