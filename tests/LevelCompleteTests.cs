/*
 * Tests the level-complete panel, the older complete panel and the pause menu's shop button.
 * Complete posts star_collected once per star, then level_completed, and gives the panel 3 s to
 * open. The tests then tap the panel's buttons and follow scene loads with Host.RunUntilScene.
 */
using UnityEngine;
using Xunit;

public class LevelCompleteTests
{
	/// <summary>
	/// Found again on each use, so it resolves in whichever scene is loaded.
	/// </summary>
	static Transform UI { get { return GameObject.Find("level_template").transform.Find("UI"); } }
	static Transform Panel { get { return UI.Find("level_complete_panel"); } }

	static void Complete(int stars)
	{
		// With stars = 0 only the completion is posted.
		for (int i = 0; i < stars; i++) NotificationCenter.getI.postNotification("star_collected", null);
		NotificationCenter.getI.postNotification("level_completed", null);
		Engine.Run(3f);
	}

	[Fact]
	public void The_complete_panel_shows_the_stars_won_and_its_buttons_share_and_move_on()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		Complete(2);

		Assert.True(Panel.Find("star_1").gameObject.activeSelf);
		Assert.True(Panel.Find("star_2").gameObject.activeSelf);
		Assert.False(Panel.Find("star_3").gameObject.activeSelf);
		Assert.True(Panel.GetComponent<UI_LevelCompletePanel>().rouletteBubble.gameObject.activeSelf);

		Panel.Find("twitter_button").GetComponent<tk2dUIItem>().Tap();
		// The twitter button opens exactly one URL.
		Assert.Single(Application.openedURLs);

		Panel.Find("next_btn").GetComponent<tk2dUIItem>().Tap();
		// Next passes through preload_scene before the following level, ch1_04_Level, loads.
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("ch1_04_Level");
	}

	[Fact]
	public void The_complete_panel_gives_more_lives_after_a_rewarded_video()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// Starting from one life, the plus button offers +1.
		SavesManager.getI.setLife(1);
		Complete(1);
		var plus = Panel.Find("live_panel/plus_btn").GetComponent<tk2dUIItem>();
		Assert.Equal("+1", plus.transform.Find("text").GetComponent<tk2dTextMesh>().text);

		// A tap while no video is ready gives nothing, and later adds nothing to the reward.
		plus.Tap();
		Engine.Run(1f);
		IronSource.SetRewardedVideoReady(true);
		// With a video ready, a tap raises lives from 1 to 2 and the offer to +2. The next tap
		// adds those 2, giving 2 + 2 = 4.
		plus.Tap();
		Engine.Run(3f);
		Assert.Equal(2, SavesManager.getI.getLife());
		Assert.Equal("+2", plus.transform.Find("text").GetComponent<tk2dTextMesh>().text);

		plus.Tap();
		Engine.Run(3f);
		Assert.Equal(4, SavesManager.getI.getLife());
	}

	[Fact]
	public void The_levels_button_goes_to_the_levels_menu_and_the_puzzle_opens_over_the_level()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		Complete(0);
		Panel.Find("puzzle_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(2f);
		// The puzzle opens as a clone over the level, without a scene change.
		Assert.NotNull(GameObject.Find("Puzzle(Clone)"));

		Panel.Find("levels_btn").GetComponent<tk2dUIItem>().Tap();
		Host.RunUntilScene("choose_levels");
	}

	[Fact]
	public void The_shop_from_the_pause_menu_loads_the_shop_scene_and_remembers_the_level()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		UI.Find("gameplay_ui_container/top_right_buttons/pause_button").GetComponent<tk2dUIItem>().Tap();
		Engine.Step();
		UI.Find("level_pause_ui/shop_btn").GetComponent<tk2dUIItem>().Tap();
		Host.RunUntilScene("Shop");
		// The shop keeps the level's scene name, and the time scale is back at 1 after the pause.
		Assert.Equal("ch1_03_Level", Game.lastLevelName);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void The_older_complete_panel_shows_stars_and_the_piece_found()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 2);
		NotificationCenter.getI.postNotification("star_collected", null);
		NotificationCenter.getI.postNotification("puzzle_collected", null);
		// One star and one piece are posted before the panel is placed. The panel must show one
		// lit star and level 1-2's piece image.
		var panel = LevelHost.Place(@"old_panel
  + UI_LevelComplete
  ui_bob
    + SkeletonAnimation
  puzzle [inactive]
    puzzle_img
      + tk2dSprite
  star_1
    + SkeletonAnimation
  star_2
    + SkeletonAnimation
  star_3
    + SkeletonAnimation
  twitter_button
    + tk2dUIItem
  facebook_button
    + tk2dUIItem");
		Engine.Run(1f);
		Assert.True(panel.transform.Find("star_1").gameObject.activeSelf);
		Assert.False(panel.transform.Find("star_2").gameObject.activeSelf);
		Assert.True(panel.transform.Find("puzzle").gameObject.activeSelf);
		Assert.Equal("fragment_1_r1", panel.transform.Find("puzzle/puzzle_img").GetComponent<tk2dSprite>().CurrentSprite.name);
	}
}
