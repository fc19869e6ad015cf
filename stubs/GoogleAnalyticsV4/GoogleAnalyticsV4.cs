// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4, global namespace): records the
// session state and every event logged.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string bundleIdentifier;
	public bool anonymizeIP;
	public bool enableAdId;
	public bool sessionActive { get; private set; }
	public int dispatched { get; private set; }
	/// <summary>Every event logged: category, action, label, value.</summary>
	public readonly List<string> events = new List<string>();
	public void StartSession() { sessionActive = true; }
	public void StopSession() { sessionActive = false; }
	public void DispatchHits() { dispatched = events.Count; }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		events.Add(eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
	}
}
