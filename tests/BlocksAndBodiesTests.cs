/*
 * Checks physics bodies, floor buttons, bubbles, bridges and tap-driven blocks. Each is placed as
 * a text tree and then driven by posted notifications, tapped touch zones and trigger contacts fed
 * through Engine.Trigger, with time moved on by Engine.Step and Engine.Run. Sent events are
 * counted with NotificationCenter callbacks, so many checks count posts as well as states. Events
 * and Flags write the LevelItem part of each tree, where a "-" name keeps a slot but disables it.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class BlocksAndBodiesTests
{
	/// <summary>
	/// Unlike the barrier tests' zone, this one has no UI_TouchClickZone, just the collider and
	/// tk2dUIItem that Tap needs.
	/// </summary>
	const string TouchZone = "  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n";
	/// <summary>
	/// Builds a LevelItem fragment marked as an events object. For example, Events("turn", "-")
	/// gives ownEvents [turn] enabled and sendEvents [-] disabled.
	/// </summary>
	static string Events(string own, string send) { return "  + LevelItem\n      isEventsObject = true\n      ownEvents = [" + own + "]\n      ownEventsEnable = [" + Flags(own) + "]\n      sendEvents = [" + send + "]\n      sendEventsEnable = [" + Flags(send) + "]\n"; }

	/// <summary>
	/// Maps each comma-separated name to a flag, "-" to false and anything else to true. So "drop,
	/// hold" gives "true, true" and "-, -" gives "false, false".
	/// </summary>
	static string Flags(string names) { return string.Join(", ", System.Array.ConvertAll(names.Split(','), n => n.Trim() == "-" ? "false" : "true")); }

	[Fact]
	public void Physics_bodies_turn_dynamic_on_their_event_or_when_Bob_stays_or_leaves_and_only_once()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		int dynamic = 0;
		NotificationCenter.getI.addCallback("fell", s => dynamic++);
		var box = LevelHost.Place("box\n" + Events("drop, hold", "fell") + "  + Rigidbody2D\n      isKinematic = true\n  + LevelPhysicsObject\n");
		// rigidbodyObject is pointed by hand at the box itself, the object whose Rigidbody2D the
		// events switch.
		box.GetComponent<LevelItem>().rigidbodyObject = box;
		Engine.Step();
		Post("drop");
		Assert.False(box.GetComponent<Rigidbody2D>().isKinematic);
		box.GetComponent<Rigidbody2D>().velocity = Vector2.one;
		// hold makes the body kinematic again and also zeroes the velocity set just before.
		Post("hold");
		Assert.True(box.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal(Vector2.zero, box.GetComponent<Rigidbody2D>().velocity);

		// Shared by the shelf and the ledge: each stays kinematic until Bob has stood on it for
		// stayTime, 1 s, and neither listens to any event.
		string temporary = "  + Rigidbody2D\n      isKinematic = true\n  + LevelTemporaryPhysiscsObject\n      stayTime = 1\n" + Trigger;
		var shelf = LevelHost.Place("shelf\n" + Events("-, -", "fell") + temporary);
		shelf.GetComponent<LevelItem>().rigidbodyObject = shelf;
		var ledge = LevelHost.Place("ledge\n" + Events("-, -", "fell") + temporary);
		ledge.GetComponent<LevelItem>().rigidbodyObject = ledge;
		Engine.Step();
		LevelHost.BobTouches(shelf);
		// At 0.9 s the shelf is still short of stayTime and holds. 0.2 s more passes it, so the
		// shelf falls and the fell count reaches 2.
		Engine.Run(0.9f);
		Assert.True(shelf.GetComponent<Rigidbody2D>().isKinematic);
		Engine.Run(0.2f);
		Assert.False(shelf.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal(2, dynamic);

		LevelHost.BobTouches(ledge);
		// The sensor leaving the ledge's trigger drops it at once, without waiting for stayTime.
		Engine.Trigger(LevelHost.Sensor, At(ledge, "colliders/trigger"), "Exit");
		Assert.False(ledge.GetComponent<Rigidbody2D>().isKinematic);
		// After a second touch and 1.5 s the count is 3, so the ledge posted fell once in all.
		LevelHost.BobTouches(ledge);
		Engine.Run(1.5f);
		Assert.Equal(3, dynamic);
	}

	[Fact]
	public void A_floor_button_is_pressed_by_the_first_body_and_a_return_button_pops_up_when_the_last_leaves()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var button = LevelHost.Place("button\n" + Events("-, -", "pressed, released, changed") + "  + LevelPhysicsButton\n      isReturnButton = true\n  graphics\n    + tk2dSpriteAnimator\n" + Trigger);
		var first = LevelHost.Place(Crate);
		var second = LevelHost.Place(Crate);
		var log = LevelHost.Place("log\n  colliders\n    + Rigidbody2D\n        isKinematic = true\n    c\n      + BoxCollider2D");
		int pressed = 0, released = 0;
		NotificationCenter.getI.addCallback("pressed", s => pressed++);
		NotificationCenter.getI.addCallback("released", s => released++);
		Engine.Step();
		// The log, whose body is kinematic, leaves the button up.
		LevelHost.Touch(log, "colliders/c", button, "colliders/trigger");
		Assert.False(button.GetComponent<LevelPhysicsButton>().pressed());
		LevelHost.Touch(first, "colliders/c", button, "colliders/trigger");
		LevelHost.Touch(second, "colliders/c", button, "colliders/trigger");
		// Two crates post pressed once: the first body presses the button and the second adds
		// nothing.
		Assert.Equal(1, pressed);
		Assert.Equal("press", button.transform.Find("graphics").GetComponent<tk2dSpriteAnimator>().CurrentClipName);
		// As a return button it stays down until the last body leaves. The first exit posts no
		// released; the second one does.
		Engine.Trigger(At(first, "colliders/c"), At(button, "colliders/trigger"), "Exit");
		Assert.Equal(0, released);
		Engine.Trigger(At(second, "colliders/c"), At(button, "colliders/trigger"), "Exit");
		Assert.Equal(1, released);
		Assert.False(button.GetComponent<LevelPhysicsButton>().pressed());
	}

	[Fact]
	public void A_bubble_platform_pulls_Bob_to_its_middle_and_blows_his_bubble_and_an_anti_bubble_area_pops_it()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var bob = LevelHost.Bob.GetComponent<BobController>();
		float x = bob.transform.position.x;
		// The platform sits half a unit ahead of Bob's x, so the pull toward its middle can be
		// measured to three decimals.
		var platform = LevelHost.Place("bubbles [pos=" + (x + 0.5f) + ",0,0]\n" + Events("-", "caught") + "  + LevelBubblePlatform\n" + Graphics + Trigger);
		int caught = 0;
		NotificationCenter.getI.addCallback("caught", s => caught++);
		Engine.Step();
		LevelHost.BobTouches(platform);
		Engine.Run(0.6f);
		Assert.Equal(x + 0.5f, bob.transform.position.x, 3);
		Assert.Equal(1, caught);
		Assert.True(bob.isInBubble);
		Assert.Equal("bursting_bubble", platform.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);

		var area = LevelHost.Place("no_bubbles\n  + LevelItem\n  + LevelAntiBubblesArea\n" + Trigger);
		Engine.Step();
		// The anti-bubble area pops the bubble at once, with no time run.
		LevelHost.BobTouches(area);
		Assert.False(bob.isInBubble);
		Assert.Equal("in_bubble_finish", bob.bob._animationName);
	}

	[Fact]
	public void A_bridge_jolts_under_Bob_and_breaks_after_its_time_or_at_once_when_he_steps_off()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		// Each bridge has a trigger collider on its root, which Engine.Trigger is fed directly,
		// and a solid floor under colliders that is switched off when it breaks.
		string bridge = "  + LevelItem\n  + BoxCollider2D\n      isTrigger = true\n  + ColliderExtension\n  + LevelBreakingBridge\n      waitingTime = 1\n" + Graphics + "  colliders\n    floor\n      + BoxCollider2D\n";
		var slow = LevelHost.Place("slow\n" + bridge);
		var quick = LevelHost.Place("quick\n" + bridge);
		Engine.Step();
		Engine.Trigger(LevelHost.Sensor, slow.GetComponent<Collider2D>());
		Assert.Equal("jolting_bob_go", slow.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		// waitingTime is 1 s. By 1.1 s the floor is off, and by 2.2 s the bridge object is
		// destroyed.
		Engine.Run(1.1f);
		Assert.False(slow.transform.Find("colliders/floor").gameObject.activeSelf);
		Engine.Run(1.1f);
		Assert.True(slow == null);

		Engine.Trigger(LevelHost.Sensor, quick.GetComponent<Collider2D>());
		// Stepping off before the time runs out breaks the bridge at once.
		Engine.Trigger(LevelHost.Sensor, quick.GetComponent<Collider2D>(), "Exit");
		Assert.Equal("breaks", quick.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.False(quick.transform.Find("colliders/floor").gameObject.activeSelf);
	}

	[Fact]
	public void A_tapped_magic_block_flies_turning_to_its_place_and_turns_solid_there()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// target_position is a sibling of the block at x 5, the point where the block is expected
		// to land.
		var set = LevelHost.Place("part\n  target_position [pos=5,0,0]\n  block\n    + LevelItem\n        sendEvents = [placed]\n        sendEventsEnable = [true]\n    + LevelMagicBlock\n" + LevelHost.Indent(Graphics + TouchZone + "  colliders\n    c\n      + BoxCollider2D\n"));
		var block = set.transform.Find("block");
		int placed = 0;
		NotificationCenter.getI.addCallback("placed", s => placed++);
		Engine.Step();
		Assert.False(block.Find("colliders/c").GetComponent<BoxCollider2D>().enabled);
		block.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		// placed is posted at the tap itself, before the flight.
		Assert.Equal(1, placed);
		Engine.Run(0.5f);
		// Midway the block is turned. By 1.1 s it sits at (5, 0), upright, with its collider on.
		Assert.NotEqual(0f, block.eulerAngles.z);
		Engine.Run(0.6f);
		Assert.Equal(new Vector2(5, 0), (Vector2)block.position);
		Assert.Equal(0f, block.eulerAngles.z, 2);
		Assert.True(block.Find("colliders/c").GetComponent<BoxCollider2D>().enabled);
	}

	[Fact]
	public void Tapping_a_vanishing_block_hides_it_and_brings_its_pair_and_a_locked_one_waits_for_its_event()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		string block = "  + LevelBlockDisappear\n      connectedBlock = null\n      red = null\n" + Graphics + TouchZone + "  colliders\n    c\n      + BoxCollider2D\n";
		// Replace slips an isBLock = true line in before red, in the first block only. So the
		// first block is locked until unlock, and the second has no events.
		var pair = LevelHost.Place("pair\n  first\n" + LevelHost.Indent(Events("unlock", "hidden") + block.Replace("      red", "      isBLock = true\n      red")) + "  second\n" + LevelHost.Indent(Events("-", "-") + block));
		var first = pair.transform.Find("first");
		var second = pair.transform.Find("second");
		int hidden = 0;
		NotificationCenter.getI.addCallback("hidden", s => hidden++);
		Engine.Step();
		// The stub's Press gives false only when the item, its object or its collider is off, so
		// the locked block has switched its touch zone off.
		Assert.False(first.Find("touch_zone").GetComponent<tk2dUIItem>().Press());
		Post("unlock");
		first.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal(1, hidden);
		Assert.False(first.Find("colliders/c").gameObject.activeSelf);
		// Hiding the first block brings the second: its collider turns on as the first's turns
		// off.
		Assert.True(second.Find("colliders/c").gameObject.activeSelf);
		Engine.Run(1.1f);
		Assert.Equal("no_unit", first.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.Equal("unit_has", second.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		second.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.True(first.Find("colliders/c").gameObject.activeSelf);
	}

	[Fact]
	public void Tapped_stones_and_ice_cubes_break_post_their_event_and_go_and_snow_keeps_a_cube_whole_until_it_slides_off()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// The extra line, at field depth, gives the SkeletonAnimation that Graphics adds an
		// _animationName of breaking.
		string breakable = Graphics + "        _animationName = breaking\n" + TouchZone + "  colliders\n    c\n      + BoxCollider2D\n";
		var stone = LevelHost.Place("stone\n" + Events("-", "broken") + "  + Rigidbody2D\n  + LevelBreakableStone\n" + breakable);
		var cube = LevelHost.Place("cube\n" + Events("-", "broken") + "  + LevelIcecube\n" + breakable);
		var snowy = LevelHost.Place("snowy\n" + Events("-", "broken") + "  + LevelIcecube\n      ShowSnowOnCube = true\n  SnowOnCubeAnim\n    + SkeletonAnimation\n" + breakable);
		int broken = 0;
		NotificationCenter.getI.addCallback("broken", s => broken++);
		Engine.Step();
		stone.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		cube.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		// After one stone and one cube the achievement count is "1", so just one of the two taps
		// counted.
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("Ice_Blocks_200_Times"));
		snowy.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		// Snow keeps the snowy cube whole: its collider stays on and it posts no broken, which is
		// why the count is 2 after 1.1 s.
		Assert.True(snowy.transform.Find("colliders/c").gameObject.activeSelf);
		Engine.Run(1.1f);
		Assert.Equal(2, broken);
		Assert.True(stone == null);
		Assert.True(cube == null);
		// show_cube, fired on the snow's animation, lets the next tap break the cube.
		snowy.transform.Find("SnowOnCubeAnim").GetComponent<SkeletonAnimation>().state.FireEvent(0, "show_cube");
		snowy.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.False(snowy.transform.Find("colliders/c").gameObject.activeSelf);
	}

	[Fact]
	public void A_broken_purple_cube_grows_back_in_its_place()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var cube = LevelHost.Place("purple [pos=2,3,0]\n  + Rigidbody2D\n  + LevelItem\n  + LevelPurpleIcecube\n" + Graphics + "        _animationName = breaking\n" + TouchZone + "  colliders\n    c\n      + BoxCollider2D\n");
		Engine.Step();
		cube.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1.1f);
		Assert.True(cube == null);
		// FindObjectOfType can only find the regrown cube, because the tapped one is already
		// destroyed.
		var grown = Object.FindObjectOfType<LevelPurpleIcecube>();
		Assert.Equal(new Vector2(2, 3), (Vector2)grown.transform.position);
		Assert.True(grown.transform.Find("touch_zone").gameObject.activeSelf);
	}

	[Fact]
	public void An_angle_turns_a_quarter_on_each_event_either_way_and_a_mask_stretches_to_its_baseline()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var angle = LevelHost.Place("angle\n" + Events("turn", "-") + "  + LevelAngle\n");
		Engine.Step();
		// The second turn is posted while the first is running and is dropped. After 0.6 s the
		// angle is 90, not 180, and the next post takes it to 180.
		Post("turn");
		Post("turn");
		Engine.Run(0.6f);
		Assert.Equal(90f, angle.transform.eulerAngles.z, 2);
		Post("turn");
		Engine.Run(0.6f);
		Assert.Equal(180f, angle.transform.eulerAngles.z, 2);

		var left = LevelHost.Place("left\n" + Events("turn_left", "-") + "  + LevelAngle\n      rotateToLeft = true\n");
		Engine.Step();
		Post("turn_left");
		Engine.Run(0.2f);
		// Turning left goes below 0, so eulerAngles.z reads above 270 midway and ends at 270.
		Assert.True(left.transform.eulerAngles.z > 270f);
		Engine.Run(0.4f);
		Assert.Equal(270f, left.transform.eulerAngles.z, 2);

		// The baseline child sits 1.5 below the mask. The stub's tiled sprite starts at 100 by
		// 100, so the 150 after the first step comes from LevelMaskGraphicsItem.
		var mask = LevelHost.Place("mask [pos=0,3,0]\n  + tk2dTiledSprite\n  + LevelMaskGraphicsItem\n  baseLineObject [pos=0,-1.5,0]");
		Engine.Step();
		Assert.Equal(150f, mask.GetComponent<tk2dTiledSprite>().dimensions.x, 2);
	}
}
