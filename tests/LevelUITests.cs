/*
 * Tests the in-level UI of levels 1-2, 1-3 and 2-7: collecting a star, the secret button,
 * revealing hidden stars, the restart and pause menus, the life panel and the reverse button. Star
 * is a tappable star whose LevelItem sends star_collected, star_comes_to_ui and star_taken.
 * Confirmation dialogs are found as a LockedMessage clone under Locked Message Container.
 * Fresh.Restart hands on to Premium_life_panel, which has no Fact attribute of its own.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelUITests
{
	static Transform UI { get { return GameObject.Find("level_template").transform.Find("UI"); } }

	/// <summary>
	/// star_on and star_off are listed but disabled, so only a tap drives the star; the take
	/// animation starts inactive.
	/// </summary>
	const string Star = @"star [pos=0,2,0]
  + BoxCollider
  + tk2dUIItem
  + LevelItem
      isEventsObject = true
      ownEvents = [star_on, star_off]
      ownEventsEnable = [false, false]
      sendEvents = [star_collected, star_comes_to_ui, star_taken]
      sendEventsEnable = [true, true, true]
  + LevelCollectableStar
  graphics
    + tk2dSprite
  anims [inactive]
    + SkeletonAnimation
        _animationName = take";

	[Fact]
	public void A_tapped_star_flies_to_the_counter_and_counts_for_the_level()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var star = LevelHost.Place(Star);

		Assert.True(star.GetComponent<tk2dUIItem>().Tap());
		// After 4 s, the level params and the counter both count one star, and the star is
		// destroyed.
		Engine.Run(4f);

		Assert.Equal(1, LevelParams.getInstance().getNumOfStars());
		Assert.Equal(1, GameObject.Find("level_stars").GetComponent<UI_LevelStars>().numOfFoundedStars);
		Assert.True(star == null);
	}

	[Fact]
	public void The_secret_button_gives_three_stars_and_the_level_piece_comes_from_the_config()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 2);
		// Level 1-2 is configured with one puzzle piece, and nothing has been collected yet.
		Assert.True(LevelParams.getInstance().isLevelWithPuzzle);
		Assert.Equal(1, LevelParams.getInstance().numOfPuzzle);
		Assert.Equal(0, LevelParams.getInstance().getNumOfStars());
		Assert.False(LevelParams.getInstance().getIsPuzzleCollected());

		// Turning the secret button on changes the reported stars to 3 and the piece to collected
		// without any posts. After a reload, the button shows in the star counter.
		SavesManager.getI.SecretButton = true;
		Assert.Equal(3, LevelParams.getInstance().getNumOfStars());
		Assert.True(LevelParams.getInstance().getIsPuzzleCollected());
		NotificationCenter.getI.postNotification("reload_level", null);
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("ch1_02_Level");
		Assert.True(UI.Find("gameplay_ui_container/level_stars/secret_button").gameObject.activeSelf);
	}

	[Fact]
	public void Hidden_stars_are_shown_only_after_a_rewarded_video()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var star = LevelHost.Place(Star);
		var button = LevelHost.Place("show_stars\n  + BoxCollider\n  + tk2dUIItem\n  + UI_ShowStars");
		// One extra frame is run before the button is tapped.
		Engine.Step();

		button.GetComponent<tk2dUIItem>().Tap();
		// Without a ready rewarded video, watching reveals no star and no ad is shown.
		GameObject.Find("Locked Message Container/LockedMessage(Clone)/locked_show_stars/watch_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(2f);
		Assert.Null(star.transform.Find("show_hidden_star_anim(Clone)"));
		Assert.Empty(IronSource.shown);

		// Once a video is ready, the same two taps add the reveal animation under the star and
		// record a rewarded show.
		IronSource.SetRewardedVideoReady(true);
		button.GetComponent<tk2dUIItem>().Tap();
		GameObject.Find("Locked Message Container/LockedMessage(Clone)/locked_show_stars/watch_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(2f);
		Assert.NotNull(star.transform.Find("show_hidden_star_anim(Clone)"));
		Assert.Contains("rewarded", IronSource.shown);
	}

	[Fact]
	public void Restart_costs_a_life_only_after_the_player_confirms_it()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// The replay tap opens the one-life confirmation and stops time.
		UI.Find("gameplay_ui_container/top_right_buttons/replay_button").GetComponent<tk2dUIItem>().Tap();
		var message = GameObject.Find("Locked Message Container/LockedMessage(Clone)");
		Assert.True(message.transform.Find("locked_decrease_one_life").gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);

		// Leaving the dialog keeps all three lives and the same scene.
		message.transform.Find("locked_decrease_one_life/exit_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		Assert.Equal(3, SavesManager.getI.getLife());
		Assert.Equal("ch1_03_Level", Application.loadedLevelName);

		UI.Find("gameplay_ui_container/top_right_buttons/replay_button").GetComponent<tk2dUIItem>().Tap();
		// Watching confirms the restart. The life goes before any frame runs, and the level
		// reloads through preload_scene.
		GameObject.Find("Locked Message Container/LockedMessage(Clone)/locked_decrease_one_life/watch_btn").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal(2, SavesManager.getI.getLife());
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("ch1_03_Level");
	}

	[Fact]
	public void The_pause_menu_shows_the_level_switches_the_music_and_restarts_it()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(2, 7);
		UI.Find("gameplay_ui_container/top_right_buttons/pause_button").GetComponent<tk2dUIItem>().Tap();
		Engine.Step();
		Assert.True(UI.Find("level_pause_ui").gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);

		// Music off is saved, and the button's name switches to btn_music_off.
		UI.Find("level_pause_ui/music_btn").GetComponent<tk2dUIItem>().Tap();
		Assert.False(SavesManager.getI.getMusic());
		Assert.Equal("btn_music_off", UI.Find("level_pause_ui/music_btn").GetComponent<UI_Button>().buttonName);

		// Resume restores the time scale and hides the menu without a frame.
		UI.Find("level_pause_ui/resume_btn").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(UI.Find("level_pause_ui").gameObject.activeSelf);

		// The menu is opened again to reach restart, which leads to preload_scene.
		UI.Find("gameplay_ui_container/top_right_buttons/pause_button").GetComponent<tk2dUIItem>().Tap();
		Engine.Step();
		UI.Find("level_pause_ui/restart_btn").GetComponent<tk2dUIItem>().Tap();
		Host.RunUntilScene("preload_scene");
	}

	[Fact]
	public void The_life_panel_shows_the_lives_or_infinity_for_premium()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// Three lives read as the text x 3.
		Assert.Equal("x 3", UI.Find("gameplay_ui_container/live_panel/text").GetComponent<tk2dTextMesh>().text);
		Fresh.Restart(this, nameof(Premium_life_panel));
	}

	public void Premium_life_panel()
	{
		Fresh.Rerun(this);
		// With premium set before the start, the infinity sign shows in place of the count.
		SavesManager.getI.premiumGame = true;
		LevelHost.Start(1, 3);
		Assert.True(UI.Find("gameplay_ui_container/live_panel/infinity").gameObject.activeSelf);
		Assert.False(UI.Find("gameplay_ui_container/live_panel/text").gameObject.activeSelf);
	}

	[Fact]
	public void The_reverse_button_turns_Bob_each_time_and_its_arrow_follows_his_direction()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var arrow = UI.Find("gameplay_ui_container/bottom_right_buttons/reverse_button/arrow").GetComponent<SkeletonAnimation>();

		// The arrow plays click_left_to_right on the tap, then rests on right once Bob has turned,
		// 1.5 s later.
		UI.Find("gameplay_ui_container/bottom_right_buttons/reverse_button").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("click_left_to_right", arrow.AnimationName);
		Engine.Run(1.5f);
		Assert.True(GameObject.Find("level_container/bob").GetComponent<BobController>().isFlipped);
		Assert.Equal("right", arrow.AnimationName);
		Engine.Run(1f);
		// A second tap, one second later, turns Bob back.
		UI.Find("gameplay_ui_container/bottom_right_buttons/reverse_button").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1.5f);
		Assert.False(GameObject.Find("level_container/bob").GetComponent<BobController>().isFlipped);
	}
}
