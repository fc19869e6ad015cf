using UnityEngine;
using Xunit;

/// <summary>The engine's part, as the start program does it: the first scene, frames, taps.</summary>
public static class Host
{
	public static void Start(SystemLanguage language = SystemLanguage.English)
	{
		Application.systemLanguage = language;
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadScene(Scenes.First);
		Engine.Run(0.5f);
	}

	/// <summary>Starts the game and closes the consent window when it shows: the main menu is up.</summary>
	public static void ToMainMenu()
	{
		Start();
		if (GameObject.Find("LoadingController/restrict_data") != null) Tap("LoadingController/restrict_data/yes_btn");
		RunUntilScene("main_menu");
	}

	public static void Tap(string path)
	{
		var item = GameObject.Find(path)?.GetComponent<tk2dUIItem>();
		Assert.True(item != null && item.Tap(), "no active tk2dUIItem at " + path);
		Engine.Step();
	}

	/// <summary>Runs frames until the scene is loaded (at most the given seconds), and its first frame.</summary>
	public static void RunUntilScene(string scene, float seconds = 10f)
	{
		for (float t = 0; t < seconds && Application.loadedLevelName != scene; t += 0.02f) Engine.Step();
		Assert.Equal(scene, Application.loadedLevelName);
		Engine.Step();
	}
}

public static class LevelHost
{
	// Pieces of level objects in the prefab text that many tests build.
	public const string Trigger = "  colliders\n    trigger\n      + BoxCollider2D\n          isTrigger = true\n      + ColliderExtension\n";
	public const string BobTrigger = "  + LevelItem\n      sendEvents = [-]\n      sendEventsEnable = [false]\n  + LevelTrigger\n" + Trigger;
	public const string Graphics = "  graphics\n    + SkeletonAnimation\n";
	public const string Crate = "crate\n  colliders\n    c\n      + BoxCollider2D\n      + Rigidbody2D";

	/// <summary>A floor button (LevelPhysicsButton) that sends no events.</summary>
	public static string Button(string name) { return name + "\n  + LevelItem\n      sendEvents = [a, b, c]\n      sendEventsEnable = [false, false, false]\n  + LevelPhysicsButton\n  graphics\n    + tk2dSpriteAnimator\n" + Trigger; }

	/// <summary>Starts level 1-3, lets Bob out of the entrance and places the object.</summary>
	public static GameObject Start(string description)
	{
		Start(1, 3);
		BobLeavesEntrance();
		return Place(description);
	}

	/// <summary>A level event, posted as a level object posts it.</summary>
	public static void Post(string name) { NotificationCenter.getI.postNotification(name, null); }

	/// <summary>The collider at the path inside the object.</summary>
	public static Collider2D At(GameObject go, string path) { return go.transform.Find(path).GetComponent<Collider2D>(); }

	/// <summary>Loads a level's scene as the levels menu would, with the free-to-play settings read.</summary>
	/// <summary>Starts the game, closes the consent window, and loads a level as the levels menu does.</summary>
	public static void Start(int chapter, int level)
	{
		Host.ToMainMenu();
		Game.getI.currentChapter = chapter;
		Game.getI.currentLevel = level;
		GlobalScenesManager.instance.loadLevel();
		Host.RunUntilScene(LevelsConfigManager.getI.getLevelConfig(chapter, level).Attributes["path"].Value);
		Engine.Run(3f);
	}

	public static GameObject Bob { get { return GameObject.Find("level_container/bob"); } }

	/// <summary>Places a level object, described in the prefab format, in the level and wakes it.</summary>
	public static GameObject Place(string description)
	{
		var go = Prefabs.Parse(description.Replace("\r", "").Split('\n'), "test");
		bool active = go.activeSelf;
		go.SetActive(false);
		go.transform.SetParent(GameObject.Find("level_container").transform, false);
		go.SetActive(active);
		Engine.Step();
		return go;
	}

	/// <summary>The description's lines, two spaces deeper (to nest it in another).</summary>
	public static string Indent(string lines) { return "  " + lines.TrimEnd('\n').Replace("\n", "\n  ") + "\n"; }

	public static Collider2D Sensor { get { return Bob.transform.Find("sensor").GetComponent<Collider2D>(); } }

	/// <summary>Bob's sensor touches the collider at the path inside the object (a trigger contact).</summary>
	public static void BobTouches(GameObject item, string path = "colliders/trigger")
	{
		Engine.Trigger(Sensor, item.transform.Find(path).GetComponent<Collider2D>());
		Engine.Step();
	}

	/// <summary>Two level objects touch: the colliders at the paths inside each.</summary>
	public static void Touch(GameObject a, string pathA, GameObject b, string pathB)
	{
		Engine.Trigger(a.transform.Find(pathA).GetComponent<Collider2D>(), b.transform.Find(pathB).GetComponent<Collider2D>());
		Engine.Step();
	}

	/// <summary>Bob crawls out of the entrance window: his sensor leaves its trigger.</summary>
	public static void BobLeavesEntrance()
	{
		var trigger = GameObject.Find("level_container/enter").transform.Find("colliders/trigger").GetComponent<Collider2D>();
		Engine.Trigger(Bob.transform.Find("sensor").GetComponent<Collider2D>(), trigger, "Exit");
		Engine.Step();
	}
}
