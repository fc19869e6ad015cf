using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part of a scene load: builds the scene's entry objects from start/scenes/NAME.scene
/// (level scenes from level.scene; the format is the prefab format of stubs/UnityEngine/Prefabs.cs,
/// which gives each unset inspector reference of the game's scripts a blank object of its type; a
/// line "res:PATH" places an instance of that prefab), then activates the scene so that its scripts
/// wake.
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
		var active = new System.Collections.Generic.List<bool>();
		var roots = Split(File.ReadAllLines(file)).Select(lines => Root(lines, file, active)).ToList();
		foreach (var root in roots) root.SetActive(false);
		for (int i = 0; i < roots.Count; i++) roots[i].SetActive(active[i]);
	}

	/// <summary>A root described in place, or a line "res:PATH": an instance of that prefab, with the
	/// field values given under it ("+ Type", then "field = value") overriding the prefab's.</summary>
	static GameObject Root(string[] lines, string file, System.Collections.Generic.List<bool> active)
	{
		var items = lines.Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Trim()).ToList();
		if (!items[0].StartsWith("res:"))
		{
			var root = Prefabs.Parse(lines, file);
			active.Add(root.activeSelf);
			return root;
		}
		var prefab = (GameObject)Resources.Load(items[0].Substring(4));
		active.Add(prefab.activeSelf);
		prefab.SetActive(false);
		var copy = (GameObject)UnityEngine.Object.Instantiate(prefab);
		prefab.SetActive(active[active.Count - 1]);
		copy.name = prefab.name;
		Component target = null;
		foreach (var item in items.Skip(1))
		{
			if (item.StartsWith("+ ")) target = copy.GetComponent(item.Substring(2));
			else { int eq = item.IndexOf(" = "); Prefabs.Set(target, item.Substring(0, eq), item.Substring(eq + 3), copy); }
		}
		return copy;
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
}
