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

	public static void Tap(string path)
	{
		var item = GameObject.Find(path)?.GetComponent<tk2dUIItem>();
		Assert.True(item != null && item.Tap(), "no active tk2dUIItem at " + path);
		Engine.Step();
	}

	/// <summary>Runs frames until the scene is loaded (at most the given seconds).</summary>
	public static void RunUntilScene(string scene, float seconds = 10f)
	{
		for (float t = 0; t < seconds && Application.loadedLevelName != scene; t += 0.02f) Engine.Step();
		Assert.Equal(scene, Application.loadedLevelName);
	}
}

public static class LevelHost
{
	/// <summary>Loads a level's scene as the levels menu would, with the free-to-play settings read.</summary>
	public static void Start(int chapter, int level)
	{
		SavesManager.getI.F2PSettings = f2pSettings.GetSavedSettings();
		Game.getI.currentChapter = chapter;
		Game.getI.currentLevel = level;
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadScene(LevelsConfigManager.getI.getLevelConfig(chapter, level).Attributes["path"].Value);
		Engine.Run(3f);
	}

	public static GameObject Bob { get { return GameObject.Find("level_container/bob"); } }

	/// <summary>Bob crawls out of the entrance window: his sensor leaves its trigger.</summary>
	public static void BobLeavesEntrance()
	{
		var trigger = GameObject.Find("level_container/enter").transform.Find("colliders/trigger").GetComponent<Collider2D>();
		Engine.Trigger(Bob.transform.Find("sensor").GetComponent<Collider2D>(), trigger, "Exit");
		Engine.Step();
	}
}
