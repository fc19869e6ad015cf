/*
 * Runs two boss fights in which the test itself plays the physics engine. Each frame it looks for
 * fireballs or rockets near a target and calls Engine.Trigger for them. In the dragon fight, Bob
 * walks into one trigger zone per round. Fireballs near the mirror are reflected and those near a
 * head hit it, until three "dragon_attacked" notifications lead to "level_completed". In the frog
 * boss fight, the test steers the boss over each rising rocket with left and right button
 * notifications. Three casts and three rocket hits must end with the boss dead and Bob unharmed.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class DragonTests
{
	/// <summary>
	/// Builds an inactive wasp wave with a bumblebee that starts at x 6 on a two-point path at
	/// height y. The bumblebee is removed when it reaches the end of the path.
	/// </summary>
	static string Wave(string name, float y)
	{
		return name + " [inactive]\n  rig\n    path\n      a [pos=6," + y + ",0]\n      b [pos=7," + y + ",0]\n    bumblebee(Clone) [pos=6," + y + ",0]\n      + LevelItem\n          ownEvents = [a, b, c, d, e]\n          ownEventsEnable = [false, false, false, false, false]\n          sendEventsEnable = [false, false]\n      + LevelBumblebee\n          speed = 5\n          toRemoveOnEndPath = true\n      graphics\n        + SkeletonAnimation\n      colliders\n        + Rigidbody2D\n        detector\n          + BoxCollider2D\n              isTrigger = true\n          + ColliderExtension";
	}

	[Fact]
	public void The_dragon_loses_a_head_to_each_mirrored_fireball_and_after_three_rounds_the_level_is_complete()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		string[] zones = { "Dragon Trigger Middle", "Dragon Trigger Top", "Dragon Trigger Bottom" };
		foreach (var zone in zones) LevelHost.Place(zone + "\n  + LevelItem\n      sendEvents = [-]\n      sendEventsEnable = [false]\n  + LevelTrigger\n" + Trigger);
		LevelHost.Place("Mirror Point Middle [pos=4,3,0]");
		LevelHost.Place("Mirror Point Top [pos=4,5,0]");
		LevelHost.Place("Mirror Point Bottom [pos=4,1,0]");
		var mirror = LevelHost.Place("mirror\n  colliders\n    c\n      + BoxCollider2D");
		LevelHost.Place(Wave("Wasps Wave One", 8));
		LevelHost.Place(Wave("Wasps Wave Two", 8));
		var dragon = LevelHost.Place("Dragon [pos=9,3,0]\n  + LevelItem\n      isEventsObject = true\n  + LevelDragonBoss\n      mirrorMovingSpeed = 20\n      attackDelay = 1\n  graphics\n    + SkeletonAnimation\n  Fireball Generation Points\n    top [pos=-1,2,0]\n    average [pos=-1,0,0]\n    nether [pos=-1,-2,0]\n  colliders\n    top [pos=0,2,0]\n      + BoxCollider2D\n    average\n      + BoxCollider2D\n    nether [pos=0,-2,0]\n      + BoxCollider2D");
		int attacked = 0, completed = 0;
		NotificationCenter.getI.addCallback("dragon_attacked", s => attacked++);
		NotificationCenter.getI.addCallback("level_completed", s => completed++);
		// -1 means no zone touched yet. On the first frame attacked is 0, so Bob touches "Dragon
		// Trigger Middle". After each "dragon_attacked" the counter moves him on to Top and then
		// Bottom. Once attacked reaches 3, no zone is touched again.
		int zoneTaken = -1;
		Engine.Step();
		// The loop has a cap of 6000 frames, so a fight that never completes fails the asserts
		// below instead of hanging.
		for (int frame = 0; frame < 6000 && completed == 0; frame++)
		{
			if (attacked < 3 && zoneTaken != attacked)
			{
				zoneTaken = attacked;
				LevelHost.BobTouches(GameObject.Find(zones[attacked]));
			}
			Engine.Step();
			// The engine's contacts: a fireball that reaches the mirror or the dragon touches it.
			foreach (var ball in Object.FindObjectsOfType<LevelDragonsFireball>())
			{
				// The mirror is checked first. A ball within 0.2 units of it counts as reflected
				// and is not also tested against the heads in the same frame.
				if (mirror.activeInHierarchy && Vector2.Distance(ball.transform.position, mirror.transform.position) < 0.2f)
					Engine.Trigger(At(ball.gameObject, "colliders/trigger"), At(mirror, "colliders/c"));
				else foreach (var head in dragon.GetComponentsInChildren<BoxCollider2D>())
					if (Vector2.Distance(ball.transform.position, head.transform.position) < 0.2f)
						Engine.Trigger(At(ball.gameObject, "colliders/trigger"), head);
			}
		}
		Assert.Equal(3, attacked);
		Assert.Equal(1, completed);
		// The skin name "broken_all" is the sign that all three heads are gone.
		Assert.Equal("broken_all", dragon.transform.Find("graphics").GetComponent<SkeletonAnimation>().initialSkinName);
		Assert.False(LevelHost.Bob.GetComponent<BobController>().isFailed);

		// A side ball bounces off the mirror: falling, it goes up; flying level, down.
		var wall = LevelHost.Place("mirror [pos=4,6,0]\n  colliders\n    c\n      + BoxCollider2D");
		// Each ball starts at the wall's own position (4,6). The target (2,4,0) has y 4 < 6, so
		// the expected sign is +1. The target (2,6,0) has y 6, so the expected sign is -1.
		foreach (var target in new[] { new Vector3(2, 4, 0), new Vector3(2, 6, 0) })
		{
			var ball = (GameObject)Object.Instantiate(Resources.Load("prefabs/level/unique_objects/Fireball"), new Vector3(4, 6, 0), Quaternion.identity);
			ball.GetComponent<LevelDragonsFireball>().go(target, false);
			Engine.Run(0.6f);
			Engine.Trigger(At(ball, "colliders/trigger"), At(wall, "colliders/c"));
			Assert.Equal(target.y < 6 ? 1 : -1, System.Math.Sign(ball.GetComponent<Rigidbody2D>().velocity.y));
		}
	}
}

public class KvakerTests
{
	/// <summary>
	/// Builds a kinematic falling item whose LevelItem owns ownEvent. sendEventsEnable is written
	/// as false when sendEvent is "-" and true otherwise. The item also has a trigger, a physics
	/// circle and an inactive ground-fire particle child.
	/// </summary>
	static string Falling(string name, string script, string ownEvent, string sendEvent)
	{
		return name + "\n  + Rigidbody2D\n      isKinematic = true\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [" + ownEvent + "]\n      ownEventsEnable = [true]\n      sendEvents = [" + sendEvent + "]\n      sendEventsEnable = [" + (sendEvent == "-" ? "false" : "true") + "]\n  + " + script + "\n  graphics\n    + SkeletonAnimation\n" + Trigger + "    physics\n      + CircleCollider2D\n  fire_on_the_ground [inactive]\n    + ParticleSystem\n";
	}

	[Fact]
	public void The_frog_boss_rains_fireballs_and_falls_to_three_rockets_steered_under_him()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		// Bob is put at x 0.8, y 1, near the ground level that rockets are snapped to below.
		LevelHost.Bob.transform.position = new Vector3(0.8f, 1, LevelHost.Bob.transform.position.z);
		var ground = LevelHost.Place("ground\n  colliders\n    c\n      + BoxCollider2D");
		var sky = LevelHost.Place("sky_holder\n  sky\n    + BoxCollider2D");
		LevelHost.Place("generator\n  + LevelWaveKvakerGenerator\n      fireball = @fireball_rig\n      fireworks = @rocket_rig\n  fireball_rig [inactive]\n    shadow\n      + tk2dSprite\n" + LevelHost.Indent(LevelHost.Indent(Falling("goFireball", "LevelFireballWithShadow", "start_fireballs", "-")))
			+ "  rocket_rig [inactive]\n    shadow\n      + tk2dSprite\n" + LevelHost.Indent(LevelHost.Indent(Falling("Rocket", "LevelRocketForKvaker", "start_rocket", "destroy_rocket"))));
		var caster = LevelHost.Place("caster\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [start_fireballs, -, -]\n      ownEventsEnable = [true, false, false]\n  + LevelKvakerCastFireballs\n  graphics\n    + SkeletonAnimation");
		var boss = LevelHost.Place("boss_kvaker [pos=0,6,0]\n  + Rigidbody2D\n      isKinematic = true\n  + LevelItem\n      isEventsObject = true\n  + LevelKvakerBoss\n      TimeToAttack = 1\n  graphics\n    + SkeletonAnimation\n  colliders\n    c\n      + BoxCollider2D");
		int died = 0, casts = 0, fireballs = 0;
		NotificationCenter.getI.addCallback("trigger_139_bob_enter", s => died++);
		NotificationCenter.getI.addCallback("start_fireballs", s => { casts++; fireballs = Object.FindObjectsOfType<LevelFireballWithShadow>().Length; });
		Engine.Step();
		// The boss, placed at x 0, is expected at x 4.28 after a single step.
		Assert.Equal(4.28f, boss.transform.position.x, 2);
		// "trigger_139_bob_enter" counts as the end of the fight. The loop stops there, or after
		// 9000 frames.
		for (int frame = 0; frame < 9000 && died == 0; frame++)
		{
			Engine.Step();
			// The engine's part: falling things land on the ground at once, a rising rocket meets the
			// boss above it or else the sky.
			foreach (var ball in Object.FindObjectsOfType<LevelFireballWithShadow>())
				if (!ball.GetComponent<Rigidbody2D>().isKinematic && ball.transform.Find("colliders/physics") != null)
					Engine.Trigger(At(ball.gameObject, "colliders/trigger"), At(ground, "colliders/c"));
			var rocket = Object.FindObjectOfType<LevelRocketForKvaker>();
			if (rocket == null) continue;
			var body = rocket.GetComponent<Rigidbody2D>();
			if (!body.isKinematic)
			{
				// A released rocket is moved to y 1 before it touches the ground, so its launch
				// starts from a fixed height.
				rocket.transform.position = new Vector3(rocket.transform.position.x, 1, rocket.transform.position.z);
				Engine.Trigger(At(rocket.gameObject, "colliders/trigger"), At(ground, "colliders/c"));
			}
			else if (body.velocity.y > 0)
			{
				// The boss is nudged only while it stands still, so a second button press does not
				// overlap a move. For example, a gap of -0.5 posts "button_left_pressed". A gap of
				// 0.03 posts nothing.
				float gap = rocket.transform.position.x - boss.transform.position.x;
				if (Mathf.Abs(gap) > 0.05f && boss.GetComponent<Rigidbody2D>().velocity == Vector2.zero)
					NotificationCenter.getI.postNotification(gap < 0 ? "button_left_pressed" : "button_right_pressed", null);
				// A hit needs the rocket within 0.3 units of the boss horizontally and at y 5.7 or
				// higher. A rocket that misses is sent into the sky once it passes y 9.5.
				if (Mathf.Abs(gap) < 0.3f && rocket.transform.position.y >= 5.7f && rocket.transform.Find("colliders/physics") != null)
					Engine.Trigger(At(rocket.gameObject, "colliders/trigger"), At(boss, "colliders/c"));
				else if (rocket.transform.position.y > 9.5f)
					Engine.Trigger(At(rocket.gameObject, "colliders/trigger"), At(sky, "sky"));
			}
		}
		Assert.Equal(1, died);
		Assert.Equal(0, boss.GetComponent<LevelKvakerBoss>().Live);
		Assert.Equal("death_fixated", boss.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.Equal(3, casts);
		// fireballs is overwritten on every cast. It therefore holds the number of
		// LevelFireballWithShadow objects present when the last "start_fireballs" was posted.
		Assert.Equal(5, fireballs);
		Assert.False(LevelHost.Bob.GetComponent<BobController>().isFailed);
		Assert.False(caster.transform.Find("graphics").GetComponent<SkeletonAnimation>().enabled);
	}
}
