/*
 * Tests Bob in a level and how the level reacts to him: leaving the entrance, reaching the exit,
 * pausing, hiding in his shell, turning, running, falling and dying. Most tests start level 1-3.
 * Events are posted with a null argument, as LevelHost.Post does, and saves, analytics and the UI
 * under level_template are read back.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Both are looked up on each use, so they stay valid after a scene reload.
	/// </summary>
	static Transform UI { get { return GameObject.Find("level_template").transform.Find("UI"); } }
	static BobController Bob { get { return LevelHost.Bob.GetComponent<BobController>(); } }

	static void Post(string eventName) { NotificationCenter.getI.postNotification(eventName, null); }

	[Fact]
	public void Bob_comes_out_of_the_entrance_and_entering_the_exit_completes_the_level()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var enter = GameObject.Find("level_container/enter").transform;
		Assert.True(LevelHost.Bob.activeInHierarchy);
		// Bob starts 0.2 to 0.4 units left of the entrance and stays blocked until his sensor
		// leaves its trigger.
		Assert.InRange(LevelHost.Bob.transform.position.x - enter.position.x, -0.4f, -0.2f);
		Assert.True(Bob.isBlocked);
		LevelHost.BobLeavesEntrance();
		Assert.False(Bob.isBlocked);

		// Kept in a local, because Bob is checked again once inactive, and GameObject.Find does
		// not return inactive objects.
		var bob = LevelHost.Bob;
		Post("star_collected");
		Post("star_collected");
		var exit = GameObject.Find("level_container/exit").transform;
		// Bob is moved just left of the exit so the trigger contact matches his position.
		LevelHost.Bob.transform.position = exit.position - new Vector3(0.3f, 0, 0);
		Engine.Trigger(LevelHost.Bob.transform.Find("sensor").GetComponent<Collider2D>(), exit.Find("colliders/trigger").GetComponent<Collider2D>());
		Engine.Run(3f);

		Assert.False(bob.activeSelf);
		Assert.True(UI.Find("level_complete_panel").gameObject.activeSelf);
		Assert.False(UI.Find("gameplay_ui_container").gameObject.activeSelf);
		// The two star_collected posts are saved as 2 stars. Level 1-4 becomes available, and a
		// completion event for world 1, level 03 goes to analytics.
		Assert.Equal("2", SavesManager.getI.getLevelSaves(1, 3).Attributes["stars"].Value);
		Assert.True(SavesManager.getI.getAvailableLevel(1, 4));
		Assert.Contains("Complete:World1:Level_03", GameAnalyticsSDK.GameAnalytics.events);
	}

	[Fact]
	public void A_completed_tutorial_level_before_the_fourth_goes_straight_to_the_next()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(0, 2);
		// Chapter 0, level 2 goes straight to the next level's scene with 0 stars saved, without
		// waiting on the panel.
		Post("level_completed");
		Host.RunUntilScene("ch0_03_Level");
		Assert.Equal(3, Game.getI.currentLevel);
		Assert.Equal("0", SavesManager.getI.getLevelSaves(0, 2).Attributes["stars"].Value);
	}

	[Fact]
	public void Escape_and_leaving_the_app_pause_the_level_and_Escape_resumes_it()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(UI.Find("level_pause_ui").gameObject.activeSelf);

		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(UI.Find("level_pause_ui").gameObject.activeSelf);

		// The pause arrives as OnApplicationPause true sent to every object, and it takes effect
		// without a frame.
		Engine.Broadcast("OnApplicationPause", true);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void A_tap_on_Bob_hides_him_in_his_shell_and_a_second_brings_him_out()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var sent = new System.Collections.Generic.List<string>();
		NotificationCenter.getI.addCallback("bob_stopped", s => sent.Add("stopped"));
		NotificationCenter.getI.addCallback("bob_unstopped", s => sent.Add("unstopped"));

		// Tap returns whether the item took the tap. Each shell change is given 1.5 s.
		Assert.True(LevelHost.Bob.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap());
		Engine.Run(1.5f);
		Assert.True(Bob.isStopped);
		Assert.Equal(0, Bob.stopModificator);
		Assert.Equal("in_sink_statics", Bob.bob.AnimationName);

		LevelHost.Bob.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1.5f);
		Assert.False(Bob.isStopped);
		Assert.Equal("go", Bob.bob.AnimationName);
		// Each state change posts one event, in order.
		Assert.Equal(new[] { "stopped", "unstopped" }, sent);
	}

	[Fact]
	public void Bob_turns_runs_fast_and_falls_on_his_own_events()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		bool flipped = Bob.isFlipped;
		Post("to_reverse_bob");
		// 2.5 s lets the turn finish before the direction, the skeleton flip and the unblocked
		// state are checked.
		Engine.Run(2.5f);
		Assert.Equal(!flipped, Bob.isFlipped);
		Assert.Equal(!flipped, Bob.bob.skeleton.FlipX);
		Assert.False(Bob.isBlocked);

		Post("to_fast_bob");
		// forceMode's sign follows Bob's direction, so only its size is compared.
		Assert.Equal(2, System.Math.Abs(Bob.forceMode));
		Assert.Equal("runs", Bob.bob.AnimationName);

		Post("to_fall_bob");
		Assert.True(Bob.isFailed);
		Assert.Equal("falls", Bob.bob.AnimationName);
	}

	[Fact]
	public void Bob_dying_takes_a_life_locks_the_restart_and_reloads_the_level_after_the_delay()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		Assert.Equal(3, SavesManager.getI.getLife());
		var replay = UI.Find("gameplay_ui_container/top_right_buttons/replay_button").GetComponent<BoxCollider>();

		// fire takes one of three lives at once, disables the replay button's collider and starts
		// the life timer.
		Bob.fire();
		Assert.Equal(2, SavesManager.getI.getLife());
		Assert.False(replay.enabled);
		Assert.True(SavesManager.getI.isLifeTimerActive);
		Engine.Run(3.5f);
		// The scene is unchanged at 3.5 s. The reload then passes through preload_scene and is
		// flagged as a reload.
		Assert.Equal("ch1_03_Level", Application.loadedLevelName);
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("ch1_03_Level");
		Assert.True(GlobalScenesManager.instance.isReloaded);
	}

	[Fact]
	public void A_premium_player_keeps_his_lives_when_Bob_dies()
	{
		if (Fresh.Rerun(this)) return;
		// Premium must be set before the level starts.
		SavesManager.getI.premiumGame = true;
		LevelHost.Start(1, 3);
		Bob.fire();
		Assert.Equal(3, SavesManager.getI.getLife());
	}
}
