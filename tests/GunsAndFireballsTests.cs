/*
 * Tests hazards that launch fireballs. Each test starts level 1-3 through LevelHost.Start and
 * places objects built from prefab text that reuses the LevelHost.Graphics and Trigger pieces.
 * Contacts are made by hand with LevelHost.Touch or Engine.Trigger. The tests then run simulated
 * time and read animation names, positions, counts of posted events and whether objects were
 * destroyed.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class GunsAndFireballsTests
{
	[Fact]
	public void A_rotated_gun_fires_on_release_and_its_fireball_breaks_a_gun_block()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// The gun's LevelItem pairs sendEvents [turned] with sendEventsEnable [false], one flag
		// per event. Its fireball_point child sits at local x = 1.
		var gun = LevelHost.Place("gun [pos=1,1,0]\n  + BoxCollider\n  + tk2dUIItem\n  + LevelItem\n      sendEvents = [turned]\n      sendEventsEnable = [false]\n  + LevelRotatedGun\n" + Graphics + "  fireball_point [pos=1,0,0]");
		// The block sits at x = 6, five units right of the gun. Its LevelItem has block_gone
		// enabled, which the counter below listens for.
		var block = LevelHost.Place("block [pos=6,1,0]\n  + LevelItem\n      sendEvents = [block_gone]\n      sendEventsEnable = [true]\n  + LevelBlockGun\n" + Graphics + "  colliders\n    c\n      + BoxCollider2D\n");
		int gone = 0;
		// Counts block_gone posts, so the final check can require exactly one.
		NotificationCenter.getI.addCallback("block_gone", s => gone++);
		Engine.Step();
		var zone = gun.GetComponent<tk2dUIItem>();
		// Press and Release are separate steps so the animation between them can be checked before
		// the shot leaves.
		zone.Press();
		Engine.Step();
		Assert.Equal("transition_into_the_shot", gun.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		zone.Release();
		Engine.Step();
		var ball = Object.FindObjectOfType<LevelGunFireBall>();
		Assert.Equal("release_your_finger_shot", gun.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		// After 0.2 s the ball must be past x = 3 and still at the gun's height of y = 1, to three
		// decimal places.
		Engine.Run(0.2f);
		Assert.True(ball.transform.position.x > 3);
		Assert.Equal(1f, ball.transform.position.y, 3);
		// The hit is made by a direct trigger contact between the ball's colliders/trigger and the
		// block's collider c, not by the ball's own travel.
		LevelHost.Touch(ball.gameObject, "colliders/trigger", block, "colliders/c");
		Assert.Equal("burn_away", ball.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		// After 1.1 s both objects must be destroyed, which Unity's overloaded == null reports as
		// true.
		Engine.Run(1.1f);
		Assert.Equal(1, gone);
		Assert.True(block == null);
		Assert.True(ball == null);
	}

	[Fact]
	public void A_simple_gun_keeps_firing_left_until_a_fireball_burns_Bob()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		// The cannon sits at x = 8 with delayStart 0.5 and step 1. Running 0.6 s passes the start
		// delay, so one fireball must exist and lie left of the cannon.
		LevelHost.Place("cannon [pos=8,0,0]\n  + LevelSimpleGun\n      delayStart = 0.5\n      step = 1");
		Engine.Run(0.6f);
		var ball = Object.FindObjectOfType<LevelFireballChapter4>();
		Assert.True(ball.transform.position.x < 8);
		// The ball's trigger touching Bob's sensor must fail Bob and start the ball's burn_away
		// animation.
		Engine.Trigger(At(ball.gameObject, "colliders/trigger"), LevelHost.Sensor);
		Engine.Step();
		var bob = LevelHost.Bob.GetComponent<BobController>();
		Assert.True(bob.isFailed);
		Assert.Equal("burn_away", ball.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Engine.Run(1.1f);
		Assert.Null(Object.FindObjectOfType<LevelFireballChapter4>());
		// With a step of 1, another full second with no fireball shows that no new shot follows
		// once Bob is burnt.
		Engine.Run(1f);
		Assert.Null(Object.FindObjectOfType<LevelFireballChapter4>());
	}

	[Fact]
	public void A_falling_fireball_shows_its_shadow_then_drops_and_burns_out_on_the_ground()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// LevelHost.Indent pushes Graphics, Trigger and the physics collider two spaces deeper, so
		// they become children of ball rather than of drop. The ball starts kinematic and listens
		// for its own fall event.
		var drop = LevelHost.Place("drop\n  shadow\n    + tk2dSprite\n  ball\n    + Rigidbody2D\n        isKinematic = true\n    + LevelItem\n        isEventsObject = true\n        ownEvents = [fall]\n        ownEventsEnable = [true]\n        sendEvents = [burnt]\n        sendEventsEnable = [true]\n    + LevelFireballWithShadow\n" + LevelHost.Indent(Graphics + Trigger + "    physics\n      + CircleCollider2D\n  fire_on_the_ground [inactive]\n    + ParticleSystem\n"));
		var ground = LevelHost.Place("ground\n  colliders\n    c\n      + BoxCollider2D");
		var ball = drop.transform.Find("ball");
		int burnt = 0;
		NotificationCenter.getI.addCallback("burnt", s => burnt++);
		Engine.Step();
		// The shadow stays hidden until fall is posted.
		Assert.False(drop.transform.Find("shadow").gameObject.activeSelf);
		Post("fall");
		// At 1.5 s after fall the shadow is up but the ball is still kinematic. After 0.6 s more
		// it is released, so the drop begins between 1.5 and 2.1 s.
		Engine.Run(1.5f);
		Assert.True(drop.transform.Find("shadow").gameObject.activeSelf);
		Assert.True(ball.GetComponent<Rigidbody2D>().isKinematic);
		Engine.Run(0.6f);
		Assert.False(ball.GetComponent<Rigidbody2D>().isKinematic);
		LevelHost.Touch(ball.gameObject, "colliders/trigger", ground, "colliders/c");
		// The physics collider is removed within the single Step that Touch runs.
		Assert.Null(ball.Find("colliders/physics"));
		Engine.Run(1.1f);
		Assert.Equal(1, burnt);
		// The whole drop object is destroyed, not only the ball, and burnt is posted once.
		Assert.True(drop == null);
	}
}
