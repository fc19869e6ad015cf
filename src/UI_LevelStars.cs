/*
 * Shows a level's top-left star counter and optional puzzle icon. configurate finds the two child
 * animations, picks the background sprite to match whether the level has a puzzle, and may hide
 * the whole panel. After that, notification callbacks advance the star animation and switch on the
 * puzzle, and the panel posts its own event once three stars are in.
 */
using UnityEngine;

public class UI_LevelStars : LevelObject {
	public const int EVENT_TO_SHOW_STAR = 0;
	public const int EVENT_ALL_STARS_COLLECTED = 0;

	SkeletonAnimation puzzle;
	SkeletonAnimation stars;

	int lastShowedStar;
	bool starShowingIsInProgress;

	[HideInInspector]
	public int numOfFoundedStars = 0;

	// Use this for initialization
	public override void configurate() {
		base.configurate();

		stars = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		puzzle = transform.Find("puzzle").GetComponent<SkeletonAnimation>();
		
		puzzle.gameObject.SetActive(LevelParams.getInstance().isLevelWithPuzzle);
		string spriteName = LevelParams.getInstance().isLevelWithPuzzle ? "interface_top_left_star_&_puzzle_new" : "interface_top_left_only_star_new";
		transform.Find("back").GetComponent<tk2dSprite>().SetSprite(spriteName);

		// In chapter 0, levels 0 to 3 hide the whole counter.
		if (Game.getI.currentChapter == 0 && Game.getI.currentLevel < 4) {
			gameObject.SetActive(false);
		}

	}

	void checkLevelConfig() {
	}

	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
		// ownEvents and sendEvents are separate arrays, so both constants being 0 picks the first
		// entry of each.
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SHOW_STAR], showStar);
		NotificationCenter.getI.addCallback("puzzle_comes_to_ui", showPuzzle);
	}

	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SHOW_STAR], showStar);
		NotificationCenter.getI.removeCallback("puzzle_comes_to_ui", showPuzzle);
	}

	void showStar(object sender_in) {
		// The count picks the clip name: on the second star the count becomes 2 and "star_2" is
		// set, then Reset is called after the name change.
		numOfFoundedStars++;

		stars.AnimationName = "star_" + numOfFoundedStars;
		stars.Reset();

		// Only the exact value 3 posts; a fourth star would not post again.
		if(numOfFoundedStars == 3) {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ALL_STARS_COLLECTED], this);
		}
	}

	void showPuzzle(object sender_in) {
		puzzle.AnimationName = "puzzle_on";
		puzzle.Reset ();
	}

	
}
