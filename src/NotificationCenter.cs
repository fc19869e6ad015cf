using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's event bus: callbacks are kept under an event name, and a post reaches every callback
/// under that name. The instance is made on first use, so static initializers may use it.
/// </summary>
public class NotificationCenter {
	public delegate void callback(Object sender);

	private static NotificationCenter instance;
	private Dictionary<string, List<callback>> callbacks = new Dictionary<string, List<callback>>();

	public static NotificationCenter getI {
		get {
			if (instance == null)
				instance = new NotificationCenter();
			return instance;
		}
	}

	public void addCallback(string eventName, callback callback_in) {
		List<callback> list;
		if (!callbacks.TryGetValue(eventName, out list)) {
			list = new List<callback>();
			callbacks[eventName] = list;
		}
		list.Add(callback_in);
	}

	// Removing a callback that was never added does nothing.
	public void removeCallback(string eventName, callback callback_in) {
		List<callback> list;
		if (callbacks.TryGetValue(eventName, out list))
			list.Remove(callback_in);
	}

	/// <summary>
	/// Posts at once, or after the delay that the scene's LevelEventsManager gives the event (a
	/// DelayedNotification on its own object posts it then).
	/// </summary>
	public void postNotification(string eventName, Object sender) {
		LevelEventsManager eventsManager = Object.FindObjectOfType<LevelEventsManager>();
		float delay = eventsManager != null ? eventsManager.getDelayForEvent(eventName) : 0;
		if (delay > 0) {
			GameObject delayed = new GameObject("DelayedNotification_" + eventName);
			delayed.AddComponent<DelayedNotification>().configurate(delay, eventName, sender);
		} else {
			postNotificationWithoutDelay(eventName, sender);
		}
	}

	// The callbacks are called from a copy, so one may add or remove callbacks while it runs; a
	// callback removed during the post is not called after its removal.
	public void postNotificationWithoutDelay(string eventName, Object sender) {
		List<callback> list;
		if (!callbacks.TryGetValue(eventName, out list))
			return;
		foreach (callback callback_in in list.ToArray())
			if (list.Contains(callback_in))
				callback_in(sender);
	}
}
