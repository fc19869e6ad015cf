/*
 * Plays the grinch boss fight through its three waves. The test puts a crate on each numbered
 * button in turn, and after the first two Bob goes through the portal to advance the wave counter.
 * The third button gives the final beat, which blocks Bob, opens the cloud, removes the wasp and
 * finally posts "level_completed" once.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class GrinchTests
{
	[Fact]
	public void The_grinch_fight_goes_through_three_waves_to_the_wasps_beating_him_and_the_level_end()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var buttons = new GameObject[3];
		for (int i = 0; i < 3; i++) buttons[i] = LevelHost.Place(Button("Grinch Button " + (i + 1)));
		LevelHost.Place("door\n  + LevelItem\n      ownEvents = [CloseDoor]\n  + LevelTiledDoorSwitch\n      dimensionsCloseX = 100\n  door\n    graphics\n      + tk2dTiledSprite\n    colliders\n      c\n        + BoxCollider2D");
		var waveOne = LevelHost.Place("wave_1\n  pack\n    icecube_1\n      + LevelItem\n          sendEventsEnable = [false]\n      + LevelIcecube\n      graphics\n        + SkeletonAnimation\n            _animationName = breaking\n      touch_zone\n        + BoxCollider\n        + tk2dUIItem\n      colliders\n        c\n          + BoxCollider2D\n    branch");
		LevelHost.Place("wave_2\n  pack\n    branch");
		var waveThree = LevelHost.Place("wave_3\n  pack_1\n  pack_2");
		foreach (var name in new[] { "Bumblebee Wave 1", "Bumblebee WaveTwo 1", "Bumblebee WaveTwo 2", "Bumblebee Wave 3", "Flower Killer Wave 3" }) LevelHost.Place(name);
		var portal = LevelHost.Place("portal_exit\n  + LevelItem\n      sendEvents = [outportal]\n      sendEventsEnable = [true]\n  + LevelTrigger\n" + Trigger);
		var grinch = LevelHost.Place("Grinch\n  + LevelItem\n  + LevelGrinchBoss\n      wasps = [@wasp]\n      Cloud = @Cloud\n      FinalTimer = 1\n      time_second_cube_crash = 0.5\n  graphics\n    + SkeletonAnimation\n  Cloud [inactive]\n  wasp [pos=1,6,0]\n    + LevelItem\n    + LevelWasp\n        isGrinch = true\n    graphics\n      + SkeletonAnimation");
		var graphics = grinch.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		var bob = LevelHost.Bob.GetComponent<BobController>();
		int completed = 0;
		NotificationCenter.getI.addCallback("level_completed", s => completed++);
		Engine.Step();
		Assert.Equal("Grinch_greeting", graphics.AnimationName);
		Engine.Run(1.1f);
		Assert.True(waveOne.activeSelf);
		Engine.Run(2.1f);
		Assert.True(GameObject.Find("Bumblebee Wave 1").activeSelf);

		// With wave 0, the crate on button 1 sets currentWave to 1, and the portal moves it to 2.
		// With wave 1 the same steps give 2 and then 3.
		for (int wave = 0; wave < 2; wave++)
		{
			var crate = LevelHost.Place("crate\n  colliders\n    c\n      + BoxCollider2D\n      + Rigidbody2D");
			LevelHost.Touch(crate, "colliders/c", buttons[wave], "colliders/trigger");
			Assert.Equal("Grinch_beat", graphics.AnimationName);
			Assert.Equal(wave + 1, grinch.GetComponent<LevelGrinchBoss>().currentWave);
			LevelHost.BobTouches(portal);
			Assert.Equal(wave + 2, grinch.GetComponent<LevelGrinchBoss>().currentWave);
			Engine.Run(2.1f);
		}
		Assert.Equal(0, waveOne.transform.Find("pack").childCount);
		// GameObject.Find does not return inactive objects, so the inactive wave is reached
		// through level_container's transform.
		Assert.False(GameObject.Find("level_container").transform.Find("Bumblebee Wave 1").gameObject.activeSelf);
		Assert.True(waveThree.activeSelf);
		Assert.True(GameObject.Find("Flower Killer Wave 3").activeSelf);

		var last = LevelHost.Place("crate\n  colliders\n    c\n      + BoxCollider2D\n      + Rigidbody2D");
		LevelHost.Touch(last, "colliders/c", buttons[2], "colliders/trigger");
		Assert.Equal("Grinch_beatfinal", graphics.AnimationName);
		// The final beat blocks Bob while the ending plays.
		Assert.True(bob.isBlocked);
		Engine.Run(1.6f);
		Assert.True(grinch.transform.Find("Cloud").gameObject.activeSelf);
		Assert.Null(grinch.transform.Find("wasp"));
		// FinalTimer is 1, and four more seconds are enough for "level_completed" to be posted
		// exactly once.
		Engine.Run(4f);
		Assert.Equal(1, completed);
	}
}
