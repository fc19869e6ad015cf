/*
 * Checks the enemies that a tap defeats: crab, lizard, flower and ghost. Each one has a touch zone
 * and a Bob trigger. A tap sends its event and plays its hiding animation, while contact with Bob
 * plays a grab animation, fails Bob, and for the crab, lizard and ghost adds to a local
 * achievement counter. The two classes keep their own copies of the TouchZone text and of an
 * Animation helper that reads the graphics child's _animationName.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class TappableEnemiesTests
{
	/// <summary>
	/// Touch zone child appended to each enemy's layout; taps go to its tk2dUIItem.
	/// </summary>
	const string TouchZone = "  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n    + UI_TouchClickZone\n";

	static string Animation(GameObject item) { return item.transform.Find("graphics").GetComponent<SkeletonAnimation>()._animationName; }

	[Fact]
	public void A_tapped_crab_buries_itself_and_comes_back_and_an_untapped_one_eats_Bob_and_counts()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var crab = LevelHost.Place("crab [pos=0.2,0,0]\n  + LevelItem\n      sendEvents = [crab_pressed, crab_eats]\n      sendEventsEnable = [true, true]\n  + LevelCrab\n  graphics\n    + SkeletonAnimation\n  graphics_front\n    + SkeletonAnimation\n  front_ground\n    + tk2dSprite\n" + TouchZone + Trigger);
		int pressed = 0;
		NotificationCenter.getI.addCallback("crab_pressed", s => pressed++);
		// A tap buries the crab, deactivates its trigger and posts crab_pressed once. After 5.6
		// seconds the crab is back in statics with the trigger active.
		crab.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("buries", Animation(crab));
		Assert.False(crab.transform.Find("colliders/trigger").gameObject.activeSelf);
		Assert.Equal(1, pressed);
		Engine.Run(5.6f);
		Assert.Equal("statics", Animation(crab));
		Assert.True(crab.transform.Find("colliders/trigger").gameObject.activeSelf);

		var bob = LevelHost.Bob.GetComponent<BobController>();
		// Bob touching the crab at x 0.2 is grabbed within two seconds and fails, and
		// Crab_10_Times counts 1.
		LevelHost.BobTouches(crab);
		Engine.Run(2f);
		Assert.Equal("grabbed_bob", Animation(crab));
		Assert.True(bob.isFailed);
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("Crab_10_Times"));
	}

	[Fact]
	public void A_tapped_lizard_hides_and_comes_out_of_the_other_bush_and_an_untapped_one_eats_Bob()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		string lizard = "  + LevelItem\n      sendEvents = [lizard_pressed, lizard_eats]\n      sendEventsEnable = [true, true]\n  + LevelPangolin\n  graphics\n    + SkeletonAnimation\n" + TouchZone + Trigger;
		// The second lizard, at x 3, is placed with isActive false and waits in_the_bushes.
		// Tapping the first sends it into the bushes, and 1.6 seconds later the second is out in
		// statics.
		var bushes = LevelHost.Place("bushes\n  pangolin_second [pos=3,0,0]\n" + LevelHost.Indent(lizard.Replace("  + LevelPangolin\n", "  + LevelPangolin\n      isActive = false\n")) + "  pangolin_first [pos=0.2,0,0]\n" + LevelHost.Indent(lizard));
		var first = bushes.transform.Find("pangolin_first").gameObject;
		var second = bushes.transform.Find("pangolin_second").gameObject;
		Assert.Equal("in_the_bushes", Animation(second));

		first.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("disappears_into_the_bushes", Animation(first));
		Engine.Run(1.6f);
		Assert.Equal("statics", Animation(second));

		var bob = LevelHost.Bob.GetComponent<BobController>();
		// Touching the second lizard once it is out fails Bob within three seconds and counts
		// Lizzard_10_Times once.
		LevelHost.BobTouches(second);
		Engine.Run(3f);
		Assert.Equal("grabbed_bob", Animation(second));
		Assert.True(bob.isFailed);
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("Lizzard_10_Times"));
	}

}

public class FlowerAndGhostTests
{
	const string TouchZone = "  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n    + UI_TouchClickZone\n";

	static string Animation(GameObject item) { return item.transform.Find("graphics").GetComponent<SkeletonAnimation>()._animationName; }

	[Fact]
	public void A_tapped_flower_buries_itself_and_an_untapped_one_eats_Bob()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var flower = LevelHost.Place("flower [pos=0.2,0,0]\n  + LevelItem\n      sendEvents = [flower_event]\n      sendEventsEnable = [true]\n  + LevelFlowerKiller\n  graphics\n    + SkeletonAnimation\n" + TouchZone + Trigger);
		int events = 0;
		NotificationCenter.getI.addCallback("flower_event", s => events++);
		// The first tap buries the flower and posts flower_event once. After 5.6 seconds the
		// flower is back in statics.
		flower.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("buries", Animation(flower));
		Assert.Equal(1, events);
		Engine.Run(5.6f);
		Assert.Equal("statics", Animation(flower));

		var bob = LevelHost.Bob.GetComponent<BobController>();
		// Once Bob has touched the flower, a tap no longer saves him: the flower still grabs him,
		// and the flower_event count reaches 2 by the end.
		LevelHost.BobTouches(flower);
		flower.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(2f);
		Assert.Equal("grabbed_bob", Animation(flower));
		Assert.True(bob.isFailed);
		Assert.Equal(2, events);
	}

	[Fact]
	public void A_ghost_comes_on_its_event_and_a_tap_kills_it_else_it_eats_Bob()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		string ghost = "  + LevelItem\n      isEventsObject = true\n      ownEvents = [ghost_comes]\n      ownEventsEnable = [true]\n      sendEvents = [ghost_showed, ghost_hidden]\n      sendEventsEnable = [true, true]\n  + LevelGhost\n  graphics\n    + SkeletonAnimation\n  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n";
		// Two ghosts share one room that also holds a Ghost Clock object. The second copy listens
		// to ghost2_comes instead of ghost_comes.
		var room = LevelHost.Place("room\n  Ghost Clock(Clone)\n    graphics\n      + SkeletonAnimation\n  ghost [pos=3,2,0]\n" + LevelHost.Indent(ghost) + "  ghost2 [pos=4,0,0]\n" + LevelHost.Indent(ghost.Replace("ghost_comes", "ghost2_comes")));
		var first = room.transform.Find("ghost").gameObject;
		NotificationCenter.getI.postNotification("ghost_comes", null);
		Engine.Run(1.1f);
		Assert.Equal("flies", Animation(first));
		// A tap while the ghost flies plays disappears, destroys the ghost within a second and
		// counts Ghosts_20_Times once.
		first.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("disappears", Animation(first));
		Engine.Run(1.1f);
		Assert.True(first == null);
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("Ghosts_20_Times"));

		// Level with Bob and three units away, the ghost eats him only once it reaches him.
		var second = room.transform.Find("ghost2").gameObject;
		LevelHost.Bob.transform.position = new Vector3(1, 0, LevelHost.Bob.transform.position.z);
		NotificationCenter.getI.postNotification("ghost2_comes", null);
		var bob = LevelHost.Bob.GetComponent<BobController>();
		// Bob is still safe after 1.3 seconds and has failed by 3 seconds, when the ghost plays
		// full_after_grabbed.
		Engine.Run(1.3f);
		Assert.False(bob.isFailed);
		Engine.Run(1.7f);
		Assert.Equal("full_after_grabbed", Animation(second));
		Assert.True(bob.isFailed);
	}
}
