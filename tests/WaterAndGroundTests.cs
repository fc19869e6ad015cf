/*
 * Tests for the crocodile and worm hazards on level 1, 3. Bob touches each hazard through its
 * "colliders/trigger" child, and the test sends Exit and Stay trigger events by hand to model how
 * long he stays. It then checks the counters on BobController, the hazard's animation, and whether
 * Bob has failed.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class WaterAndGroundTests
{
	/// <summary>
	/// Reads the _animationName field of the "graphics" child's SkeletonAnimation directly.
	/// </summary>
	static string Animation(GameObject item) { return item.transform.Find("graphics").GetComponent<SkeletonAnimation>()._animationName; }

	[Fact]
	public void Bob_crosses_on_crocodiles_but_one_that_he_stays_on_too_long_eats_him()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var bob = LevelHost.Bob.GetComponent<BobController>();
		string crocodile = "  + LevelItem\n  + LevelCrocodile\n  graphics\n    + SkeletonAnimation\n" + Trigger;
		var first = LevelHost.Place("crocodile [pos=1,0,0]\n" + crocodile);
		LevelHost.BobTouches(first);
		// Standing on a crocodile raises numOfCrocodiles to 1 and blocks Bob.
		Assert.Equal(1, bob.numOfCrocodiles);
		Assert.True(bob.isBlocked);
		Assert.Equal("goes_on_crocodiles", bob.bob.AnimationName);
		Engine.Trigger(LevelHost.Sensor, first.transform.Find("colliders/trigger").GetComponent<Collider2D>(), "Exit");
		Engine.Run(0.3f);
		// 0.3 seconds after he leaves, the count is back to 0, Bob is free, and the crocodile
		// clicks its teeth.
		Assert.Equal(0, bob.numOfCrocodiles);
		Assert.False(bob.isBlocked);
		Assert.Equal("click_teeth", Animation(first));

		var second = LevelHost.Place("crocodile2 [pos=1,0,0]\n" + crocodile);
		LevelHost.BobTouches(second);
		// Staying on the second crocodile for 6 seconds gets Bob grabbed.
		Engine.Run(6f);
		Assert.Equal("grabbed_bob", Animation(second));
		Assert.True(bob.isFailed);
		Assert.False(bob.gameObject.activeSelf);
	}

	[Fact]
	public void The_worm_knocks_under_a_board_catches_Bob_without_one_and_swallows_a_bomb()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var bob = LevelHost.Bob.GetComponent<BobController>();
		string worm = "  + LevelItem\n  + LevelWorm\n  graphics\n    + SkeletonAnimation\n  front_graphics\n    + SkeletonAnimation\n" + Trigger;
		// The board at (2,0.5,0) lies just above the worm at (2,0,0), so the worm attacks the
		// board and not Bob.
		var board = LevelHost.Place("movable_platform [pos=2,0.5,0]\n  colliders\n    c\n      + BoxCollider2D\n          size = (2, 0.2)");
		var underBoard = LevelHost.Place("worm [pos=2,0,0]\n" + worm);
		LevelHost.BobTouches(underBoard);
		Engine.Trigger(LevelHost.Sensor, underBoard.transform.Find("colliders/trigger").GetComponent<Collider2D>(), "Stay");
		Assert.Equal("attacks_board", Animation(underBoard));
		Assert.False(bob.isFailed);
		Engine.Trigger(LevelHost.Sensor, underBoard.transform.Find("colliders/trigger").GetComponent<Collider2D>(), "Exit");
		LevelHost.BobTouches(underBoard);

		// DestroyImmediate removes the board at once; Object.Destroy would leave it in place until
		// the end of the frame, so the next Stay would still see it.
		Object.DestroyImmediate(board);
		Engine.Trigger(LevelHost.Sensor, underBoard.transform.Find("colliders/trigger").GetComponent<Collider2D>(), "Stay");
		Assert.Equal("grabbed_bob", Animation(underBoard));
		// Exactly one audio event must be Worm_CoughtBob.
		Assert.Single(DarkTonic.MasterAudio.MasterAudio.receivedEvents, e => e == "Worm_CoughtBob");
		Engine.Run(1f);
		Assert.True(bob.isFailed);
		Assert.False(bob.gameObject.activeSelf);

		var hungry = LevelHost.Place("worm2 [pos=5,0,0]\n" + worm);
		var bomb = LevelHost.Place("bomb [pos=5,1,0]\n  + Rigidbody2D\n  colliders\n    c\n      + CircleCollider2D");
		// The bomb at (5,1,0) falls on the second worm at (5,0,0); the worm grabs it and the bomb
		// turns kinematic.
		LevelHost.Touch(bomb, "colliders/c", hungry, "colliders/trigger");
		Assert.Equal("grabbed_bomb", Animation(hungry));
		Assert.True(bomb.GetComponent<Rigidbody2D>().isKinematic);
		Engine.Run(2f);
		// Within 2 seconds the bomb is destroyed, so Unity's overloaded equality reports it as
		// null.
		Assert.True(bomb == null);
		Assert.Equal("padded_bomb", Animation(hungry));
	}
}
