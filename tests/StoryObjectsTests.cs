/*
 * Drives scripted story objects in a level through events, triggers, taps and timed runs, then
 * checks their Spine animation names, colliders and physics state. Each test starts level 1-3 and
 * builds objects from LevelHost.Place text, in which + lines name components and indented names
 * are children. Post, Engine.Run, LevelHost.Touch and Engine.Trigger push the objects through
 * their steps. The Animation helper reads the current animation of a child SkeletonAnimation,
 * which is graphics unless another path is given. Destroyed objects are checked with == null,
 * which Unity treats as true once an object is destroyed.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using static LevelHost;

public class StoryObjectsTests
{
	/// <summary>
	/// The frog layout from FrogTests placed at x 3. Other tests reuse it by replacing this first
	/// line.
	/// </summary>
	const string Frog = "frog [pos=3,0,0]\n" + FrogTests.Frog;

	static string Animation(GameObject go, string path = "graphics") { return go.transform.Find(path).GetComponent<SkeletonAnimation>().AnimationName; }

	[Fact]
	public void The_pirate_greets_Bob_digs_twice_for_his_chest_and_the_boat_pirate_sails_ashore()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var trigger = LevelHost.Place("Trigger\n" + BobTrigger);
		var shovel = LevelHost.Place("snail_shovel");
		// When Bob touches the trigger, the pirate's babl bubble appears. falling_shovel then
		// removes the shovel within a step and starts the first dig.
		var pirate = LevelHost.Place("pirate\n  + LevelItem\n      isEventsObject = true\n  + LevelPirate\n" + Graphics + "  babl [inactive]\n    + SkeletonAnimation\n  colliders\n    collider1\n      + BoxCollider2D\n    collider2\n      + BoxCollider2D");
		LevelHost.BobTouches(trigger);
		Assert.True(pirate.transform.Find("babl").gameObject.activeSelf);
		Post("falling_shovel");
		Engine.Step();
		Assert.True(shovel == null);
		Assert.Equal("pirate_1_digs_a_hole", Animation(pirate));
		// About a second later the first dig ends in statics2 and collider1 is gone. digging_hole2
		// then removes collider2 within 0.4 seconds and plays the second dig, which ends in the
		// final statics.
		Engine.Run(1.1f);
		Assert.Equal("pirate_1_statics2", Animation(pirate));
		Assert.Null(pirate.transform.Find("colliders/collider1"));
		Post("digging_hole2");
		Engine.Run(0.4f);
		Assert.Null(pirate.transform.Find("colliders/collider2"));
		Assert.Equal("pirate_1_digs_a_hole2", Animation(pirate));
		Engine.Run(1.1f);
		Assert.Equal("pirate_final_statics", Animation(pirate));

		var end = LevelHost.Place("end_trigger\n" + BobTrigger);
		// The kinematic boat pirate moves left by itself: placed at x 8, after one second it is
		// between 7.1 and 7.3, about 0.7 to 0.9 units per second.
		var boat = LevelHost.Place("pirate_boat [pos=8,0,0]\n  + Rigidbody2D\n      isKinematic = true\n  + LevelItem\n  + LevelPirate\n      Type = pirate_on_boat\n" + Graphics + "  colliders\n    c\n      + BoxCollider2D");
		Engine.Run(1f);
		Assert.InRange(boat.transform.position.x, 7.1f, 7.3f);
		// Touching the end trigger switches the boat to its ashore animation, then about a second
		// later to its final statics.
		LevelHost.Touch(boat, "colliders/c", end, "colliders/trigger");
		Assert.Equal("pirate_boat_ashore", Animation(boat));
		Engine.Run(1.1f);
		Assert.Equal("pirate_boat_final_statics", Animation(boat));
	}

	[Fact]
	public void Pants_drop_on_the_sliding_plate_at_each_trigger_and_the_vacuum_is_switched_off_at_its_own()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var triggers = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Places three triggers, wear1_trigg to wear3_trigg, and three wear graphics objects,
			// wear1 to wear3.
			triggers[i] = LevelHost.Place("wear" + (i + 1) + "_trigg\n" + BobTrigger);
			LevelHost.Place("wear" + (i + 1) + "\n" + Graphics);
		}
		var off = LevelHost.Place("OffVacuum_Trigger\n" + BobTrigger);
		var vacuum = LevelHost.Place("Vacuum\n  + Rigidbody2D\n  colliders\n    c\n      + BoxCollider2D");
		var plate = LevelHost.Place("plate\n  + Rigidbody2D\n  + LevelItem\n  + LevelWearsBowl\n  colliders\n    c\n      + BoxCollider2D");
		var body = plate.GetComponent<Rigidbody2D>();
		// At the first trigger the plate freezes, becoming kinematic with all constraints, while
		// wear1 plays drops. After 0.6 seconds it is released to a dynamic body with no
		// constraints.
		LevelHost.Touch(plate, "colliders/c", triggers[0], "colliders/trigger");
		Assert.True(body.isKinematic);
		Assert.Equal(RigidbodyConstraints2D.FreezeAll, body.constraints);
		Assert.Equal("drops", Animation(GameObject.Find("wear1")));
		Engine.Run(0.6f);
		Assert.False(body.isKinematic);
		Assert.Equal(RigidbodyConstraints2D.None, body.constraints);
		// When the vacuum touches its off trigger it becomes kinematic and its colliders object is
		// deactivated.
		LevelHost.Touch(vacuum, "colliders/c", off, "colliders/trigger");
		Assert.True(vacuum.GetComponent<Rigidbody2D>().isKinematic);
		Assert.False(vacuum.transform.Find("colliders").gameObject.activeSelf);
	}

	[Fact]
	public void Willson_falls_on_the_frog_who_starts_playing_football_and_a_gift_presses_a_frog_down()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var frog = LevelHost.Place(Frog);
		var willson = LevelHost.Place("willson\n  + LevelItem\n      isEventsObject = true\n  + LevelWillson");
		// willson_above_frog destroys Willson within a step and moves the frog into its football
		// transition.
		Post("willson_above_frog");
		Engine.Step();
		Assert.True(willson == null);
		Assert.Equal("transition_in_playing_football", Animation(frog));

		var mask = LevelHost.Place("Mask_For_Frog [pos=0,0,2]");
		// The gifted frog reuses the frog layout at x 6 and adds a LevelFrogGiftForFrog whose
		// event is gift_lands.
		var gifted = LevelHost.Place(Frog.Replace("frog [pos=3,0,0]\n", "gifted [pos=6,0,0]\n  + LevelFrogGiftForFrog\n      eventName = gift_lands\n"));
		Post("gift_lands");
		// gift_lands moves the mask's local z from 2 to -2 at once, and about a second later the
		// frog is in pressed_idle.
		Assert.Equal(-2f, mask.transform.localPosition.z);
		Engine.Run(1.1f);
		Assert.Equal("pressed_idle", Animation(gifted));
	}

	[Fact]
	public void On_the_first_island_Bob_passing_the_trigger_with_the_door_button_down_wakes_the_frog_and_at_the_exit_it_cries()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var frog = LevelHost.Place(Frog);
		var arrows = LevelHost.Place("arrows\n" + Graphics);
		var trigger = LevelHost.Place("Trigger\n" + BobTrigger);
		var button = LevelHost.Place(Button("Button Door Next To Exit"));
		LevelHost.Place("island\n  + LevelItem\n  + LevelFirstIsland\n" + Graphics);
		var bobCollider = LevelHost.Bob.GetComponent<Collider2D>();
		// The first pass through the trigger, with the button up, leaves the arrows still. After a
		// crate presses the door button, a second pass makes them fly.
		Engine.Trigger(bobCollider, trigger.transform.Find("colliders/trigger").GetComponent<Collider2D>());
		Assert.NotEqual("fly", Animation(arrows));
		LevelHost.Touch(LevelHost.Place(Crate), "colliders/c", button, "colliders/trigger");
		Engine.Trigger(bobCollider, trigger.transform.Find("colliders/trigger").GetComponent<Collider2D>());
		Assert.Equal("fly", Animation(arrows));

		var exit = GameObject.Find("level_container/exit").transform;
		// Bob is placed 0.3 units left of the exit and the sensor touches the exit trigger. Half a
		// second later the frog is crying.
		LevelHost.Bob.transform.position = exit.position - new Vector3(0.3f, 0, 0);
		Engine.Trigger(LevelHost.Sensor, exit.Find("colliders/trigger").GetComponent<Collider2D>());
		Engine.Run(0.5f);
		Assert.Equal("transition_to_cry", Animation(frog));
	}

	[Fact]
	public void Party_snails_leave_the_club_one_by_one_as_their_buttons_are_pressed()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		string snail = Graphics + "  colliders\n    c\n      + BoxCollider2D\n";
		// Each snail child and its button are nested inside the party object through
		// LevelHost.Indent.
		var party = LevelHost.Place("party\n  + LevelItem\n  + LevelPartyObject\n  snail_1\n" + LevelHost.Indent(snail) + "  snail_2\n" + LevelHost.Indent(snail) + "  snail_punk\n" + LevelHost.Indent(snail)
			+ LevelHost.Indent(Button("snail_1_button")) + LevelHost.Indent(Button("snail_2_button")) + LevelHost.Indent(Button("snail_punk_button")));
		// A crate presses each button in turn. Then snail_1 and the punk play their disappear
		// animations, snail_2's collider is deactivated, and a second later snail_2 settles in
		// club_fixated finally.
		foreach (var name in new[] { "snail_1", "snail_2", "snail_punk" })
			LevelHost.Touch(LevelHost.Place(Crate), "colliders/c", party.transform.Find(name + "_button").gameObject, "colliders/trigger");
		Assert.Equal("club_statics_disappears", Animation(party, "snail_1/graphics"));
		Assert.Equal("club_disappears", Animation(party, "snail_punk/graphics"));
		Assert.False(party.transform.Find("snail_2/colliders/c").gameObject.activeSelf);
		Engine.Run(1.1f);
		Assert.Equal("club_fixated finally", Animation(party, "snail_2/graphics"));
	}

	[Fact]
	public void The_hockey_player_hits_the_puck_on_his_event_which_comes_back_from_the_goal()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var player = LevelHost.Place("player\n  + LevelOvechkin\n      event_name = shoot\n      event_push = puck_hit\n" + Graphics);
		var goal = LevelHost.Place("goal\n  + BoxCollider2D");
		LevelHost.Place("puck_start [pos=4,1,0]");
		// The puck is moved to puck_start at (4, 1) on placement, with its own and sent events
		// switched off. The hits counter counts puck_hit posts.
		var puck = LevelHost.Place("puck\n  + Rigidbody2D\n  + CircleCollider2D\n  + LevelItem\n      ownEventsEnable = [false, false]\n      sendEventsEnable = [false]\n  + LevelPhysicsObject\n  + LevelHockeyBall\n      event_name = puck_hit\n      force = 100\n      trigger = @/level_container/goal\n      StartPos = @/level_container/puck_start");
		Assert.Equal(new Vector2(4, 1), (Vector2)puck.transform.position);
		int hits = 0;
		NotificationCenter.getI.addCallback("puck_hit", s => hits++);
		// Two shoot posts in a row still give a single puck_hit within 0.6 seconds, with the puck
		// moving left and Hockey_Star counted once.
		Post("shoot");
		Post("shoot");
		Assert.Equal("hockey_player_hit", Animation(player));
		Engine.Run(0.6f);
		Assert.Equal(1, hits);
		Assert.True(puck.GetComponent<Rigidbody2D>().velocity.x < 0);
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("Hockey_Star"));
		Engine.Run(0.5f);
		Assert.Equal("hockey_player_statics", Animation(player));
		// Moved to x -1 and collided with the goal, the puck is put back at its start position.
		puck.transform.position = new Vector3(-1, 0, 0);
		Engine.Collide(puck.GetComponent<Collider2D>(), goal.GetComponent<Collider2D>());
		Assert.Equal(new Vector2(4, 1), (Vector2)puck.transform.position);
	}

	[Fact]
	public void The_dharma_display_counts_down_and_a_tap_shows_the_numbers_and_counts_back_up()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var display = LevelHost.Place("display\n  + LevelItem\n  + LevelDharmaDisplay\n" + Graphics + "  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n  counter\n    + tk2dTextMesh");
		var counter = display.transform.Find("counter").GetComponent<tk2dTextMesh>();
		// After 0.95 seconds the counter reads 105. A tap plays counting_numbers, the counter
		// reads 108 after 1.3 more seconds, and after another 0.5 seconds the display is back in
		// static_figures.
		Engine.Run(0.95f);
		Assert.Equal("105", counter.text);
		display.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("counting_numbers", Animation(display));
		Engine.Run(1.3f);
		Assert.Equal("108", counter.text);
		Engine.Run(0.5f);
		Assert.Equal("static_figures", Animation(display));
	}

	[Fact]
	public void The_squirrel_snail_plays_its_keyed_sounds_and_Bob_in_the_menu_clowns_when_tapped()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var snail = LevelHost.Place("squirrel\n  + LevelItem\n      ownEvents = [a, b, c]\n      ownEventsEnable = [false, false, false]\n      sendEventsEnable = [false, false, false]\n  + LevelSnailSquirell\n" + Graphics + "  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n    + UI_TouchClickZone");
		Engine.Step();
		// Firing the snd1 Spine event on the squirrel's graphics sends Face_punch_01 to the audio
		// events.
		snail.transform.Find("graphics").GetComponent<SkeletonAnimation>().state.FireEvent(0, "snd1");
		Assert.Contains("Face_punch_01", MasterAudio.receivedEvents);

		var menuBob = LevelHost.Place("menu_bob\n  + BoxCollider\n  + tk2dUIItem\n  + LevelBobInMenu\n  bob\n    + SkeletonAnimation");
		Engine.Step();
		// Each tap, the second included, starts a clik_randomly_ animation. About a second later
		// the menu Bob is back in go.
		menuBob.GetComponent<tk2dUIItem>().Tap();
		Assert.StartsWith("clik_randomly_", Animation(menuBob, "bob"));
		menuBob.GetComponent<tk2dUIItem>().Tap();
		Assert.StartsWith("clik_randomly_", Animation(menuBob, "bob"));
		Engine.Run(1.1f);
		Assert.Equal("go", Animation(menuBob, "bob"));
	}

	[Fact]
	public void Bobs_shadow_appears_walks_hides_when_Bob_stops_and_vanishes_when_he_fails()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var shadow = LevelHost.Place("Bob Shadow\n  + Rigidbody2D\n  + LevelItem\n  + LevelBobShadow\n  bob_skeleton_animation\n    + SkeletonAnimation\n  physics_states\n    main\n      + Rigidbody2D\n    idle\n      + Rigidbody2D");
		// The shadow plays appears after about a second and walks in go after another second.
		Engine.Run(1.1f);
		Assert.Equal("appears", Animation(shadow, "bob_skeleton_animation"));
		Engine.Run(1.1f);
		Assert.Equal("go", Animation(shadow, "bob_skeleton_animation"));
		LevelHost.BobLeavesEntrance();
		// The tap on Bob's touch zone must be accepted. The shadow then hides and switches from
		// its main physics state to its idle one, and calling fire on Bob makes it disappear.
		Assert.True(LevelHost.Bob.transform.Find("touch_zone").GetComponent<tk2dUIItem>().Tap());
		Assert.Equal("hiding", Animation(shadow, "bob_skeleton_animation"));
		Assert.True(shadow.transform.Find("physics_states/idle").gameObject.activeSelf);
		Assert.False(shadow.transform.Find("physics_states/main").gameObject.activeSelf);
		LevelHost.Bob.GetComponent<BobController>().fire();
		Assert.Equal("disappears", Animation(shadow, "bob_skeleton_animation"));
	}
}
