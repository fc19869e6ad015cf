/*
 * Checks timed and triggered hazards by advancing engine time in chosen steps: a fire that burns
 * in intervals, a bomb lever that works once per returned bomb, the eagle boss and its log, and
 * the fire rings with the fast-finish achievement. Each step's length is picked to land just past
 * the point where the next animation or state change is expected.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class FiresAndEagleTests
{
	[Fact]
	public void A_timed_fire_burns_and_goes_out_in_turn_and_burns_Bob_only_while_lit()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var fire = LevelHost.Place("fire\n  + LevelItem\n  + LevelFireInterval\n      delayBeforeStart = 0.5\n      fireTime = 2\n      interval = 1\n  graphics\n    + SkeletonAnimation\n    + MeshRenderer\n" + Trigger);
		var colliders = fire.transform.Find("colliders").gameObject;
		// Elapsed time is 0.4 s, still under the 0.5 s delayBeforeStart, so nothing is drawn yet.
		Engine.Run(0.4f);
		Assert.False(fire.transform.Find("graphics").GetComponent<MeshRenderer>().enabled);
		// Elapsed time is now 1.6 s, inside the 2 s burn that began at 0.5 s.
		Engine.Run(1.2f);
		Assert.True(colliders.activeSelf);
		Assert.Equal("looped_fire", fire.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		// At 2.6 s the burn has ended, so the colliders are off and Bob's touch right after must
		// not fail him.
		Engine.Run(1f);
		Assert.False(colliders.activeSelf);
		var bob = LevelHost.Bob.GetComponent<BobController>();
		LevelHost.BobTouches(fire);
		Assert.False(bob.isFailed);
		// At 4.7 s the 1 s pause is over and the fire is lit again, so the same touch now fails
		// Bob.
		Engine.Run(2.1f);
		Assert.True(colliders.activeSelf);
		LevelHost.BobTouches(fire);
		Assert.True(bob.isFailed);
	}

	[Fact]
	public void The_bomb_lever_drops_a_bomb_once_until_the_bomb_has_come_back()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var generator = LevelHost.Place("bombs\n  + LevelItem\n  + LevelBombsGenerator\n" + Graphics + "  trigger\n    + LevelItem\n    + LevelTrigger\n" + LevelHost.Indent(Trigger)
			+ "  lever\n    + BoxCollider\n    + tk2dUIItem\n    + UI_TouchClickZone\n    + LevelItem\n        sendEvents = [-]\n        sendEventsEnable = [false]\n    + LevelLever\n    graphics\n  bomb [pos=1,5,0]\n    + Rigidbody2D\n        isKinematic = true\n    colliders\n      c\n        + BoxCollider2D");
		var bomb = generator.transform.Find("bomb");
		var lever = generator.transform.Find("lever").GetComponent<tk2dUIItem>();
		var door = generator.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		Engine.Step();
		lever.Tap();
		Assert.False(bomb.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal("open", door.AnimationName);
		Engine.Run(1.1f);
		Assert.Equal("close", door.AnimationName);
		// The bomb has not come back yet, so a second tap must not open the door again.
		lever.Tap();
		Engine.Run(1.1f);
		Assert.NotEqual("open", door.AnimationName);

		// The bomb is moved below the generator before it touches the generator's trigger. The
		// return is then expected to make it kinematic and put it back at its start (1,5) within
		// 0.4 s.
		bomb.position = new Vector3(1, -3, 0);
		LevelHost.Touch(bomb.gameObject, "colliders/c", generator, "trigger/colliders/trigger");
		Assert.True(bomb.GetComponent<Rigidbody2D>().isKinematic);
		Engine.Run(0.4f);
		Assert.Equal(new Vector2(1, 5), (Vector2)bomb.position);
		lever.Tap();
		Assert.Equal("open", door.AnimationName);
	}

	[Fact]
	public void The_eagle_is_shot_down_by_its_button_throws_its_stone_at_Bob_and_the_caterpillar_breaks_the_beam()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var button = LevelHost.Place(Button("Physics Button For Rock"));
		var rockTrigger = LevelHost.Place("Trigger Drop Rock\n  + LevelItem\n  + LevelTrigger\n" + Trigger);
		var rock = LevelHost.Place("Rock for Bird");
		var eagle = LevelHost.Place("eagle\n  + LevelItem\n      isEventsObject = true\n  + LevelEagleBoss\n" + Graphics);
		var log = LevelHost.Place("log\n  + LevelItem\n      isEventsObject = true\n  + LevelEagleLog\n" + Graphics);
		var crate = LevelHost.Place("crate\n  colliders\n    c\n      + BoxCollider2D\n      + Rigidbody2D");
		var graphics = eagle.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		Engine.Step();
		Assert.False(rock.activeSelf);
		// The button is pressed by a crate placed on it, not by Bob.
		LevelHost.Touch(crate, "colliders/c", button, "colliders/trigger");
		Assert.Equal("shot_down", graphics.AnimationName);
		Engine.Run(1.1f);
		Assert.Equal("after_shot_down", graphics.AnimationName);
		LevelHost.BobTouches(rockTrigger);
		Assert.Equal("throws_a_stone", graphics.AnimationName);
		Engine.Run(0.6f);
		Assert.True(rock.activeSelf);

		var worm = log.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		int pressed = 0;
		// Ending the worm's animation is expected to press the physics button twice.
		NotificationCenter.getI.addCallback("physics_button_189_pressed", s => pressed++);
		Post("show_worm");
		Engine.Run(1.1f);
		Assert.Equal("worm_crawls", worm.AnimationName);
		Post("end_anim_evnt");
		Engine.Run(0.6f);
		Assert.Equal(2, pressed);
	}

	[Fact]
	public void Fire_rings_wait_for_their_event_and_a_quick_finish_earns_the_fast_runner()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var rings = LevelHost.Place("rings\n  + LevelBobobeeAnd3FireRings\n      event_name = rings_on\n      activateObjects = [@ring1, @ring2]\n  ring1\n  ring2");
		LevelHost.Place("timer\n  + LevelFlowersAndCannons");
		Engine.Step();
		Assert.False(rings.transform.Find("ring1").gameObject.activeSelf);
		Post("rings_on");
		Assert.True(rings.transform.Find("ring1").gameObject.activeSelf);
		Assert.True(rings.transform.Find("ring2").gameObject.activeSelf);

		LevelHost.BobLeavesEntrance();
		var exit = GameObject.Find("level_container/exit").transform;
		// Bob is put 0.3 units left of the exit, and his sensor is triggered against the exit's
		// collider. After 3 s the logged lines must include the fast runner achievement.
		LevelHost.Bob.transform.position = exit.position - new Vector3(0.3f, 0, 0);
		Engine.Trigger(LevelHost.Sensor, exit.Find("colliders/trigger").GetComponent<Collider2D>());
		Engine.Run(3f);
		Assert.Contains("YOUR_FAST_RUNNER_ACHIEVEMENT_ID 100", Debug.lines);
	}
}
