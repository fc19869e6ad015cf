/*
 * Drives the chapter levels menu through the running game and checks what it shows and where its
 * taps lead. ToLevels, Item and TapLevel are shared helpers: ToLevels opens a chapter's grid from
 * the main menu, Item finds one level's grid entry, and TapLevel taps it and advances one frame.
 * The tests cover the grid's state built from the saved results, the scenes a level tap leads to,
 * the review request and the exits to other menus. Each test first calls Fresh.Rerun and returns
 * at once when it reports true.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelsMenuTests
{
	/// <summary>
	/// The chapter is set before toLevelsMenu so that the grid is built for it; the one-second run
	/// gives the menu time to settle before any taps.
	/// </summary>
	static void ToLevels(int chapter)
	{
		Host.ToMainMenu();
		Game.getI.currentChapter = chapter;
		GlobalScenesManager.instance.toLevelsMenu(null);
		Host.RunUntilScene("choose_levels");
		Engine.Run(1f);
	}

	static UI_ChooseLevelsItem Item(int level)
	{
		// The lookup is by levelNum rather than by child order, so a reordered grid still finds
		// the right entry; First throws if no entry has that number.
		return GameObject.Find("choose_levels/choose_level_items_container/container").GetComponentsInChildren<UI_ChooseLevelsItem>().First(i => i.levelNum == level);
	}

	static void TapLevel(int level)
	{
		Item(level).GetComponent<tk2dUIItem>().Tap();
		Engine.Step();
	}

	[Fact]
	public void The_grid_shows_each_level_from_the_config_and_the_saves_and_opens_the_bonus_levels_at_twelve_pieces()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// Level 1 is saved with two stars and no puzzle piece, level 2 with three stars and its
		// piece, and the grid should show each of these.
		SavesManager.getI.saveLevelResults(1, 1, 2, false);
		SavesManager.getI.saveLevelResults(1, 2, 3, true);
		Game.getI.currentChapter = 1;
		GlobalScenesManager.instance.toLevelsMenu(null);
		Host.RunUntilScene("choose_levels");

		Assert.Equal(25, GameObject.Find("choose_levels/choose_level_items_container/container").transform.childCount);
		Assert.Equal("star_fo_pl_lev_2", Item(1).stars.CurrentSprite.name);
		Assert.Equal("puzzle_fo_pl_lev_yes", Item(2).puzzle.CurrentSprite.name);
		// With level 2 finished, level 3 can be tapped, while level 4 stays closed and shows the
		// closed sprite.
		Assert.True(Item(3).GetComponent<BoxCollider>().enabled);
		Assert.False(Item(4).GetComponent<BoxCollider>().enabled);
		Assert.Equal("pl_lev_close_r1", Item(4).GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.False(GameObject.Find("choose_levels/bonus/b26").GetComponent<BoxCollider>().enabled);
		// The total is the sum of the saved stars: 2 from level 1 plus 3 from level 2 gives 5.
		Assert.Equal("5", GameObject.Find("choose_levels").GetComponent<UI_ChooseLevels>().totalStarsText.text);

		// These eleven levels add pieces to the one from level 2, making twelve, after which the
		// bonus levels from 26 up to 30 should be available.
		foreach (int level in new[] { 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24 }) SavesManager.getI.saveLevelResults(1, level, 1, true);
		Assert.True(SavesManager.getI.getAvailableLevel(1, 26));
		Assert.True(SavesManager.getI.getAvailableLevel(1, 30));
	}

	[Fact]
	public void A_level_tap_plays_the_first_comic_loads_other_levels_and_asks_for_a_life_when_none_is_left()
	{
		if (Fresh.Rerun(this)) return;
		ToLevels(1);
		TapLevel(1);
		// Level 1 opens the Comics scene first, and only after that does it load the level itself.
		Host.RunUntilScene("Comics");
		Assert.Equal("start_room_1", GameObject.Find("Comics/anim").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.Contains("intro1", GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>().received);
		Host.RunUntilScene("ch1_01_Level");

		// Once level 1 is saved as done, level 2 can be tapped and loads its scene directly, with
		// no comic.
		SavesManager.getI.saveLevelResults(1, 1, 1, false);
		GlobalScenesManager.instance.toLevelsMenu(null);
		Host.RunUntilScene("choose_levels");
		TapLevel(2);
		Host.RunUntilScene("ch1_02_Level");

		// With no lives left, the same tap keeps the levels menu and shows the locked message
		// asking for a life.
		SavesManager.getI.setLife(0);
		GlobalScenesManager.instance.toLevelsMenu(null);
		Host.RunUntilScene("choose_levels");
		TapLevel(2);
		Engine.Run(1f);
		Assert.True(GameObject.Find("Locked Message Container/LockedMessage(Clone)/locked_need_life").activeSelf);
		Assert.Equal("choose_levels", Application.loadedLevelName);
	}

	[Fact]
	public void The_rooms_and_puzzle_buttons_leave_and_the_review_is_asked_once_in_chapters_two_to_four()
	{
		if (Fresh.Rerun(this)) return;
		ToLevels(2);
		// Entering chapter 2 asks for a store review once, and coming back from the puzzle menu
		// must not ask again.
		Assert.Equal(1, EasyMobile.StoreReview.requests);
		var menu = GameObject.Find("choose_levels").GetComponent<UI_ChooseLevels>();
		menu.toPuzzleMenuButton.Tap();
		Host.RunUntilScene("Puzzle");
		Host.Tap("Puzzle/back_btn");
		Host.RunUntilScene("choose_levels");
		Assert.Equal(1, EasyMobile.StoreReview.requests);

		GameObject.Find("choose_levels").GetComponent<UI_ChooseLevels>().toRoomsMenuButton.Tap();
		Host.RunUntilScene("choose_rooms");
	}

	[Fact]
	public void The_last_comic_of_a_room_moves_on_to_the_next_room_and_the_rooms_menu()
	{
		if (Fresh.Rerun(this)) return;
		ToLevels(2);
		// Level 25 marks the end of the room here, so the next-level notification plays the
		// finishing comic for room 2 instead of loading a level.
		Game.getI.currentLevel = 25;
		NotificationCenter.getI.postNotification("to_next_level", null);
		Host.RunUntilScene("Comics");
		Assert.Equal("finish_room_2", GameObject.Find("Comics/anim").GetComponent<SkeletonAnimation>().AnimationName);
		Engine.Run(0.6f);
		// A skip and then Escape move on by one room.
		Host.Tap("Comics/skipButton");
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Host.RunUntilScene("choose_rooms");
		// After the comic, play moves on to chapter 3 at its first level.
		Assert.Equal(3, Game.getI.currentChapter);
		Assert.Equal(1, Game.getI.currentLevel);
	}
}
