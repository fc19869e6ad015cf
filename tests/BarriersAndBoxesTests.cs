/*
 * Builds barriers, a fake exit, interactive toys and the magic box as text trees with
 * LevelHost.Place. It then drives them by posting notifications, firing spine events, tapping
 * touch zones and letting Bob touch triggers. The checks read animation names, which objects are
 * active or destroyed, counted notifications, and whether Bob fails.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class BarriersAndBoxesTests
{
	/// <summary>
	/// A touch zone child, indented to sit right under the placed root, carrying the collider that
	/// tk2dUIItem.Press checks and a UI_TouchClickZone.
	/// </summary>
	const string TouchZone = "  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n    + UI_TouchClickZone\n";

	[Fact]
	public void Switching_the_current_moves_it_to_the_other_barrier_which_then_shocks_Bob()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		string barrier = "  + LevelSwitchElectricity\n  graphics\n    + SkeletonAnimation\n        _animationName = current_low_on\n" + Trigger;
		// {0} is the only format slot, and it enables flip. The first barrier is given "true" and
		// listens; the second is given "false". On, off and every send event stay disabled for
		// both.
		string events = "  + LevelItem\n      isEventsObject = true\n      ownEvents = [flip, on, off]\n      ownEventsEnable = [{0}, false, false]\n      sendEvents = [flipped, is_on, is_off]\n      sendEventsEnable = [false, false, false]\n";
		// LevelHost.Indent pushes each barrier's lines one level deeper, so they land under the
		// first or second node of current.
		var pair = LevelHost.Place("current\n  first\n" + LevelHost.Indent(string.Format(events, "true") + barrier) + "  second\n" + LevelHost.Indent(string.Format(events, "false") + barrier));
		Post("flip");
		Engine.Run(1.5f);
		Assert.False(pair.transform.Find("first").GetComponent<LevelSwitchElectricity>().isOn);
		var bob = LevelHost.Bob.GetComponent<BobController>();
		// After the flip, the first barrier no longer harms Bob and the second shocks him, which
		// shows the current moved across.
		LevelHost.BobTouches(pair.transform.Find("first").gameObject);
		Assert.False(bob.isFailed);
		LevelHost.BobTouches(pair.transform.Find("second").gameObject);
		Assert.True(bob.isFailed);
		Assert.Equal("electric_shock", bob.bob._animationName);
	}

	[Fact]
	public void A_fake_door_shown_on_its_event_gives_way_to_the_real_exit()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var exit = GameObject.Find("exit");
		var fake = LevelHost.Place("fake\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [show_exit, hide_exit]\n      ownEventsEnable = [true, true]\n  + LevelFakeExit\n      show_exit_door = true\n  graphics\n    + SkeletonAnimation\n  pointer\n    + SkeletonAnimation\n  Trigger\n    + LevelItem\n    + LevelTrigger\n" + LevelHost.Indent(Trigger));
		// One step after the fake is placed, the level's exit is expected hidden and the fake's
		// graphics switched off until its event arrives.
		Engine.Step();
		Assert.False(exit.activeSelf);
		Assert.False(fake.transform.Find("graphics").GetComponent<SkeletonAnimation>().enabled);
		Post("show_exit");
		// The trigger turns on as soon as show_exit is posted. The real exit takes over only after
		// time has run.
		Assert.True(fake.transform.Find("Trigger").gameObject.activeSelf);
		Engine.Run(1.2f);
		Assert.True(exit.activeSelf);
		Assert.False(fake.activeSelf);
	}

	[Fact]
	public void A_toy_plays_its_clicks_in_turn_hands_out_its_star_and_one_waits_for_its_event()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var toy = LevelHost.Place("toy\n  + LevelItem\n      ownEvents = [special, none, start]\n      ownEventsEnable = [false, false, false]\n      sendEvents = [star_shown, star_hidden, toy_done]\n      sendEventsEnable = [true, true, true]\n  + LevelInteractiveAnimation\n  graphics\n    + SkeletonAnimation\n" + TouchZone);
		var graphics = toy.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		var zone = toy.transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		Engine.Step();
		Assert.Equal("static_1", graphics.AnimationName);
		int stars = 0, done = 0;
		NotificationCenter.getI.addCallback("star_shown", s => stars++);
		NotificationCenter.getI.addCallback("toy_done", s => done++);
		// FireEvent stands in for a spine event from the clip. star_shown is expected straight
		// away, with no step needed.
		graphics.state.FireEvent(0, "show_star");
		Assert.Equal(1, stars);
		graphics.state.FireEvent(0, "hide_star");
		// 1.05 s after hide_star, toy_done has been posted exactly once.
		Engine.Run(1.05f);
		Assert.Equal(1, done);
		zone.Tap();
		Assert.Equal("click_1", graphics.AnimationName);
		zone.Tap();
		Assert.Equal("click_2", graphics.AnimationName);
		graphics.state.FireEvent(0, "show_star");
		Assert.Equal(2, stars);
		// While a star is out, its touch zone is hidden so it can't be tapped. hide_star brings
		// the zone back.
		Assert.False(zone.gameObject.activeSelf);
		graphics.state.FireEvent(0, "hide_star");
		Assert.True(zone.gameObject.activeSelf);

		var waiting = LevelHost.Place("snow\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [special, none, melt]\n      ownEventsEnable = [false, false, true]\n      sendEventsEnable = [false, false, false]\n  + LevelInteractiveAnimation\n      isAnimationOnEvent = true\n  graphics\n    + SkeletonAnimation\n" + TouchZone);
		Engine.Step();
		var snow = waiting.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		// With isAnimationOnEvent the clip waits at timeScale 0. Only the third event slot is
		// enabled, and posting its name, melt, sets the speed to 1.
		Assert.Equal(0f, snow.timeScale);
		Post("melt");
		Assert.Equal(1f, snow.timeScale);
	}

	[Fact]
	public void The_magic_box_turns_frog_to_skeleton_to_bumblebee_to_key_and_the_key_opens_the_door()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var keyTrigger = LevelHost.Place("KeyTrigger\n  + LevelItem\n  + LevelTrigger\n" + Trigger);
		var door = LevelHost.Place("DoorForGoldenKey\n  graphics\n    + SkeletonAnimation");
		var buttonDoors = LevelHost.Place("doors_for_button\n  + LevelItem\n      ownEvents = [a, b, c]\n      ownEventsEnable = [false, false, false]\n      sendEventsEnable = [false, false, false]\n  + LevelInteractiveAnimation\n  graphics\n    + SkeletonAnimation\n" + TouchZone);
		var box = LevelHost.Place("box\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [magic]\n      ownEventsEnable = [true]\n  + LevelMagicBox\n  graphics\n    + SkeletonAnimation\n  Frog\n  skeleton\n    graphics\n  bumblebee\n  key\n    graphics\n      + SkeletonAnimation");
		Engine.Step();
		int disabled = 0;
		NotificationCenter.getI.addCallback("disable_button", s => disabled++);
		var key = box.transform.Find("key").gameObject;
		Assert.True(box.transform.Find("Frog").gameObject.activeSelf);
		// Two posts in a row check a repeated event during a change. After 0.7 s Find gives null
		// for Frog, so the frog was destroyed rather than hidden, and the skeleton is shown.
		Post("magic");
		Post("magic");
		Engine.Run(0.7f);
		Assert.Null(box.transform.Find("Frog"));
		Assert.True(box.transform.Find("skeleton").gameObject.activeSelf);
		Engine.Run(1.5f);
		Post("magic");
		Engine.Run(2.2f);
		Post("magic");
		Engine.Run(0.7f);
		Assert.True(key.activeSelf);
		// Reaching the key posts disable_button once and plays close on the separate button doors.
		Assert.Equal(1, disabled);
		Assert.Equal("close", buttonDoors.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);

		LevelHost.BobTouches(keyTrigger);
		Assert.Equal("open", key.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Engine.Run(1.1f);
		Assert.Equal("rises_door", door.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Engine.Run(1.1f);
		// The == here goes through UnityEngine.Object's operator, which counts a destroyed object
		// as null; Assert.Null compares the reference only.
		Assert.True(key == null);
		Assert.True(door == null);
	}
}
