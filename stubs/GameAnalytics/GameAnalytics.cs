// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): records and prints the progression events.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }

	public static class GameAnalytics
	{
		public static bool initialized { get; private set; }
		/// <summary>Every progression event: status, then the progression parts joined by ':'.</summary>
		public static readonly List<string> events = new List<string>();
		public static void Initialize() { initialized = true; }
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
		{
			events.Add(status + ":" + progression01 + ":" + progression02);
			UnityEngine.Debug.Log("[analytics] GameAnalytics " + events[events.Count - 1]);
		}
	}
}
