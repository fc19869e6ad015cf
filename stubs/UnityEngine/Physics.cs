// Stand-in for the Unity engine's physics, rendering and device components: plain holders of what
// the scripts set (no simulation, no drawing); raycasts test the colliders' bounds; the camera maps
// screen to world by a fixed scale. AndroidJava* stand in for the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	[Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public bool fixedAngle;
		public bool simulated = true;
		public RigidbodyConstraints2D constraints;
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			// Velocity changes at once, in Force mode by one fixed step's worth (force *
			// fixedDeltaTime / mass). Unity instead applies the force at the next physics step and
			// leaves velocity unchanged until then.
			velocity += mode == ForceMode2D.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass);
		}
	}

	/// <summary>A physics material: its values aren't simulated.</summary>
	public class PhysicsMaterial2D : Object { }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual bool Contains(Vector2 p) { return false; }
		internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
		/// <summary>Whether the segment from a to b crosses this collider's bounds.</summary>
		internal bool Crosses(Vector2 a, Vector2 b)
		{
			// Only 65 evenly spaced points of the segment are tested, so a collider narrower than
			// the gap between points can be missed, unlike Unity's exact cast.
			for (int i = 0; i <= 64; i++) if (Contains(a + (b - a) * (i / 64f))) return true;
			return false;
		}
		internal Vector2 Center { get { return (Vector2)transform.position + offset; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfSize { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
		internal override bool Contains(Vector2 p) { var c = Center; var h = HalfSize; return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool Contains(Vector2 p) { return Vector2.Distance(p, Center) <= radius * Math.Abs(transform.lossyScale.x); }
	}

	public class Collision2D
	{
		public Collision2D(Collider2D other) { collider = other; }
		public Collider2D collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
	}
	public class HingeJoint2D : Joint2D { public bool useMotor, useLimits; }

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, 10000f); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			Vector2 dir = direction.magnitude > 0 ? direction / direction.magnitude : Vector2.zero;
			// Length is capped at 10000, and hits are ordered by distance to each collider's
			// center, unlike Unity, whose default distance is infinite and whose hits are ordered
			// by distance to the hit point.
			Vector2 end = origin + dir * Math.Min(distance, 10000f);
			return Engine.AllObjects(typeof(Collider2D), false).Cast<Collider2D>()
				.Where(c => c.Crosses(origin, end))
				.OrderBy(c => Vector2.Distance(origin, c.Center))
				.Select(c => new RaycastHit2D { collider = c }).ToArray();
		}
	}

	public class Collider : Behaviour { }

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal bool Contains2D(Vector2 p)
		{
			Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
			return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>A ray along z (as the 2D camera casts them) hits the box colliders that hold its x/y.</summary>
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			// The ray's direction is ignored and only its origin's x and y are tested, unlike
			// Unity, which casts along the ray.
			return Engine.AllObjects(typeof(BoxCollider), false).Cast<BoxCollider>()
				.Where(b => b.Contains2D(ray.origin))
				.OrderBy(b => b.transform.position.z)
				.Select(b => new RaycastHit { collider = b }).ToArray();
		}
	}

	public class Renderer : Component { public bool enabled = true; public int sortingOrder; public string sortingLayerName = "Default"; }
	public class MeshRenderer : Renderer { }

	public class Animator : Behaviour
	{
		public readonly List<string> played = new List<string>();
		public readonly HashSet<string> triggers = new HashSet<string>();
		public void Play(string stateName) { played.Add(stateName); }
		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public float speed = 1f;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool loop = true;
		public bool isPlaying { get; private set; } = true;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		/// <summary>World units per screen pixel: an orthographic camera of size 5 over 720 pixels.</summary>
		public float orthographicSize = 5f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public static Camera main
		{
			get
			{
				var tagged = GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
				// Any Camera is returned when none is tagged MainCamera, unlike Unity, whose
				// Camera.main is then null.
				return tagged ?? Object.FindObjectOfType<Camera>();
			}
		}
		float UnitsPerPixel { get { return orthographicSize * 2f / pixelHeight; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Object
	{
		public int width, height;
		public byte[] data;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		/// <summary>Keeps the image's bytes; a PNG's size is read from its header.</summary>
		public bool LoadImage(byte[] bytes)
		{
			// Any non-empty bytes count as loaded, and non-PNG data keeps the old size, unlike
			// Unity, which decodes the image and returns false for data it can't read.
			if (bytes == null || bytes.Length == 0) return false;
			data = bytes;
			if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
				height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
			}
			return true;
		}
	}

	public class GUIStyle { }
	public class GUIText : Behaviour { public string text; }
	public static class GUI
	{
		public static void Box(Rect position, string text) { }
		/// <summary>Immediate-mode text field: the host's typed text (Input.inputString) is added to it.</summary>
		public static string TextField(Rect position, string text, GUIStyle style) { return (text ?? "") + Input.inputString; }
	}

	/// <summary>The device: a phone without the apps that the game asks about.</summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public virtual T Call<T>(string methodName, params object[] args)
		{
			switch (methodName)
			{
				case "getFilesDir": return (T)(object)new AndroidJavaObject("java.io.File", Path.Combine(Application.persistentDataPath, "files"));
				case "getPath": Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "files")); return (T)(object)Path.Combine(Application.persistentDataPath, "files");
				case "getPackageManager": return (T)(object)new AndroidJavaObject("android.content.pm.PackageManager");
				case "getLaunchIntentForPackage": return default(T);
			}
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(methodName);
			return default(T);
		}
		public void Call(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Call<T>(methodName, args); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName)
		{
			if (fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("android.app.Activity");
			return default(T);
		}
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
