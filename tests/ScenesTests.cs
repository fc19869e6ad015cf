/*
 * Posts scene-switch events and follows each load to the scene it should reach, in places passing
 * through preload_scene. It then checks that free2play, AdManager and GAv4 survive the switches
 * while GamePreloader is gone.
 */
using UnityEngine;
using Xunit;

public class ScenesTests
{
	static void Post(string eventName)
	{
		NotificationCenter.getI.postNotification(eventName, null);
	}

	[Fact]
	public void GlobalScenesManager_switches_end_in_the_right_scene_and_keep_the_lasting_objects()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		var free2play = GameObject.Find("free2play");

		Game.getI.currentChapter = 1;
		Game.getI.currentLevel = 3;
		// to_next_level from chapter 1 level 3 loads ch1_04_Level and makes 4 the current level.
		Post("to_next_level");
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("ch1_04_Level");
		Assert.Equal(4, Game.getI.currentLevel);

		// reload_level loads the same level again and sets isReloaded.
		Post("reload_level");
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("ch1_04_Level");
		Assert.True(GlobalScenesManager.instance.isReloaded);

		// The next step from level 30 is choose_levels, and from level 25 it is the Comics scene.
		Game.getI.currentLevel = 30;
		Post("to_next_level");
		Host.RunUntilScene("choose_levels");

		Game.getI.currentLevel = 25;
		Post("to_next_level");
		Host.RunUntilScene("Comics");

		// From chapter 0 level 4, the next step is the rooms menu with chapter 1 current.
		Game.getI.currentChapter = 0;
		Game.getI.currentLevel = 4;
		Post("to_next_level");
		Host.RunUntilScene("choose_rooms");
		Assert.Equal(1, Game.getI.currentChapter);

		Game.getI.currentChapter = 0;
		// to_levels_menu from chapter 0 also goes to choose_rooms and sets chapter 1.
		Post("to_levels_menu");
		Host.RunUntilScene("choose_rooms");
		Assert.Equal(1, Game.getI.currentChapter);

		// free2play is the same instance as before the switches, so it lasted through every load.
		Assert.True(free2play == GameObject.Find("free2play"));
		Assert.NotNull(GameObject.Find("AdManager"));
		Assert.NotNull(GameObject.Find("GAv4"));
		Assert.Null(GameObject.Find("GamePreloader"));
	}
}
