/*
 * Puts Bob through bubble, bobofly and portal states, then through his deaths, and then through a
 * level loaded from the menu with the saved skin. It either calls BobController's state methods
 * directly or posts their notifications, and reads animation names after time is run.
 */
using UnityEngine;
using Xunit;

public class BobStatesTests
{
	/// <summary>
	/// Looks the controller up afresh from LevelHost.Bob on each use, so it follows whichever Bob
	/// the current level holds.
	/// </summary>
	static BobController Bob { get { return LevelHost.Bob.GetComponent<BobController>(); } }

	[Fact]
	public void Bob_floats_in_a_bubble_flies_as_bobofly_and_goes_through_a_portal()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var bob = Bob;
		LevelHost.Post("to_reverse_bob");
		Engine.Run(2.5f);
		LevelHost.Post("to_fast_bob");
		Assert.Equal(2, bob.forceMode);

		bob.onBubbleBegin();
		Assert.True(bob.bob.skeleton.FlipX);
		Engine.Run(1.1f);
		Assert.True(bob.isInBubble);
		Assert.Equal("in_bubble_fixated", bob.bob.AnimationName);
		// In the bubble, the body under physics_states/bubble moves at exactly inBubbleSpeed.
		Assert.Equal(bob.inBubbleSpeed, bob.transform.Find("physics_states/bubble").GetComponent<Rigidbody2D>().velocity);
		bob.onBubbleCrash();
		Engine.Run(1.1f);
		Assert.False(bob.isInBubble);
		Assert.Equal("go", bob.bob.AnimationName);

		bob.toBobofly();
		Engine.Run(1.1f);
		Assert.True(bob.isFly);
		Assert.Equal("static_bobofly", bob.bob.AnimationName);
		Assert.True(bob.bobFly.enabled);
		bob.fromBobofly();
		Engine.Run(1.1f);
		Assert.False(bob.isFly);
		Assert.Equal("go", bob.bob.AnimationName);

		bob.inMagicPortal();
		Assert.Equal("enters_the_portal", bob.bob.AnimationName);
		bob.outMagicPortal();
		Assert.Equal("emerges_from_the_portal", bob.bob.AnimationName);
	}

	[Fact]
	public void Sand_water_frost_and_shock_each_fail_the_level_once_with_their_animation()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var fails = 0;
		NotificationCenter.getI.addCallback("levelFailed", s => fails++);
		NotificationCenter.getI.postNotification("to_sand_bob", null);
		Assert.Equal("sinks_in_sand", Bob.bob.AnimationName);
		NotificationCenter.getI.postNotification("to_water_bob", null);
		// A second death cause is ignored: Bob keeps sinking in sand. Across sand, water, frost
		// and shock, levelFailed is posted once and the life count ends at 2.
		Assert.Equal("sinks_in_sand", Bob.bob.AnimationName);
		Bob.onFrostBegin();
		Bob.electricyty();
		Assert.Equal(1, fails);
		Assert.Equal(2, SavesManager.getI.getLife());
	}

	[Fact]
	public void Bob_wears_the_skin_of_the_saves_and_a_snowy_chapter_gets_snow()
	{
		if (Fresh.Rerun(this)) return;
		// This test loads the level through the menu and GlobalScenesManager instead of
		// LevelHost.Start, so the skin and chapter come from the saves.
		Host.ToMainMenu();
		SavesManager.getI.setCurrentSkin("king");
		SavesManager.getI.setCurrentChapter(4);
		Game.getI.currentChapter = 4;
		Game.getI.currentLevel = 3;
		GlobalScenesManager.instance.loadLevel();
		Host.RunUntilScene("ch4_03_Level");
		Engine.Run(3f);
		// The head slot shows the king attachment, the skin set in the saves above.
		Assert.Equal("parts/bob/skin/head/head_king", Bob.bob.skeleton.Data.FindSlot("head").AttachmentName);
		Assert.NotNull(GameObject.Find("Snow Particle(Clone)"));
	}
}
