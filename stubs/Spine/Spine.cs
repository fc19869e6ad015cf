// Stand-in for the Spine runtime (spine-csharp, namespace Spine). The art is missing, so a skeleton
// is blank: it has every animation, slot and skin that is asked for by name, and keeps what is set
// on them. Every animation lasts Animation.DefaultDuration seconds; the events keyed in it are the
// placeholder data of resources/spine_events.txt. AnimationState plays animations
// per track and raises Start, Event, Complete (each time an animation reaches its end) and End
// (when it is replaced or cleared; a finished animation that doesn't loop is cleared on the next update).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
	public class ExposedList<T> : IEnumerable<T>
	{
		internal readonly List<T> items = new List<T>();
		public int Count { get { return items.Count; } }
		public T this[int index] { get { return items[index]; } set { items[index] = value; } }
		public void Add(T item) { items.Add(item); }
		public void Clear() { items.Clear(); }
		public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
	}

	public class EventData
	{
		internal string name;
		public EventData(string name) { this.name = name; }
		public string Name { get { return name; } }
		public string String { get; set; }
		public override string ToString() { return name; }
	}

	public class Event
	{
		public Event(float time, EventData data) { Time = time; Data = data; String = data.String; }
		public EventData Data { get; private set; }
		public float Time { get; private set; }
		public string String { get; set; }
		public override string ToString() { return Data.Name; }
	}

	public class Animation
	{
		/// <summary>How long every blank animation lasts, in seconds.</summary>
		public const float DefaultDuration = 1f;
		public Animation(string name, float duration) { Name = name; Duration = duration; }
		public string Name { get; private set; }
		public float Duration { get; set; }
		/// <summary>Events keyed at a time in this animation (none unless the data gives some).</summary>
		public readonly List<Event> Events = new List<Event>();
		/// <summary>Poses the skeleton at time; collects the events between lastTime and time.</summary>
		public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events)
		{
			if (loop && Duration > 0) { time %= Duration; if (lastTime > 0) lastTime %= Duration; }
			skeleton.poseTime = time;
			skeleton.posedAnimation = Name;
			if (events != null)
				foreach (var e in Events) if (e.Time > lastTime && e.Time <= time) events.Add(e);
		}
	}

	/// <summary>The events keyed in the (missing) animations, from resources/spine_events.txt: one
	/// "ANIMATION: EVENT, EVENT" a line, '*' in a name matching any text; they fire at the middle of
	/// the animation.</summary>
	static class KeyedEvents
	{
		static List<KeyValuePair<System.Text.RegularExpressions.Regex, string[]>> table;
		static string loadedFrom;

		public static IEnumerable<string> For(string animation)
		{
			string file = System.IO.Path.Combine(UnityEngine.Engine.ResourcesPath, "spine_events.txt");
			if (table == null || loadedFrom != file)
			{
				loadedFrom = file;
				table = new List<KeyValuePair<System.Text.RegularExpressions.Regex, string[]>>();
				if (System.IO.File.Exists(file))
					foreach (var line in System.IO.File.ReadAllLines(file))
					{
						int colon = line.IndexOf(':');
						if (line.StartsWith("#") || colon < 0) continue;
						var pattern = "^" + System.Text.RegularExpressions.Regex.Escape(line.Substring(0, colon).Trim()).Replace("\\*", ".*") + "$";
						var names = line.Substring(colon + 1).Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToArray();
						table.Add(new KeyValuePair<System.Text.RegularExpressions.Regex, string[]>(new System.Text.RegularExpressions.Regex(pattern), names));
					}
			}
			return table.Where(p => p.Key.IsMatch(animation)).SelectMany(p => p.Value);
		}
	}

	public class SlotData
	{
		public SlotData(string name) { Name = name; }
		public string Name { get; private set; }
		public string AttachmentName { get; set; }
	}

	public class Slot
	{
		public Slot(SlotData data) { Data = data; }
		public SlotData Data { get; private set; }
		public float R = 1, G = 1, B = 1, A = 1;
		public string Attachment { get; set; }
	}

	public class Skin
	{
		internal string name;
		public Skin(string name) { this.name = name; }
		public string Name { get { return name; } }
		public override string ToString() { return name; }
	}

	public class SkeletonData
	{
		public string Name { get; set; }
		internal ExposedList<Skin> skins = new ExposedList<Skin>();
		internal ExposedList<SlotData> slots = new ExposedList<SlotData>();
		internal readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
		readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();

		public SkeletonData(string name) { Name = name; skins.Add(new Skin("default")); }
		public ExposedList<SlotData> Slots { get { return slots; } }
		public Skin DefaultSkin { get { return skins[0]; } }

		public Animation FindAnimation(string name)
		{
			// Null gives null here; spine-csharp throws ArgumentNullException for a null name.
			if (string.IsNullOrEmpty(name)) return null;
			if (!animations.TryGetValue(name, out var a))
			{
				// An unknown name makes a blank animation here; spine-csharp's FindAnimation
				// returns null.
				animations[name] = a = new Animation(name, Animation.DefaultDuration);
				foreach (var eventName in KeyedEvents.For(name)) a.Events.Add(new Event(a.Duration / 2, FindEvent(eventName)));
			}
			return a;
		}
		public SlotData FindSlot(string name)
		{
			var s = slots.FirstOrDefault(x => x.Name == name);
			// An unknown name adds a slot here; spine-csharp returns null.
			if (s == null) slots.Add(s = new SlotData(name));
			return s;
		}
		public Skin FindSkin(string name)
		{
			var s = skins.FirstOrDefault(x => x.name == name);
			// An unknown name adds a skin here; spine-csharp returns null.
			if (s == null) skins.Add(s = new Skin(name));
			return s;
		}
		public EventData FindEvent(string name)
		{
			// An unknown name adds the event here; spine-csharp returns null.
			if (!events.TryGetValue(name, out var e)) events[name] = e = new EventData(name);
			return e;
		}
	}

	public class Skeleton
	{
		internal SkeletonData data;
		internal bool flipX;
		internal float poseTime;
		internal string posedAnimation;
		Skin skin;
		readonly ExposedList<Slot> slots = new ExposedList<Slot>();

		public Skeleton(SkeletonData data)
		{
			this.data = data;
			foreach (var sd in data.Slots) slots.Add(new Slot(sd));
			skin = data.DefaultSkin;
		}
		public SkeletonData Data { get { return data; } }
		public bool FlipX { get { return flipX; } set { flipX = value; } }
		public float R = 1, G = 1, B = 1, A = 1;
		public float Time { get; private set; }
		public ExposedList<Slot> Slots { get { return slots; } }
		public Skin Skin { get { return skin; } set { skin = value; } }
		public void SetSkin(string skinName) { skin = data.FindSkin(skinName); }
		public Slot FindSlot(string slotName)
		{
			var slot = slots.FirstOrDefault(s => s.Data.Name == slotName);
			// An unknown name adds a slot to this skeleton and to its data; spine-csharp returns
			// null.
			if (slot == null) slots.Add(slot = new Slot(data.FindSlot(slotName)));
			return slot;
		}
		public void SetToSetupPose() { foreach (var s in slots) s.Attachment = s.Data.AttachmentName; }
		public void Update(float delta) { Time += delta; }
		/// <summary>
		/// Does nothing here; spine-csharp computes each bone's world transform.
		/// </summary>
		public void UpdateWorldTransform() { }
	}

	public class AnimationStateData
	{
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
		public SkeletonData SkeletonData { get; private set; }
	}

	public class TrackEntry
	{
		internal TrackEntry next;
		internal float lastTime;
		internal int completions;
		public TrackEntry(Animation animation, bool loop, float delay) { Animation = animation; Loop = loop; Delay = delay; }
		public Animation Animation { get; private set; }
		public bool Loop { get; set; }
		public float Delay { get; set; }
		public float Time { get; set; }
		public float TimeScale { get; set; } = 1f;
		public override string ToString() { return Animation.Name; }
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData data) { Data = data; }
		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; } = 1f;

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index) tracks.Add(null);
			var old = tracks[index];
			tracks[index] = entry;
			if (old != null && End != null) End(this, index);
			if (entry != null && Start != null && tracks[index] == entry) Start(this, index);
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			// Never throws for an unknown name, since FindAnimation makes one; spine-csharp throws
			// ArgumentException.
			return SetAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop);
		}
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			var entry = new TrackEntry(animation, loop, 0);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = new TrackEntry(Data.SkeletonData.FindAnimation(animationName), loop, delay);
			var last = GetCurrent(trackIndex);
			if (last == null) { SetCurrent(trackIndex, entry); return entry; }
			while (last.next != null) last = last.next;
			if (delay <= 0) entry.Delay = Math.Max(0f, last.Animation.Duration + delay);
			last.next = entry;
			return entry;
		}

		public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); }
		public void ClearTrack(int trackIndex) { if (GetCurrent(trackIndex) != null) SetCurrent(trackIndex, null); }

		/// <summary>Raises a named event on a track, as an event keyed in the animation would.</summary>
		public void FireEvent(int trackIndex, string eventName)
		{
			if (Event != null) Event(this, trackIndex, new Event(GetCurrent(trackIndex) == null ? 0 : GetCurrent(trackIndex).Time, Data.SkeletonData.FindEvent(eventName)));
		}

		/// <summary>Moves every track on by delta seconds, raising the events it passes.</summary>
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				var entry = tracks[i];
				if (entry == null) continue;
				// As the runtime does, a finished animation that loops not and has nothing queued
				// is cleared on the next update (End fires).
				if (!entry.Loop && entry.next == null && entry.Time >= entry.Animation.Duration) { ClearTrack(i); continue; }
				float d = delta * TimeScale * entry.TimeScale;
				entry.lastTime = entry.Time;
				entry.Time += d;
				float duration = entry.Animation.Duration;
				foreach (var e in entry.Animation.Events)
				{
					float last = entry.lastTime, now = entry.Time;
					if (entry.Loop && duration > 0) { float baseT = (float)Math.Floor(last / duration) * duration; last -= baseT; now -= baseT; }
					if (e.Time > last && e.Time <= now && Event != null) Event(this, i, e);
				}
				if (tracks[i] != entry) continue;
				if (duration > 0)
				{
					int reached = (int)Math.Floor(entry.Time / duration);
					if (!entry.Loop) reached = Math.Min(reached, 1);
					while (entry.completions < reached && tracks[i] == entry)
					{
						entry.completions++;
						if (Complete != null) Complete(this, i, entry.completions);
					}
				}
				if (tracks[i] == entry && entry.next != null && entry.Time >= entry.next.Delay)
				{
					var next = entry.next;
					next.Time = entry.Time - next.Delay;
					next.Delay = 0;
					SetCurrent(i, next);
				}
			}
		}

		public void Apply(Skeleton skeleton)
		{
			foreach (var entry in tracks)
				if (entry != null) entry.Animation.Apply(skeleton, entry.lastTime, entry.Time, entry.Loop, null);
		}
	}
}
