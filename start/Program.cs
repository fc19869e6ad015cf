using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host that does the engine's part: starts the first scene, runs frames in fixed steps,
/// builds each scene that loads, and reads typed commands (see README).
/// </summary>
public static class Program
{
	const float Step = 0.02f;

	public static int Main(string[] args)
	{
		string data = Arg(args, "--data") ?? Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
		string lang = Arg(args, "--lang") ?? Environment.GetEnvironmentVariable("GAME_LANG") ?? "English";
		// Invariant culture, so numbers in commands and data parse with '.' whatever the host's
		// locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		Engine.Reset(Path.GetFullPath(data));
		// The name is matched ignoring case ("english" works); an unknown name throws before any
		// scene loads.
		Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang, true);
		// Set before the first load, so the first scene is built too.
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadScene(Scenes.First);
		// Half a second of frames runs before the first command is read.
		Engine.Run(0.5f, Step);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with '#' are skipped without an echo.
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			// The rest of the line after the command, and all of it but its last word.
			string rest = line.Trim().Substring(words[0].Length).Trim();
			// For "swipe Menu/Play 40", rest is "Menu/Play 40" and head is "Menu/Play".
			string head = rest.Contains(' ') ? rest.Substring(0, rest.LastIndexOf(' ')).Trim() : rest;
			try
			{
				switch (words[0])
				{
					case "tap":
						var item = Find(rest)?.GetComponent<tk2dUIItem>();
						// A tap that finds nothing still steps one frame.
						if (item == null || !item.Tap()) Console.WriteLine("no active tk2dUIItem at " + rest);
						Engine.Step(Step);
						break;
					case "swipe":
						var area = Find(head)?.GetComponent<tk2dUIItem>();
						if (area == null || !area.Press()) { Console.WriteLine("no active tk2dUIItem at " + head); break; }
						Engine.Step(Step);
						// Only the horizontal offset is given; the pointer moves between press and
						// release, with a frame on each side.
						Input.mousePosition += new Vector3(float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture), 0);
						Engine.Step(Step);
						area.Release();
						Engine.Step(Step);
						break;
					case "touch":
						// Two paths and the contact's phase, parted by commas: a path may hold spaces.
						var parts = rest.Split(',').Select(p => p.Trim()).ToArray();
						var a = Find(parts[0])?.GetComponent<Collider2D>();
						// A line with a single path throws here, and the catch below prints it as
						// an error.
						var b = Find(parts[1])?.GetComponent<Collider2D>();
						if (a == null || b == null) Console.WriteLine("no collider at " + (a == null ? parts[0] : parts[1]));
						else Engine.Trigger(a, b, parts.Length > 2 ? parts[2] : "Enter");
						Engine.Step(Step);
						break;
					case "pause":
						// Any word other than "on" resumes; a missing word throws.
						Engine.Broadcast("OnApplicationPause", words[1] == "on");
						Engine.Step(Step);
						break;
					case "type":
						Input.inputString = rest;
						Engine.Step(Step);
						break;
					case "key":
						Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
						Engine.Step(Step);
						break;
					case "wait":
						Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture), Step);
						break;
					case "scene":
						Console.WriteLine("scene " + Application.loadedLevelName);
						foreach (var root in Engine.Roots()) Print(root.transform, 1);
						break;
					case "quit":
						Engine.Broadcast("OnApplicationQuit");
						// Only this command broadcasts OnApplicationQuit; end of input leaves
						// without it.
						return 0;
					default:
						Console.WriteLine("commands: tap PATH | swipe PATH DX | touch PATH, PATH[, Enter|Stay|Exit] | pause on|off | type TEXT | key NAME | wait SECONDS | scene | quit");
						break;
				}
			}
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			// Checked after every command, failed ones included.
			if (Application.quitRequested) return 0;
		}
		return 0;
	}

	static string Arg(string[] args, string name)
	{
		int i = Array.IndexOf(args, name);
		// A flag given last, with no value after it, counts as absent.
		return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
	}

	/// <summary>The active object at the path; a step NAME[N] is the N-th child of that name.</summary>
	static GameObject Find(string path)
	{
		// Without an index the engine's own lookup is used; with one, the path is walked from the
		// scene roots.
		if (!path.Contains("[")) return GameObject.Find(path);
		Transform t = null;
		foreach (var step in path.Trim('/').Split('/'))
		{
			// n counts from 1: Button[2] is the second child named Button. A step that starts with
			// '[' is taken whole as a name.
			int open = step.LastIndexOf('['), n = 1;
			if (open > 0 && step.EndsWith("]")) n = int.Parse(step.Substring(open + 1, step.Length - open - 2));
			string name = open > 0 && step.EndsWith("]") ? step.Substring(0, open) : step;
			var children = t == null ? Engine.Roots().Select(r => r.transform) : t.Cast<Transform>();
			t = children.Where(c => c.name == name).Skip(n - 1).FirstOrDefault();
			if (t == null) return null;
		}
		// The walk passes through inactive parents, but an object inactive in the hierarchy gives
		// null.
		return t.gameObject.activeInHierarchy ? t.gameObject : null;
	}

	static void Print(Transform t, int depth)
	{
		var go = t.gameObject;
		// An object of this name is left out together with its whole subtree.
		if (go.name == "(prefab assets)") return;
		string scripts = string.Join(", ", go.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name));
		var text = go.GetComponent<tk2dTextMesh>();
		var anim = go.GetComponent<SkeletonAnimation>();
		Console.WriteLine(new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " [inactive]") + (scripts.Length > 0 ? " : " + scripts : "")
			+ (text != null && text.text.Length > 0 ? " \"" + text.text + "\"" : "")
			+ (anim != null && !string.IsNullOrEmpty(anim.AnimationName) ? " (" + anim.AnimationName + ")" : ""));
		foreach (Transform child in t) Print(child, depth + 1);
	}
}
