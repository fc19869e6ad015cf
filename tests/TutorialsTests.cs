/*
 * Tests for the tutorial scripts, each started on level 1, 3. Each test places the scenery that a
 * tutorial component uses, steps the engine once so the component can initialise, and then drives
 * touches, taps and notifications. It checks skins, animation names and how many times a
 * notification is posted.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class TutorialsTests
{
	/// <summary>
	/// The "graphics" child's SkeletonAnimation, which the asserts read the current animation name
	/// from.
	/// </summary>
	static SkeletonAnimation Graphics(GameObject go) { return go.transform.Find("graphics").GetComponent<SkeletonAnimation>(); }

	[Fact]
	public void The_first_tutorial_wakes_Bob_in_pajamas_runs_the_tv_and_a_bird_comes_for_the_plate()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var tv = LevelHost.Place("tv_anim\n  graphics\n    + SkeletonAnimation\n        _animationName = turns_on");
		var bird = LevelHost.Place("fly_bird2\n  graphics\n    + SkeletonAnimation");
		var birdTrigger = LevelHost.Place("bird_trigger\n" + BobTrigger);
		var plate = LevelHost.Place("plate\n  colliders\n    c\n      + BoxCollider2D");
		LevelHost.Place("tutorial\n  + LevelTutorialOne");
		var bob = LevelHost.Bob.GetComponent<BobController>();
		// A single step is enough for LevelTutorialOne to dress Bob in pajamas, start him in the
		// sink pose and hide the bird.
		Engine.Step();
		Assert.Equal("pajamas", bob.specialSkin);
		Assert.Equal("in_sink_statics", bob.bob._animationName);
		Assert.False(bird.activeSelf);
		Engine.Run(1.1f);
		Assert.Equal("working", Graphics(tv).AnimationName);
		// The plate reaching bird_trigger is what releases the bird; it starts flying, then sits
		// 1.1 seconds later.
		LevelHost.Touch(plate, "colliders/c", birdTrigger, "colliders/trigger");
		Assert.True(bird.activeSelf);
		Assert.Equal("flying", Graphics(bird).AnimationName);
		Engine.Run(1.1f);
		Assert.Equal("sits", Graphics(bird).AnimationName);
		// Posting Open_Screen_Door switches the saved skin to "easy" and sets Bob's animation to
		// "go".
		Post("Open_Screen_Door");
		Assert.Equal("easy", SavesManager.getI.getCurrentSkin());
		Assert.Equal("go", bob.bob._animationName);
	}

	[Fact]
	public void The_wardrobe_tutorial_opens_the_shop_and_wearing_the_easy_outfit_ends_the_level()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var tutorial = LevelHost.Place("wardrobe_tutorial\n  + BoxCollider2D\n      isTrigger = true\n  + ColliderExtension\n  + LevelTutorialTwo");
		int told = 0, completed = 0;
		NotificationCenter.getI.addCallback("Show_Shop_Tutorial", s => told++);
		NotificationCenter.getI.addCallback("level_completed", s => completed++);
		Engine.Step();
		// The sensor entering the tutorial's own trigger opens the Shop in tutorial mode.
		Engine.Trigger(LevelHost.Sensor, tutorial.GetComponent<Collider2D>());
		var shop = GameObject.Find("Shop").GetComponent<UI_Shop>();
		Assert.True(shop.isTutorialMode);
		Engine.Run(0.6f);
		Assert.NotNull(GameObject.Find("Shop Tutorial"));
		shop.skinsContainer.transform.Find("easy").GetComponent<tk2dUIItem>().Tap();
		// 1.4 seconds after the easy outfit is tapped, the shop is closed but the level is not yet
		// complete; after another 1.1 seconds, completion and the shop tutorial notice have each
		// been posted exactly once.
		Engine.Run(1.4f);
		Assert.False(shop.isEnabled);
		Assert.Equal(0, completed);
		Engine.Run(1.1f);
		Assert.Equal(1, told);
		Assert.Equal(1, completed);
	}

	[Fact]
	public void The_fourth_tutorial_opens_the_gear_door_once_the_second_and_third_stars_are_taken()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.Place("tutorial\n  + LevelTutorialFour");
		var stars = new GameObject[3];
		for (int i = 0; i < 3; i++)
			stars[i] = LevelHost.Place("Star" + (i + 1) + " [pos=" + (2 + i) + ",2,0]\n  + BoxCollider\n  + tk2dUIItem\n  + LevelItem\n      sendEvents = [touched, star_collected, taken]\n      sendEventsEnable = [false, true, false]\n  + LevelCollectableStar\n  anims [inactive]\n    + SkeletonAnimation\n        _animationName = take\n  graphics");
		int opened = 0;
		NotificationCenter.getI.addCallback("Activate_Gear_Door2", s => opened++);
		Engine.Step();
		stars[0].GetComponent<tk2dUIItem>().Tap();
		stars[1].GetComponent<tk2dUIItem>().Tap();
		// With two of the three stars taken, the gear door stays shut; taking the third opens it
		// once.
		Engine.Run(3f);
		Assert.Equal(0, opened);
		stars[2].GetComponent<tk2dUIItem>().Tap();
		Engine.Run(3f);
		Assert.Equal(1, opened);
	}

	[Fact]
	public void Bob_drinks_the_juice_which_then_lands_on_the_table_and_a_lizard_hint_shows_after_two_restarts()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var juice = LevelHost.Place("juice\n  + Rigidbody2D\n  + BoxCollider2D\n      isTrigger = true\n  + ColliderExtension\n  + LevelItem\n  + LevelTutorialJuice\n  graphics\n    + SkeletonAnimation\n  colliders\n    c\n      + BoxCollider2D");
		var table = LevelHost.Place("Juice Trigger\n  colliders\n    c\n      + BoxCollider2D");
		Engine.Step();
		Assert.Equal("juice_has", Graphics(juice).AnimationName);
		Engine.Trigger(LevelHost.Sensor, juice.GetComponent<Collider2D>());
		Assert.Equal("drinks", Graphics(juice).AnimationName);
		// The juice is given a velocity of (1,1) before it touches the table collider.
		juice.GetComponent<Rigidbody2D>().velocity = Vector2.one;
		Engine.Trigger(juice.GetComponent<Collider2D>(), table.transform.Find("colliders/c").GetComponent<Collider2D>());
		Assert.Equal("jumps_on_the_table", Graphics(juice).AnimationName);
		// On the table the juice turns kinematic and its solid collider child is disabled.
		Assert.True(juice.GetComponent<Rigidbody2D>().isKinematic);
		Assert.False(juice.transform.Find("colliders/c").gameObject.activeSelf);

		int hints = 0;
		NotificationCenter.getI.addCallback("Show_Hint2", s => hints++);
		// With the restart count at 2, touching hint2_trigger posts Show_Hint2 exactly once.
		SavesManager.getI._numRestart = 2;
		var hintTrigger = LevelHost.Place("hint2_trigger\n" + BobTrigger);
		LevelHost.Place("first_meeting\n  + LevelLizardFirstMeeting");
		Engine.Step();
		LevelHost.BobTouches(hintTrigger);
		Assert.Equal(1, hints);
	}
}
