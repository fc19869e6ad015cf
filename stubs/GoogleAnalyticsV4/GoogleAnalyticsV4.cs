// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4, global namespace): records and prints
// every event logged; sessions and dispatches have nothing to send.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string bundleIdentifier;
	public bool anonymizeIP;
	public bool enableAdId;
	/// <summary>Every event logged: category, action, label, value.</summary>
	public readonly List<string> events = new List<string>();
	public void StartSession() { }
	public void StopSession() { }
	public void DispatchHits() { }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		events.Add(eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
		Debug.Log("[analytics] GAv4 " + events[events.Count - 1]);
	}
}
