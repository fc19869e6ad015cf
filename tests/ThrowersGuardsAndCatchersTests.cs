/*
 * Tests for level hazards, driven through the LevelHost harness. Each test builds a level object
 * from an indented spec string, where "+" lines add components and nested names become the
 * children the asserts later find, such as "graphics" and "colliders/trigger". It then touches the
 * object with Bob or another body, advances the engine clock, and checks animation names, Bob's
 * state and notification counts. The hamster, hive, guard, Dracula and fish share one class; the
 * trap, spider and snake run in one loop, and the level is reloaded between them.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class ThrowersAndGuardsTests
{
	/// <summary>
	/// This property shadows the statically imported LevelHost.Bob, so the GameObject must be
	/// reached by its qualified name inside the class.
	/// </summary>
	static BobController Bob { get { return LevelHost.Bob.GetComponent<BobController>(); } }

	static string Animation(GameObject item) { return item.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName; }

	[Fact]
	public void The_hamster_throws_lava_that_breaks_on_the_ground_and_burns_Bob()
	{
		// When Fresh.Rerun reports true, the rest of the test body is skipped.
		if (Fresh.Rerun(this)) return;
		var hamster = Start("hamster\n  + LevelItem\n  + LevelHamsterWithLava\n" + Graphics + "  lava_point [pos=2,2,0]");
		// After 1.1 seconds the hamster has thrown its first lava, spawned at the lava_point
		// child's position (2,2,0).
		Engine.Run(1.1f);
		var lava = GameObject.FindObjectOfType<LevelLavaObject>();
		Assert.Equal(new Vector3(2, 2, 0), lava.transform.position);
		Assert.Same(hamster.GetComponent<LevelHamsterWithLava>(), lava.hamster);

		var ground = LevelHost.Place("ground\n  colliders\n    c\n      + BoxCollider2D");
		// The lava's "colliders/trigger" touching a plain ground collider makes it scatter, and
		// its particle system is not playing.
		LevelHost.Touch(ground, "colliders/c", lava.gameObject, "colliders/trigger");
		Assert.Equal("scatters", Animation(lava.gameObject));
		Assert.False(lava.transform.Find("Particle System").GetComponent<ParticleSystem>().isPlaying);
		Engine.Run(3.1f);
		// This uses Unity's overloaded equality, which is true once the lava object has been
		// destroyed within the 3.1 seconds.
		Assert.True(lava == null);

		// A lava thrown later is used, because the first one has already gone.
		var next = GameObject.FindObjectOfType<LevelLavaObject>();
		LevelHost.BobTouches(next.gameObject);
		Assert.Equal("burns", Bob.bob.AnimationName);
		Assert.Equal("with_vat_killbob", Animation(hamster));
		// Once Bob burns, the lava count is unchanged over 2 more seconds, so the hamster has
		// stopped throwing.
		int lavas = GameObject.FindObjectsOfType<LevelLavaObject>().Length;
		Engine.Run(2f);
		Assert.Equal(lavas, GameObject.FindObjectsOfType<LevelLavaObject>().Length);
	}

	[Fact]
	public void The_hive_lets_out_a_wasp_at_each_point_when_Bob_touches_it()
	{
		if (Fresh.Rerun(this)) return;
		// The hive has two wasp_positions children, so two wasps are expected.
		var hive = Start("hive\n  + LevelItem\n  + LevelHive\n" + Graphics + Trigger + "  wasp_positions\n    a [pos=1,1,0]\n    b [pos=2,1,0]");
		LevelHost.BobTouches(hive);
		Assert.Equal("fly_from_the_hive", Animation(hive));
		Engine.Run(1.1f);
		Assert.Equal("statics", Animation(hive));
		Assert.Equal(2, GameObject.FindObjectsOfType<LevelWasp>().Length);
	}

	[Fact]
	public void The_guard_and_Dracula_push_Bob_back_until_he_brings_the_ticket_or_the_garlic()
	{
		if (Fresh.Rerun(this)) return;
		var guard = Start("guard\n  + LevelItem\n  + LevelGuard\n" + Graphics + Trigger);
		LevelHost.BobTouches(guard);
		Assert.Equal("security_noskipsbob", Animation(guard));
		Engine.Run(0.4f);
		// 0.4 seconds after the refusal, Bob is moving back at velocity (-5,3).
		Assert.Equal(new Vector2(-5, 3), Bob.GetComponent<Rigidbody2D>().velocity);
		Engine.Run(0.7f);
		Assert.Equal("security_statics", Animation(guard));
		// Touching the guard again before he has the ticket repeats the refusal.
		LevelHost.BobTouches(guard);
		Assert.Equal("security_noskipsbob", Animation(guard));

		var ticket = LevelHost.Place("ticket\n  + Rigidbody2D\n  colliders\n    c\n      + BoxCollider2D");
		LevelHost.Touch(ticket, "colliders/c", guard, "colliders/trigger");
		Assert.Equal("security_skipsbob", Animation(guard));
		Engine.Run(1.1f);
		// 1.1 seconds after the ticket reaches the guard, it has been reparented under Bob.
		Assert.Same(LevelHost.Bob.transform, ticket.transform.parent);
		Assert.Equal("security_skipsbob_statics", Animation(guard));

		var dracula = LevelHost.Place("dracula\n  + LevelItem\n  + LevelDracula\n" + Graphics + Trigger + "    appears_trigger\n      + BoxCollider2D\n          isTrigger = true\n      + ColliderExtension\n");
		// Dracula's graphics start inactive and appear only when Bob enters the separate
		// appears_trigger collider.
		Assert.False(dracula.transform.Find("graphics").gameObject.activeSelf);
		LevelHost.BobTouches(dracula, "colliders/appears_trigger");
		Assert.Equal("appears", Animation(dracula));
		LevelHost.BobTouches(dracula);
		Assert.Equal("do_not_let", Animation(dracula));
		Engine.Run(1.5f);
		Assert.Equal("static", Animation(dracula));
		var garlic = LevelHost.Place("Garlic\n  + Rigidbody2D\n  colliders\n    c\n      + BoxCollider2D");
		LevelHost.Touch(garlic, "colliders/c", dracula, "colliders/trigger");
		Assert.Equal("disappears", Animation(dracula));
		// Garlic that reaches Dracula is made kinematic and he plays "disappears".
		Assert.True(garlic.GetComponent<Rigidbody2D>().isKinematic);
	}

	[Fact]
	public void The_fish_catches_Bob_and_the_level_fails()
	{
		if (Fresh.Rerun(this)) return;
		var fish = Start("fish\n  + LevelItem\n  + LevelFish\n" + Graphics + Trigger);
		var bob = Bob;
		LevelHost.BobTouches(fish);
		Assert.True(fish.transform.Find("graphics").GetComponent<SkeletonAnimation>().enabled);
		// The fish moves to 1.5 below Bob's height, compared to 3 decimal places.
		Assert.Equal(bob.transform.position.y - 1.5f, fish.transform.position.y, 3);
		Engine.Run(0.2f);
		Assert.True(bob.isFailed);
		Assert.False(bob.gameObject.activeSelf);
		// The fish reports a 4-second delay before the level fails.
		Assert.Equal(4f, fish.GetComponent<LevelFish>().getDelayForLevelFail());
	}
}

public class CatchersTests
{
	[Fact]
	public void The_trap_the_spider_and_the_snake_pull_Bob_in_and_the_level_fails()
	{
		if (Fresh.Rerun(this)) return;
		// The catchers share one level start; each loop pass ends by reloading the level with 3
		// lives restored.
		LevelHost.Start(1, 3);
		var catchers = new[]
		{
			"trap [pos=1,0,0]\n  + LevelItem\n      sendEvents = [bob_trapped]\n      sendEventsEnable = [true]\n  + LevelTrap\n  graphics\n    + SkeletonAnimation\n" + Trigger,
			"spider [pos=1,0,0]\n  + LevelItem\n  + LevelSpider\n  graphics\n    + SkeletonAnimation\n  front_graphics\n    + SkeletonAnimation\n" + Trigger,
			"snake [pos=1,0,0]\n  + LevelItem\n  + LevelSnake\n  graphics\n    + SkeletonAnimation\n  front\n    + SkeletonAnimation\n" + Trigger,
		};
		// The expected catch animation for each catcher, in the same order as the catchers array.
		var caught = new[] { "Bob_trapped", "bobs", "grabbed_bob" };
		int trapped = 0;
		// The callback is registered once, before the loop; only the trap's LevelItem lists
		// bob_trapped in sendEvents, so the final count must be exactly 1.
		NotificationCenter.getI.addCallback("bob_trapped", s => trapped++);
		for (int i = 0; i < catchers.Length; i++)
		{
			LevelHost.BobLeavesEntrance();
			var bob = LevelHost.Bob.GetComponent<BobController>();
			var catcher = LevelHost.Place(catchers[i]);
			LevelHost.BobTouches(catcher);
			Engine.Run(3f);
			// After 3 seconds Bob has been pulled to the catcher's x, within 2 decimal places.
			Assert.Equal(catcher.transform.position.x, bob.transform.position.x, 2);
			Assert.True(bob.isFailed);
			Assert.False(bob.gameObject.activeSelf);
			Assert.Equal(caught[i], catcher.transform.Find("graphics").GetComponent<SkeletonAnimation>()._animationName);
			Assert.Equal(4f, ((ILevelEnemy)catcher.GetComponent<LevelObject>()).getDelayForLevelFail());
			SavesManager.getI.setLife(3);
			NotificationCenter.getI.postNotification("reload_level", null);
			// The reload is complete once the preload scene and then the level scene have each
			// been reached.
			Host.RunUntilScene("preload_scene");
			Host.RunUntilScene("ch1_03_Level");
			Engine.Run(1f);
		}
		Assert.Equal(1, trapped);
	}
}
