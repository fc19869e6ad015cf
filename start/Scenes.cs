using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part of a scene load: builds the scene's entry objects from start/scenes/NAME.scene
/// (level scenes from level.scene; the format is the prefab format of stubs/UnityEngine/Prefabs.cs),
/// gives each unset inspector reference of the game's scripts a blank object of its type, then
/// activates the scene so that its scripts wake.
/// </summary>
public static class Scenes
{
	public const string First = "loading";
	static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "scenes"); } }

	public static void Build(string scene)
	{
		string file = Path.Combine(Folder, scene + ".scene");
		if (!File.Exists(file) && scene.Contains("Level")) file = Path.Combine(Folder, "level.scene");
		if (!File.Exists(file)) return;
		var roots = Split(File.ReadAllLines(file)).Select(lines => Prefabs.Parse(lines, file)).ToList();
		var active = roots.Select(r => r.activeSelf).ToList();
		foreach (var root in roots) root.SetActive(false);
		foreach (var root in roots)
			foreach (var script in root.GetComponentsInChildren<MonoBehaviour>(true)) Fill(script, 0);
		for (int i = 0; i < roots.Count; i++) roots[i].SetActive(active[i]);
	}

	/// <summary>One tree a root: a line without indent starts the next.</summary>
	static System.Collections.Generic.IEnumerable<string[]> Split(string[] lines)
	{
		var current = new System.Collections.Generic.List<string>();
		foreach (var line in lines)
		{
			if (line.Length > 0 && !char.IsWhiteSpace(line[0]) && !line.StartsWith("#") && current.Any(l => l.Length > 0 && !char.IsWhiteSpace(l[0]) && !l.StartsWith("#")))
			{
				yield return current.ToArray();
				current.Clear();
			}
			current.Add(line);
		}
		if (current.Count > 0) yield return current.ToArray();
	}

	static bool IsGameScript(Type t)
	{
		return t.Namespace == null && !t.Name.StartsWith("tk2d") && t.Assembly == typeof(LevelObject).Assembly
			&& t != typeof(SkeletonAnimation) && t != typeof(LanguageManager) && t != typeof(GoogleAnalyticsV4);
	}

	/// <summary>Each unset GameObject or component reference gets a blank child object of that name and type.</summary>
	static void Fill(MonoBehaviour script, int depth)
	{
		if (depth > 2) return;
		for (var t = script.GetType(); t != null && IsGameScript(t); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				var type = f.FieldType;
				if (type != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)) continue;
				if ((UnityEngine.Object)f.GetValue(script) != null) continue;
				var blank = new GameObject(f.Name);
				blank.transform.SetParent(script.transform, false);
				if (type == typeof(GameObject)) { f.SetValue(script, blank); continue; }
				var component = type == typeof(Transform) ? blank.transform : blank.AddComponent(type);
				f.SetValue(script, component);
				if (component is MonoBehaviour inner) Fill(inner, depth + 1);
			}
	}
}
