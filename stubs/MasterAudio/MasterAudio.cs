// Stand-in for DarkTonic MasterAudio: no sound is played; it keeps the custom events that exist,
// every event received (in order), the sounds that were stopped, and whether the playlist is ready.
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
		/// <summary>Every sound group that was stopped, in order.</summary>
		public static readonly List<string> stoppedSounds = new List<string>();
		public static bool MixerMuted { get; set; }
		public static bool PlaylistsMuted { get; set; }

		public static void CreateCustomEvent(string customEventName, CustomEventReceiveMode eventReceiveMode, float distanceThreshold,
			EventReceiveFilter receiveFilter, int filterModeQty, string categoryName = "", bool isTemporary = false, bool errorOnDuplicate = true)
		{
			if (!customEvents.Add(customEventName) && errorOnDuplicate) Debug.LogError("Custom event '" + customEventName + "' already exists.");
		}
		public static void DeleteCustomEvent(string customEventName) { customEvents.Remove(customEventName); }
		public static void StopAllOfSound(string sType) { stoppedSounds.Add(sType); }
	}

	public class EventSounds : MonoBehaviour
	{
		/// <summary>The events this object received, in order.</summary>
		public readonly List<string> received = new List<string>();
		public void ReceiveEvent(string customEventName, Vector3 originPoint)
		{
			received.Add(customEventName);
			MasterAudio.receivedEvents.Add(customEventName);
		}
	}

	/// <summary>The music playlist; it is kept across scene loads.</summary>
	public class PlaylistController : MonoBehaviour
	{
		public bool isMuted;
		bool ready;
		void Awake() { if (transform.parent == null) DontDestroyOnLoad(gameObject); }
		void Start() { ready = true; }
		public bool ControllerIsReady { get { return ready; } }
	}
}
