/*
 * Checks flying enemies. A wasp in a jar stays put until the "jar_opens" event, then flies to Bob
 * and fails him. A frozen wasp flies once unfrosted. A bumblebee Bob touches holds him, eats him
 * and plays its after-attack animations in order.
 */
using UnityEngine;
using Xunit;

public class FlyingEnemiesTests
{
	/// <summary>
	/// This file does not import LevelHost statically, so this local collider block is the one used
	/// here.
	/// </summary>
	const string Trigger = "  colliders\n    + Rigidbody2D\n    trigger\n      + BoxCollider2D\n          isTrigger = true\n      + ColliderExtension\n";

	static string Animation(GameObject item) { return item.transform.Find("graphics").GetComponent<SkeletonAnimation>()._animationName; }

	[Fact]
	public void Wasps_fly_to_Bob_and_bite_him_from_the_air_the_jar_or_the_ice()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		string wasp = "  + LevelItem\n      isEventsObject = true\n      ownEvents = [jar_opens]\n      ownEventsEnable = [true]\n  + LevelWasp\n  graphics\n    + SkeletonAnimation\n";
		// Each Replace inserts a field line under the LevelWasp component line. The ice wasp's
		// event is also renamed to "unused", so "jar_opens" wakes only the jar wasp.
		var inJar = LevelHost.Place("jar_wasp [pos=3,3,0]\n" + wasp.Replace("  + LevelWasp\n", "  + LevelWasp\n      isInBank = true\n"));
		var frozen = LevelHost.Place("ice_wasp [pos=-3,3,0]\n" + wasp.Replace("jar_opens", "unused").Replace("  + LevelWasp\n", "  + LevelWasp\n      isFrost = true\n"));
		Assert.Equal("under_glass", Animation(inJar));
		Assert.Equal("frost", Animation(frozen));
		Engine.Run(2f);
		// Before the jar opens, two seconds pass without the jar wasp leaving (3,3,0).
		Assert.Equal(new Vector3(3, 3, 0), inJar.transform.position);

		var bob = LevelHost.Bob.GetComponent<BobController>();
		NotificationCenter.getI.postNotification("jar_opens", null);
		Assert.Equal("fly", Animation(inJar));
		Engine.Run(2f);
		Assert.True(inJar == null);
		Assert.True(bob.isFailed);
		Assert.Equal("cloud", bob.bob._animationName);

		frozen.GetComponent<LevelWasp>().unfrost();
		Assert.Equal("defrosts", Animation(frozen));
		Engine.Run(1.1f);
		Assert.Equal("fly", Animation(frozen));
	}

	[Fact]
	public void The_bumblebee_attacks_Bob_when_he_touches_it_and_eats_him()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var bee = LevelHost.Place("bee_path\n  path\n    a [pos=2,1,0]\n    b [pos=4,1,0]\n  bee [pos=2,1,0]\n    + LevelItem\n        sendEvents = [a, b]\n        sendEventsEnable = [false, false]\n    + LevelBumblebee\n    graphics\n      + SkeletonAnimation\n" + LevelHost.Indent(Trigger)).transform.Find("bee").gameObject;
		var bob = LevelHost.Bob.GetComponent<BobController>();
		LevelHost.BobTouches(bee);
		Assert.Equal("attack", Animation(bee));
		Assert.True(bob.GetComponent<Rigidbody2D>().isKinematic);
		Engine.Run(1f);
		Assert.True(bob.isFailed);
		Assert.True(bob.isEatedByBumblbee);
		Engine.Run(2f);
		Assert.Equal("after_attack", Animation(bee));
		Engine.Run(1.1f);
		Assert.Equal("final", Animation(bee));
	}
}
