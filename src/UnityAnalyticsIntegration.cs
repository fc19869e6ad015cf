/*
 * Static wrappers that send Unity Analytics custom events. Before sending, each call runs connect
 * if isConnect is false, and connect only sets that flag. Any exception during sending is caught
 * and logged, so callers never see it.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

public class UnityAnalyticsIntegration : MonoBehaviour
{
	public static bool isConnect = false;
	
	const string projectId = "YOUR_UNITY_PROJECT_ID";
	
	// Use this for initialization
	void Start ()
	{
		connect();	
	}

	public static void CustomStringEvent(string customEventName, string tKey = null, string tValue = null)
	{
		try {
		} catch {
		}
		
		try
		{
			if (isConnect==false)
			{
				connect();
			}
			
			// A key adds one entry, and with no key the event goes out with an empty dictionary.
			var data = new Dictionary<string, object>();
			if (tKey != null)
				data.Add(tKey, tValue);
			Analytics.CustomEvent(customEventName, data);
		}
		catch
		{
			Debug.Log("Horrible things happened! UnityAnalyticsIntegration!!!");
		}
	}

	public static void CustomEvent(string customEvent, IDictionary<string, object> dictData)
	{
		try
		{
			if (isConnect==false)
			{
				connect();
			}
			Analytics.CustomEvent(customEvent, dictData);
		}
		catch
		{
			Debug.Log("Horrible things happened! UnityAnalyticsIntegration!!!");
		}
	}
	
	static void connect()
	{
		isConnect = true;
	}
}
