// Stand-in for the IronSource ads SDK (global namespace). No ad is ready unless a test's call
// (SetRewardedVideoReady / SetInterstitialReady) makes one ready; a shown ad raises the SDK's
// callbacks in its order (opened, rewarded, closed; opened, show succeeded, closed) on the next frame,
// as the SDK calls back after the ad; an ad that isn't ready raises the show-failed callback.
using System;
using System.Collections.Generic;

public class IronSourceError
{
	readonly int code; readonly string description;
	public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
	public string getDescription() { return description; }
	public override string ToString() { return code + " : " + description; }
}

public class IronSourcePlacement { }

public static class IronSourceAdUnits
{
	public static string REWARDED_VIDEO { get { return "rewardedvideo"; } }
	public static string INTERSTITIAL { get { return "interstitial"; } }
	public static string OFFERWALL { get { return "offerwall"; } }
	public static string BANNER { get { return "banner"; } }
}

public class IronSourceConfig
{
	public static IronSourceConfig Instance { get; } = new IronSourceConfig();
	public void setClientSideCallbacks(bool status) { }
}

public static class IronSourceEvents
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action onInterstitialAdShowSucceededEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action onInterstitialAdOpenedEvent;
	public static event Action onInterstitialAdClosedEvent;

	internal static void RewardedShown()
	{
		onRewardedVideoAdOpenedEvent?.Invoke();
		onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
		onRewardedVideoAdClosedEvent?.Invoke();
	}
	internal static void RewardedFailed() { onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show")); }
	internal static void InterstitialLoadFailed() { onInterstitialAdLoadFailedEvent?.Invoke(new IronSourceError(509, "No ads to show")); }
	internal static void InterstitialShown()
	{
		onInterstitialAdOpenedEvent?.Invoke();
		onInterstitialAdShowSucceededEvent?.Invoke();
		onInterstitialAdClosedEvent?.Invoke();
	}
	internal static void InterstitialFailed() { onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError(509, "Show Fail - No ads to show")); }
}

public interface IronSourceIAgent
{
	void init(string appKey, params string[] adUnits);
	void setConsent(bool consent);
	void validateIntegration();
	void onApplicationPause(bool pause);
	bool isRewardedVideoAvailable();
	void showRewardedVideo();
	void loadInterstitial();
	bool isInterstitialReady();
	void showInterstitial();
}

public class IronSource : IronSourceIAgent
{
	public static IronSourceIAgent Agent { get; } = new IronSource();
	static bool rewardedReady, interstitialFill, interstitialLoaded;
	public static bool? consent { get; private set; }
	/// <summary>What was shown, in order ("rewarded", "interstitial").</summary>
	public static readonly List<string> shown = new List<string>();

	/// <summary>For a test's own call only: a rewarded video is (or is not) ready.</summary>
	public static void SetRewardedVideoReady(bool ready) { rewardedReady = ready; }
	/// <summary>For a test's own call only: interstitials can (or can not) be loaded.</summary>
	public static void SetInterstitialReady(bool ready) { interstitialFill = ready; interstitialLoaded = ready; }

	public void init(string key, params string[] adUnits) { }
	public void setConsent(bool value) { consent = value; }
	public void validateIntegration() { }
	public void onApplicationPause(bool pause) { }
	public bool isRewardedVideoAvailable() { return rewardedReady; }
	public void showRewardedVideo()
	{
		if (!rewardedReady) { UnityEngine.Engine.NextFrame(IronSourceEvents.RewardedFailed); return; }
		shown.Add("rewarded");
		UnityEngine.Engine.NextFrame(IronSourceEvents.RewardedShown);
	}
	public void loadInterstitial()
	{
		interstitialLoaded = interstitialFill;
		if (!interstitialFill) UnityEngine.Engine.NextFrame(IronSourceEvents.InterstitialLoadFailed);
	}
	public bool isInterstitialReady() { return interstitialLoaded; }
	public void showInterstitial()
	{
		if (!interstitialLoaded) { UnityEngine.Engine.NextFrame(IronSourceEvents.InterstitialFailed); return; }
		interstitialLoaded = false;
		shown.Add("interstitial");
		UnityEngine.Engine.NextFrame(IronSourceEvents.InterstitialShown);
	}
}

namespace IronSourceJSON { }
