// Stand-in for the Unity engine's player loop (not a Unity type): keeps the scene's objects, calls
// the scripts' messages frame by frame, runs coroutines and Invoke, destroys at the end of the frame,
// loads scenes, and delivers contacts. The host program and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class Invocation { public string method; public float due; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingScene;
		static int pendingFrame;
		static AsyncOperation pendingOperation;

		/// <summary>Builds a scene's objects when it is loaded (set by the host or a test).</summary>
		public static Action<string> SceneBuilder;
		/// <summary>The folder that Resources.Load reads (resources/ of the project by default).</summary>
		public static string ResourcesPath = FindResources();
		public static int frameCount { get; private set; }

		static string FindResources()
		{
			string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
			if (!string.IsNullOrEmpty(env)) return env;
			for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
					return Path.Combine(d.FullName, "resources");
			return Path.Combine(AppContext.BaseDirectory, "resources");
		}

		/// <summary>Forgets every object, static clock and setting: a fresh start of the engine.</summary>
		public static void Reset(string dataPath)
		{
			foreach (var go in objects.ToArray()) go.destroyed = true;
			objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); timedDestroys.Clear(); nextFrame.Clear();
			pendingScene = null; pendingOperation = null; frameCount = 0;
			Time.Reset();
			Input.Reset();
			Application.Reset(dataPath);
			PlayerPrefs.Load();
			Prefabs.Clear();
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Track(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }
		internal static IEnumerable<GameObject> AllGameObjects() { return objects.Where(g => !g.destroyed).ToArray(); }
		public static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(g => g.transform.parentT == null); }
		internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
		{
			foreach (var go in AllGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
			}
		}

		// ---- messages -------------------------------------------------------------------------

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			if (methods.TryGetValue(key, out var found)) return found;
			MethodInfo m = null;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[key] = m;
		}

		/// <summary>Calls the named message on a script if it has it; true when it did.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg)
		{
			var m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1) ?? (arg != null ? FindMethod(mb.GetType(), name, 0) : null);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			Track(mb);
			if (mb.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			Track(mb);
			if (!mb.awake) { mb.awake = true; Call(mb, "Awake", null); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (var t in ActiveSubtree(go.transform, true).ToArray())
			{
				foreach (var mb in t.go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.destroyed) continue;
					if (active) Wake(mb);
					else
					{
						foreach (var co in mb.coroutines.ToArray()) co.Stop();
						if (mb.awake && mb.enabled) Call(mb, "OnDisable", null);
					}
				}
			}
		}

		static IEnumerable<Transform> ActiveSubtree(Transform t, bool root)
		{
			if (!root && !t.go.activeSelfFlag) yield break;
			yield return t;
			foreach (var c in t.children.ToArray())
				foreach (var d in ActiveSubtree(c, false)) yield return d;
		}

		static IEnumerable<Transform> Subtree(Transform t)
		{
			yield return t;
			foreach (var c in t.children.ToArray())
				foreach (var d in Subtree(c)) yield return d;
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return behaviours.ToArray().Where(mb => !mb.destroyed && mb.awake && mb.enabled && mb.gameObject.activeInHierarchy);
		}

		/// <summary>Sends a message (OnApplicationPause, OnApplicationQuit, ...) to every running script.</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (var mb in Running()) Call(mb, message, arg);
		}

		// ---- the frame ------------------------------------------------------------------------

		static List<Action> nextFrame = new List<Action>();

		/// <summary>Runs an action at the start of the next frame (as an outside SDK calls back later).</summary>
		public static void NextFrame(Action action) { nextFrame.Add(action); }

		/// <summary>Runs one frame of dt real seconds.</summary>
		public static void Step(float dt = 0.02f)
		{
			Time.Advance(dt);
			var due = nextFrame;
			nextFrame = new List<Action>();
			foreach (var action in due) action();
			RunStarts();
			// FixedUpdate runs once per Step whatever dt is, unlike Unity, which runs it once per
			// fixed timestep and so may call it zero or several times in one frame.
			if (Time.timeScale > 0) foreach (var mb in Running()) if (mb.started) Call(mb, "FixedUpdate", null);
			if (Time.timeScale > 0) MoveBodies();
			RunStarts();
			foreach (var mb in Running()) if (mb.started) Call(mb, "Update", null);
			RunCoroutines();
			RunInvokes();
			foreach (var mb in Running()) if (mb.started) Call(mb, "LateUpdate", null);
			foreach (var td in timedDestroys.Where(p => p.Key <= Time.time).ToArray())
			{
				timedDestroys.Remove(td);
				Object.Destroy(td.Value);
			}
			FlushDestroys();
			Input.EndFrame();
			frameCount++;
			if (pendingScene != null && frameCount > pendingFrame) LoadPending();
		}

		/// <summary>
		/// The only motion simulated (no gravity, no collisions): a kinematic or weightless body
		/// moves at its velocity, and a body hinged to a body inside it (a platform and its "colliders") is
		/// pulled along at that body's velocity.
		/// </summary>
		static void MoveBodies()
		{
			foreach (var root in Roots().ToArray())
				foreach (var body in root.GetComponentsInChildren<Rigidbody2D>())
				{
					if (MovesItself(body)) body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
					var joint = body.GetComponent<HingeJoint2D>();
					var pulling = joint == null ? null : joint.connectedBody;
					if (pulling == null || !joint.enabled || body.isKinematic || !pulling.transform.IsChildOf(joint.transform)) continue;
					var step = (Vector3)(pulling.velocity * Time.deltaTime);
					body.transform.position += step;
					// An inner body that moves itself has moved already.
					if (MovesItself(pulling)) pulling.transform.position -= step;
				}
		}

		static bool MovesItself(Rigidbody2D body) { return (body.isKinematic || body.gravityScale == 0) && body.simulated && body.velocity != Vector2.zero; }

		/// <summary>Runs frames for the given seconds of real time.</summary>
		public static void Run(float seconds, float dt = 0.02f)
		{
			for (float t = 0; t < seconds - 1e-6f; t += dt) Step(dt);
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var pending = Running().Where(mb => !mb.started).ToArray();
				if (pending.Length == 0) return;
				foreach (var mb in pending)
				{
					if (mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
					mb.started = true;
					Call(mb, "Start", null);
				}
			}
		}

		static void RunInvokes()
		{
			foreach (var mb in behaviours.ToArray())
			{
				if (mb.destroyed) continue;
				foreach (var inv in mb.invokes.ToArray())
				{
					if (inv.due > Time.time || !mb.invokes.Contains(inv)) continue;
					mb.invokes.Remove(inv);
					var m = FindMethod(mb.GetType(), inv.method, 0);
					if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
					try { m.Invoke(mb, null); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
			}
		}

		// ---- coroutines -----------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = routine, methodName = name };
			co.stack.Push(routine);
			mb.coroutines.Add(co);
			Track(mb);
			Advance(co);
			return co;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitingFor;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is Coroutine inner) return inner.done;
			if (w is AsyncOperation op) return op.isDone;
			if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
			// Any other yielded value, such as WaitForEndOfFrame or WaitForFixedUpdate, resumes on
			// the next frame's coroutine pass, after Update. In Unity these resume at the end of
			// the frame and after FixedUpdate.
			return true;
		}

		static void RunCoroutines()
		{
			foreach (var mb in behaviours.ToArray())
				foreach (var co in mb.coroutines.ToArray())
				{
					if (co.done || mb.destroyed) continue;
					if (co.startedFrame == frameCount) continue;
					if (Ready(co)) Advance(co);
				}
		}

		static void Advance(Coroutine co)
		{
			co.startedFrame = frameCount;
			while (!co.done && co.stack.Count > 0)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitingFor = y;
				if (y is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
				return;
			}
			if (!co.done) co.Stop();
		}

		// ---- destroying -----------------------------------------------------------------------

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
		internal static void DestroyLater(Object o, float t) { timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, o)); }

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				var o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (!o.destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) ActivationChanged(go, false);
				var tree = Subtree(go.transform).Reverse().ToArray();
				// Every OnDestroy runs while the whole tree can still be looked into; then it goes.
				foreach (var t in tree)
					foreach (var c in t.go.components.ToArray()) DestroyComponent(c, false);
				foreach (var t in tree)
				{
					foreach (var c in t.go.components) c.destroyed = true;
					t.go.destroyed = true;
					objects.Remove(t.go);
				}
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
			}
			else if (o is Transform tr) DestroyNow(tr.gameObject);
			else if (o is Component c) DestroyComponent(c, true);
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c, bool alone)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && !mb.destroying)
			{
				mb.destroying = true;
				foreach (var co in mb.coroutines.ToArray()) co.Stop();
				mb.invokes.Clear();
				if (alone && mb.awake && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable", null);
				if (mb.awake) Call(mb, "OnDestroy", null);
				behaviours.Remove(mb);
			}
			if (!alone) return;
			c.destroyed = true;
			c.go.components.Remove(c);
		}

		// ---- scenes ---------------------------------------------------------------------------

		/// <summary>A scene load happens at the end of this frame, or of the next one when it is asynchronous.</summary>
		internal static AsyncOperation RequestScene(string name, bool async)
		{
			pendingScene = name;
			pendingFrame = async ? frameCount + 1 : frameCount;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		/// <summary>Loads a scene at once: the objects not kept by DontDestroyOnLoad go, the scene is built.</summary>
		public static void LoadScene(string name)
		{
			var op = pendingOperation;
			pendingScene = null; pendingOperation = null;
			foreach (var go in Roots().Where(g => !g.dontDestroy).ToArray()) DestroyNow(go);
			Application.loadedLevelNameValue = name;
			Debug.Log("[scene] " + name);
			SceneBuilder?.Invoke(name);
			if (op != null) op.isDone = true;
			// In this stub only scripts kept by DontDestroyOnLoad hear OnLevelWasLoaded, and the
			// level is always 0. Unity sends the loaded scene's build index.
			foreach (var mb in Running().Where(m => m.gameObject.dontDestroy || m.transform.root.gameObject.dontDestroy))
				Call(mb, "OnLevelWasLoaded", 0);
		}

		static void LoadPending() { LoadScene(pendingScene); }

		// ---- contacts -------------------------------------------------------------------------

		/// <summary>Delivers a trigger contact between two colliders ("Enter", "Stay" or "Exit").</summary>
		public static void Trigger(Collider2D a, Collider2D b, string phase = "Enter")
		{
			// A switched-off collider touches nothing new.
			if (phase != "Exit" && !(Touchable(a) && Touchable(b))) return;
			// No physics step produces contacts here, so trigger messages reach scripts only when
			// the host or a test calls Trigger. Unity's physics detects them by itself.
			foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed && mb.enabled && mb.awake) Call(mb, "OnTrigger" + phase + "2D", b);
			foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed && mb.enabled && mb.awake) Call(mb, "OnTrigger" + phase + "2D", a);
		}

		static bool Touchable(Collider2D c) { return c.enabled && c.gameObject.activeInHierarchy; }

		/// <summary>Delivers a collision between two colliders.</summary>
		public static void Collide(Collider2D a, Collider2D b, string phase = "Enter")
		{
			// Collide is likewise the only source of collision messages. It checks neither
			// collider's enabled state nor activity, unlike Trigger.
			foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed && mb.enabled && mb.awake) Call(mb, "OnCollision" + phase + "2D", new Collision2D(b));
			foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed && mb.enabled && mb.awake) Call(mb, "OnCollision" + phase + "2D", new Collision2D(a));
		}

		// ---- Instantiate ----------------------------------------------------------------------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CloneAsset(original);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CopyTree(source, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			bool active = copy.activeInHierarchy;
			if (active) ActivationChanged(copy, true);
			return original is GameObject ? (Object)copy : (Object)map[original];
		}

		static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			foreach (var f in Fields(original.GetType(), typeof(Object))) f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name);
			map[source] = copy;
			copy.tag = source.tag; copy.layer = source.layer;
			copy.activeSelfFlag = source.activeSelfFlag;
			var st = source.transform; var ct = copy.transform;
			map[st] = ct;
			ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
			foreach (var c in source.components.Skip(1))
			{
				if (c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
				map[c] = cc;
			}
			foreach (var child in st.children)
			{
				var cchild = CopyTree(child.go, map);
				cchild.transform.parentT = ct;
				ct.children.Add(cchild.transform);
			}
			foreach (var c in copy.components.OfType<MonoBehaviour>()) Track(c);
			return copy;
		}

		/// <summary>As the engine's serializer does, a new component's serialized text, arrays, lists and
		/// plain serializable objects start empty rather than null.</summary>
		internal static void InitSerialized(object c)
		{
			foreach (var f in Fields(c.GetType(), null))
			{
				if (f.GetValue(c) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (!typeof(Object).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null && t.Assembly == typeof(Engine).Assembly)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		static IEnumerable<FieldInfo> Fields(Type type, Type stop)
		{
			for (var t = type; t != null && t != stop && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true)
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType))
						yield return f;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in Fields(from.GetType(), null)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (v is Array arr)
			{
				var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (v.GetType().IsDefined(typeof(SerializableAttribute), false) && !v.GetType().IsValueType && v.GetType().GetConstructor(Type.EmptyTypes) != null)
			{
				var copy = Activator.CreateInstance(v.GetType());
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
