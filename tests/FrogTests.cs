/*
 * Checks frog behaviour with one shared frog template. A frog sits, then jumps along, and turns at
 * a "frog_trigger_1" collider. Meeting Bob ends in chewing and the level failing. A present on its
 * sensor presses it down, a fall trigger makes it fall, and a sleeping frog still fails Bob.
 */
using UnityEngine;
using Xunit;

public class FrogTests
{
	/// <summary>
	/// The template is internal so other test classes can build frogs from it. Its sensor is the
	/// trigger that Bob, presents and turn triggers touch.
	/// </summary>
	internal const string Frog = "  + LevelItem\n      sendEvents = [a]\n      sendEventsEnable = [false]\n  + Rigidbody2D\n  + BoxCollider2D\n  + LevelFrog\n  graphics\n    + SkeletonAnimation\n  circle\n    + Rigidbody2D\n    + CircleCollider2D\n  sensor\n    + BoxCollider2D\n        isTrigger = true\n    + ColliderExtension\n";

	static string Animation(GameObject frog) { return frog.transform.Find("graphics").GetComponent<SkeletonAnimation>()._animationName; }

	[Fact]
	public void A_frog_jumps_along_turns_at_its_trigger_and_eats_Bob_when_they_meet()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var frog = LevelHost.Place("frog [pos=3,0,0]\n" + Frog);
		Assert.Equal("sitting_on_the_ground", Animation(frog));
		Engine.Run(1.1f);
		Assert.Equal("jumping", Animation(frog));
		// The frog moves by its circle body: 150 to the right at first.
		Assert.Equal(new Vector2(150, 0), frog.transform.Find("circle").GetComponent<Rigidbody2D>().velocity);

		var turn = LevelHost.Place("frog_trigger_1\n  + BoxCollider2D\n      isTrigger = true");
		// The turn trigger is fed to the frog's sensor. After 4.6 s the frog is jumping again with
		// the velocity mirrored to -150.
		Engine.Trigger(turn.GetComponent<Collider2D>(), frog.transform.Find("sensor").GetComponent<Collider2D>());
		Engine.Run(4.6f);
		Assert.Equal("jumping", Animation(frog));
		Assert.Equal(new Vector2(-150, 0), frog.transform.Find("circle").GetComponent<Rigidbody2D>().velocity);

		var bob = LevelHost.Bob.GetComponent<BobController>();
		LevelHost.Touch(LevelHost.Bob, "sensor", frog, "sensor");
		Engine.Run(2f);
		Assert.True(bob.isFailed);
		Assert.Equal("chews", Animation(frog));
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("Frog_10_Times"));
	}

	[Fact]
	public void A_sleeping_frog_wakes_to_eat_Bob_and_a_present_or_a_pit_stops_a_frog()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var pressed = LevelHost.Place("frog2 [pos=5,0,0]\n" + Frog);
		var present = LevelHost.Place("Present\n  + Rigidbody2D\n  colliders\n    c\n      + BoxCollider2D");
		LevelHost.Touch(present, "colliders/c", pressed, "sensor");
		Assert.Equal("pressed_down", Animation(pressed));
		// The present is expected to be left with a tiny upward velocity of 0.0008 rather than
		// exactly zero.
		Assert.Equal(new Vector2(0, 0.0008f), present.GetComponent<Rigidbody2D>().velocity);

		var pit = LevelHost.Place("pit\n  trigger_fall(Clone)\n    + LevelItem\n        sendEvents = [a, b]\n        sendEventsEnable = [false, false]\n    + LevelTrigger\n    colliders\n      c\n        + BoxCollider2D\n            isTrigger = true\n        + ColliderExtension\n  faller [pos=7,0,0]\n" + LevelHost.Indent(Frog));
		var faller = pit.transform.Find("faller").gameObject;
		LevelHost.Touch(faller, "circle", pit, "trigger_fall(Clone)/colliders/c");
		Assert.Equal("falls", Animation(faller));

		// isSleep = true is inserted under the LevelFrog line, so this frog starts in "sleeps".
		var sleeper = LevelHost.Place("sleeper [pos=1,0,0]\n" + Frog.Replace("  + LevelFrog\n", "  + LevelFrog\n      isSleep = true\n"));
		Assert.Equal("sleeps", Animation(sleeper));
		var bob = LevelHost.Bob.GetComponent<BobController>();
		LevelHost.Touch(LevelHost.Bob, "sensor", sleeper, "sensor");
		Engine.Run(4f);
		Assert.True(bob.isFailed);
	}
}
