// Stand-in for the Unity engine's runtime services: Time, Application, Debug, PlayerPrefs, Resources,
// TextAsset, JsonUtility, WWW, Input, Screen, Cursor, and the attributes and enums that scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float timeScaleValue = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return timeScaleValue; } set { timeScaleValue = Math.Max(0f, value); } }
		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScaleValue;
			fixedDeltaTime = deltaTime;
			time += deltaTime;
		}
		internal static void Reset() { time = 0; deltaTime = 0; timeScaleValue = 1f; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = Hugarian
	}

	public static class Application
	{
		internal static string loadedLevelNameValue = "";
		public static string loadedLevelName { get { return loadedLevelNameValue; } }
		public static string persistentDataPath { get; private set; } = Path.Combine(Path.GetTempPath(), "game-data");
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static bool quitRequested { get; private set; }
		/// <summary>Every URL that the game opened, in order.</summary>
		public static readonly List<string> openedURLs = new List<string>();

		internal static void Reset(string dataPath)
		{
			persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);
			loadedLevelNameValue = "";
			quitRequested = false;
			openedURLs.Clear();
		}

		public static void LoadLevel(string name) { Engine.RequestScene(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestScene(name, true); }
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("[url] " + url); }
		public static void Quit() { quitRequested = true; Debug.Log("[quit]"); }
	}

	public static class Debug
	{
		/// <summary>Every line logged, in order (the console gets them too).</summary>
		public static readonly List<string> lines = new List<string>();
		public static bool echo = true;
		static void Write(string line) { lines.Add(line); if (echo) Console.WriteLine(line); }
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception e) { Write("Exception: " + e); }
	}

	/// <summary>Kept in a file of the data folder, so that the values survive a restart.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		internal static void Load()
		{
			values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}
		public static void Save() { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; Save(); }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset() : this("") { }
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
		public override string ToString() { return content; }
	}

	public static class Resources
	{
		/// <summary>resources/PATH with its last extension dropped: a text file gives a TextAsset,
		/// a prefab file (.prefab) its object tree (kept outside the scene, under an inactive holder, so
		/// that its scripts don't run), a .physicsMaterial2D file a blank physics material, an image a Texture2D.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
			if (file == null) return null;
			if (file.EndsWith(".prefab", StringComparison.Ordinal))
			{
				var prefab = Prefabs.Load(file);
				if (type.IsInstanceOfType(prefab)) return prefab;
				return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
			}
			if (file.EndsWith(".physicsMaterial2D", StringComparison.Ordinal)) return new PhysicsMaterial2D { name = name };
			if (type == typeof(Texture2D)) { var texture = new Texture2D(1, 1) { name = name }; texture.LoadImage(File.ReadAllBytes(file)); return texture; }
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(File.ReadAllText(file)) { name = name };
		}
		/// <summary>Every object of the type, inactive ones and loaded prefabs (after the scene's) included.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.AllObjects(typeof(T), true).Cast<T>()
				.OrderBy(o => (o as Component)?.transform.root.gameObject.name == "(prefab assets)" ? 1 : 0).ToArray();
		}
	}

	/// <summary>Reads and writes the public and [SerializeField] fields, as the engine's does.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON must not be empty");
			using var doc = JsonDocument.Parse(json);
			return Read(doc.RootElement, type);
		}
		static object Read(JsonElement e, Type type)
		{
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
			if (type.IsPrimitive || type.IsEnum || type == typeof(decimal)) return e.Deserialize(type, options);
			if (type.IsArray)
			{
				var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().ToArray() : new JsonElement[0];
				var arr = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(Read(items[i], type.GetElementType()), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(type);
				if (e.ValueKind == JsonValueKind.Array)
					foreach (var item in e.EnumerateArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
				return list;
			}
			var obj = Activator.CreateInstance(type);
			if (e.ValueKind != JsonValueKind.Object) return obj;
			foreach (var f in SerializedFields(type))
				if (e.TryGetProperty(f.Name, out var v) && v.ValueKind != JsonValueKind.Null) f.SetValue(obj, Read(v, f.FieldType));
			return obj;
		}
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var dict = new Dictionary<string, object>();
			foreach (var f in SerializedFields(obj.GetType())) dict[f.Name] = f.GetValue(obj);
			return JsonSerializer.Serialize(dict, new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
		}
	}

	/// <summary>Reads file:// addresses and http(s):// ones on this machine (loopback) at once; nothing
	/// here reaches the internet, so any other address ends with an error, as offline.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		public string url { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return false; } }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else if (IsLocal(url)) bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
				else error = "Cannot resolve destination host";
			}
			catch (Exception e) { error = e.Message; }
		}
		static bool IsLocal(string url)
		{
			return Uri.TryCreate(url, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https") && u.IsLoopback;
		}
		public void Dispose() { }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

	/// <summary>Mouse, touch and keys as the host sets them for the next frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>(), buttonsHeld = new HashSet<int>();
		public static Vector3 mousePosition { get; set; }
		public static string inputString { get; set; } = "";
		public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		public static void MouseDown(Vector3 at, int button = 0) { mousePosition = at; buttonsDown.Add(button); buttonsHeld.Add(button); }
		public static void MouseUp(Vector3 at, int button = 0) { mousePosition = at; buttonsUp.Add(button); buttonsHeld.Remove(button); }
		internal static void EndFrame() { keysDown.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); inputString = ""; }
		internal static void Reset() { EndFrame(); buttonsHeld.Clear(); mousePosition = Vector3.zero; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
	}

	public static class Cursor { public static bool visible { get; set; } = true; }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type type) { this.type = type; } }
}
