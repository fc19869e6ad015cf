/*
 * Checks saved progress in three areas. First, level results in SavesManager keep the best stars,
 * open the next level and add up per chapter. Second, the puzzle screen is built from the pieces
 * marked taken and fades in the new ones. Third, the need-life message has premium and ad buttons
 * that leave lives and premium unchanged when nothing is paid or watched.
 */
using UnityEngine;
using Xunit;

public class ProgressTests
{
	[Fact]
	public void Saved_results_keep_the_best_stars_open_the_next_level_and_count_toward_the_rooms()
	{
		if (Fresh.Rerun(this)) return;
		// F2PSettings is loaded before any result is saved.
		SavesManager.getI.F2PSettings = f2pSettings.GetSavedSettings();
		SavesManager.getI.saveLevelResults(1, 5, 3, true);
		// A worse second result (1 star, no puzzle) leaves stars at 3 and puzzle_taked at new.
		SavesManager.getI.saveLevelResults(1, 5, 1, false);
		Assert.Equal("3", SavesManager.getI.getLevelSaves(1, 5).Attributes["stars"].Value);
		Assert.Equal("new", SavesManager.getI.getLevelSaves(1, 5).Attributes["puzzle_taked"].Value);
		// Passing level 5 opens level 6 but not level 7. Chapter 1 then counts 3 stars and one
		// puzzle piece.
		Assert.True(SavesManager.getI.getAvailableLevel(1, 6));
		Assert.False(SavesManager.getI.getAvailableLevel(1, 7));
		Assert.Equal(3, SavesManager.getI.getNumOfCollectedStarsInChapter(1));
		Assert.Equal(1, SavesManager.getI.getNumCollectedPuzzleItems(1));

		// Saving level 25 leaves level 26 unavailable.
		SavesManager.getI.saveLevelResults(1, 25, 3, false);
		Assert.False(SavesManager.getI.getAvailableLevel(1, 26));
		Assert.Equal("ch2_07_Level", LevelsConfigManager.getI.getLevelConfig(2, 7).Attributes["path"].Value);

		SavesManager.getI.setChapterReview("chapter_3", true);
		// setFalseAllChapterReview clears the review flag that was set just before.
		SavesManager.getI.setFalseAllChapterReview();
		Assert.False(SavesManager.getI.getChapterReview("chapter_3"));
	}

	[Fact]
	public void The_puzzle_screen_shows_the_pieces_taken_fades_in_the_new_ones_and_the_picture_at_twelve()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		SavesManager.getI.saveLevelResults(2, 2, 1, true);
		// Level 2's piece is marked as already taken while level 4's stays new. The screen should
		// therefore show fr_1 at once, leave fr_3 hidden, and fade in fr_2.
		SavesManager.getI.getLevelSaves(2, 2).Attributes["puzzle_taked"].Value = "true";
		SavesManager.getI.saveLevelResults(2, 4, 1, true);
		Game.getI.currentChapter = 2;
		GlobalScenesManager.instance.toPuzzleMenu(null);
		Host.RunUntilScene("Puzzle");
		var pieces = GameObject.Find("Puzzle/puzzle").transform;

		Assert.True(pieces.Find("fr_1").gameObject.activeSelf);
		Assert.Equal("fragment_1_r2", pieces.Find("fr_1").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.False(pieces.Find("fr_3").gameObject.activeSelf);
		// Opening the screen turns level 4's new mark into true, and by 2 s its fragment fr_2 is
		// at full alpha.
		Assert.Equal("true", SavesManager.getI.getLevelSaves(2, 4).Attributes["puzzle_taked"].Value);
		Engine.Run(2f);
		Assert.True(pieces.Find("fr_2").gameObject.activeSelf);
		Assert.True(pieces.Find("fr_2").GetComponent<tk2dSprite>().color.a >= 1f);

		// With pieces from each even level 2 to 24, twelve in all, reopening the screen passes
		// preload_scene and shows picture_2 playing obsession.
		foreach (int level in new[] { 6, 8, 10, 12, 14, 16, 18, 20, 22, 24 }) SavesManager.getI.saveLevelResults(2, level, 1, true);
		GlobalScenesManager.instance.toPuzzleMenu(null);
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("Puzzle");
		Engine.Run(5f);
		Assert.Equal("obsession", GameObject.Find("Puzzle/picture_2").GetComponent<SkeletonAnimation>().AnimationName);
	}

	[Fact]
	public void The_need_life_message_offers_an_ad_and_premium_and_both_give_nothing_unpaid_or_without_an_ad()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// The need-life message shows its locked_need_life group without the back button.
		var message = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedLife, 2, 5).transform;
		Assert.True(message.Find("locked_need_life").gameObject.activeSelf);
		Assert.False(message.Find("back").gameObject.activeSelf);
		// Lives are set to 0 before either button is tried.
		SavesManager.getI.setLife(0);

		message.Find("locked_need_life/premium_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		// The premium tap sends one purchase request named Premium. The store leaves it unpaid, so
		// premiumGame stays false.
		Assert.Equal(new[] { "Premium" }, EasyMobile.InAppPurchasing.purchaseRequests);
		Assert.False(SavesManager.getI.premiumGame);

		message.Find("locked_need_life/watch_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		// With no ad shown, lives stay at 0 and the message is destroyed; Unity's == null is true
		// for a destroyed object.
		Assert.Equal(0, SavesManager.getI.getLife());
		Assert.True(message == null);
	}
}
