/*
 * Tests level mechanisms driven by posted events and taps: a timed sliding door, a toggling switch
 * door, a trigger that reports Bob until switched off, an event that hides graphics, a lever that
 * can be locked, and the magic fly that makes Bob fly to a tapped point. Each mechanism is
 * described to LevelHost.Place as text, with LevelItem fields listing the events it listens to and
 * sends. Results are read from child transforms, callbacks counted through NotificationCenter, and
 * BobController state.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class SwitchesTests
{
	[Fact]
	public void Doors_open_and_close_on_their_events_over_their_time_and_a_switch_door_toggles()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var door = LevelHost.Place("door\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [door_open, door_close]\n      ownEventsEnable = [true, true]\n  + LevelDoor\n      isOpened = false\n      openPositionY = 2\n      completeTime = 1\n  door");
		// With completeTime 1 and openPositionY 2, the door is about halfway, near y 1, after 0.5
		// seconds and exactly at 2 after 1.1 seconds. Closing brings it back to 0.
		Post("door_open");
		Engine.Run(0.5f);
		Assert.InRange(door.transform.Find("door").localPosition.y, 0.9f, 1.1f);
		Engine.Run(0.6f);
		Assert.Equal(2f, door.transform.Find("door").localPosition.y);
		Post("door_close");
		Engine.Run(1.1f);
		Assert.Equal(0f, door.transform.Find("door").localPosition.y);

		// The switch door's child starts at x 3. The first door_switch moves it to 0 and the
		// second moves it back to 3.
		var toggled = LevelHost.Place("switch_door\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [door_switch]\n  + LevelDoorSwitch\n      openPositionX = 3\n  door [pos=3,0,0]");
		Post("door_switch");
		Engine.Run(1.1f);
		Assert.Equal(0f, toggled.transform.Find("door").localPosition.x);
		Post("door_switch");
		Engine.Run(1.1f);
		Assert.Equal(3f, toggled.transform.Find("door").localPosition.x);
	}

	[Fact]
	public void A_trigger_tells_of_Bob_until_it_is_switched_off_and_an_event_hides_graphics()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var trigger = LevelHost.Place("trigger\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [trigger_on, trigger_off]\n      ownEventsEnable = [true, true]\n      sendEvents = [bob_here]\n      sendEventsEnable = [true]\n  + LevelTrigger\n" + Trigger);
		int told = 0;
		NotificationCenter.getI.addCallback("bob_here", s => told++);
		// bob_here is sent once per touch while the trigger is on. trigger_off suppresses it and
		// trigger_on restores it, so the count goes 1, 1, 2.
		LevelHost.BobTouches(trigger);
		Assert.Equal(1, told);
		Post("trigger_off");
		LevelHost.BobTouches(trigger);
		Assert.Equal(1, told);
		Post("trigger_on");
		LevelHost.BobTouches(trigger);
		Assert.Equal(2, told);

		var sign = LevelHost.Place("sign\n  + LevelHideToAlphaSpineAnim\n      EventName = hide_sign\n  graphics");
		// hide_sign deactivates the graphics child at once, without any run.
		Post("hide_sign");
		Assert.False(sign.transform.Find("graphics").gameObject.activeSelf);
	}

	[Fact]
	public void A_lever_switches_on_a_tap_while_active_and_tells_it()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var lever = LevelHost.Place("lever\n  + BoxCollider\n  + tk2dUIItem\n  + UI_TouchClickZone\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [lever_lock]\n      ownEventsEnable = [true]\n      sendEvents = [lever_switched]\n      sendEventsEnable = [true]\n  + LevelLever\n  graphics");
		int switched = 0;
		NotificationCenter.getI.addCallback("lever_switched", s => switched++);
		// A tap switches the lever once, clears isLeft and moves the graphics to x 0.23 within a
		// second. After lever_lock a tap sends nothing and the cursor state is arrow.
		lever.GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		Assert.Equal(1, switched);
		Assert.False(lever.GetComponent<LevelLever>().isLeft);
		Assert.Equal(0.23f, lever.transform.Find("graphics").localPosition.x, 2);

		Post("lever_lock");
		lever.GetComponent<tk2dUIItem>().Tap();
		Assert.Equal(1, switched);
		Assert.Equal("arrow", lever.GetComponent<UI_TouchClickZone>().cursorState);
	}

	[Fact]
	public void A_magic_fly_turns_Bob_into_a_bobofly_that_flies_to_a_tap_in_the_fly_area()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var area = LevelHost.Place("fly_area [pos=2,2,0]\n  + BoxCollider\n  + tk2dUIItem\n  + UI_TouchClickZone\n  + LevelItem\n      isEventsObject = true\n  + LevelMagicFlyArea\n  colliders\n    c\n      + BoxCollider2D\n          size = (4, 4)\n      + ColliderExtension");
		var fly = LevelHost.Place("magic_fly\n  + LevelItem\n  + LevelMagicFly\n  graphics\n    + SkeletonAnimation\n" + Trigger);
		var bob = LevelHost.Bob.GetComponent<BobController>();
		// The fly area's tap collider starts disabled. Bob touching the fly enables it, sets isFly
		// and switches the fly's animation to off.
		Assert.False(area.GetComponent<BoxCollider>().enabled);

		LevelHost.BobTouches(fly);
		Assert.True(bob.isFly);
		Assert.Equal("off", fly.transform.Find("graphics").GetComponent<SkeletonAnimation>()._animationName);
		Assert.True(area.GetComponent<BoxCollider>().enabled);
		Engine.Run(1.1f);

		// A tap in the area creates a Bobofly Flag. Within three seconds Bob is within 0.1 of (2,
		// 2.2) and the flag is gone.
		area.GetComponent<tk2dUIItem>().Tap();
		Assert.NotNull(GameObject.Find("Bobofly Flag(Clone)"));
		Engine.Run(3f);
		Assert.InRange(Vector2.Distance(bob.transform.position, new Vector2(2f, 2.2f)), 0f, 0.1f);
		Assert.Null(GameObject.Find("Bobofly Flag(Clone)"));
	}
}
