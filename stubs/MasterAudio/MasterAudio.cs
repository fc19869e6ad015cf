// Stand-in for DarkTonic MasterAudio: no sound is played; it keeps the custom events that exist and
// every event received (in order), and prints each (music: one received by the playlist's object);
// the playlist is kept across scenes, once.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		public enum CustomEventReceiveMode { Always, WhenDistanceLessThan, WhenDistanceMoreThan, Never, OnSameGameObject, OnChildGameObject, OnParentGameObject }
		public enum EventReceiveFilter { All, Closest, Random }

		/// <summary>The custom events that exist now.</summary>
		public static readonly HashSet<string> customEvents = new HashSet<string>();
		/// <summary>Every event that an EventSounds received, in order.</summary>
		public static readonly List<string> receivedEvents = new List<string>();

		public static void CreateCustomEvent(string customEventName, CustomEventReceiveMode eventReceiveMode, float distanceThreshold,
			EventReceiveFilter receiveFilter, int filterModeQty, string categoryName = "", bool isTemporary = false, bool errorOnDuplicate = true)
		{
			if (!customEvents.Add(customEventName) && errorOnDuplicate) Debug.LogError("Custom event '" + customEventName + "' already exists.");
		}
		public static void DeleteCustomEvent(string customEventName) { customEvents.Remove(customEventName); }
		public static void StopAllOfSound(string sType) { Debug.Log("[sound] stop " + sType); }
	}

	public class EventSounds : MonoBehaviour
	{
		/// <summary>The events this object received, in order.</summary>
		public readonly List<string> received = new List<string>();
		public void ReceiveEvent(string customEventName, Vector3 originPoint)
		{
			received.Add(customEventName);
			MasterAudio.receivedEvents.Add(customEventName);
			Debug.Log((GetComponent<PlaylistController>() != null ? "[music] " : "[sound] ") + customEventName);
		}
	}

	/// <summary>The music playlist; it is kept across scene loads, and one that comes with a later scene is removed.</summary>
	public class PlaylistController : MonoBehaviour
	{
		static PlaylistController kept;
		bool ready;
		void Awake()
		{
			if (transform.parent != null) return;
			if (kept != null && kept != this) { gameObject.SetActive(false); Destroy(gameObject); return; }
			kept = this;
			DontDestroyOnLoad(gameObject);
		}
		void Start() { ready = true; }
		public bool ControllerIsReady { get { return ready; } }
	}
}
