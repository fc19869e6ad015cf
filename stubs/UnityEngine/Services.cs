// Stand-in for Unity's service modules: Analytics (records and prints what it receives), Purchasing's product
// data, Social (not signed in: the device has no game-service account), and the namespaces that
// scripts import without using anything from them (UnityEngine.UI, UnityEngine.Advertisements).
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		/// <summary>Every event received: name and parameters.</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();
		public static void CustomEvent(string name, IDictionary<string, object> data)
		{
			events.Add(new KeyValuePair<string, IDictionary<string, object>>(name, data));
			Debug.Log("[analytics] " + name + (data == null ? "" : " " + string.Join(", ", System.Linq.Enumerable.Select(data, p => p.Key + "=" + p.Value))));
		}
	}

	public static class AnalyticsEvent
	{
		public static void LevelStart(string levelName) { Analytics.CustomEvent("level_start:" + levelName, null); }
		public static void LevelComplete(string levelName) { Analytics.CustomEvent("level_complete:" + levelName, null); }
		public static void LevelFail(string levelName) { Analytics.CustomEvent("level_fail:" + levelName, null); }
	}
}

namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string title) { localizedPriceString = priceString; localizedTitle = title; }
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { bool authenticated { get; } }
}

namespace UnityEngine
{
	/// <summary>The game-service account: not signed in unless a test's call signs it in.</summary>
	public static class Social
	{
		sealed class LocalUser : SocialPlatforms.ILocalUser { public bool authenticated { get; set; } }
		static readonly LocalUser user = new LocalUser();
		public static SocialPlatforms.ILocalUser localUser { get { return user; } }
		/// <summary>Progress reported while signed in: achievement id and percent.</summary>
		public static readonly Dictionary<string, double> reported = new Dictionary<string, double>();
		public static void SetAuthenticated(bool value) { user.authenticated = value; }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) reported[achievementID] = progress;
			if (callback != null) callback(user.authenticated);
		}
	}
}

namespace UnityEngine.UI { }
namespace UnityEngine.Advertisements { }
