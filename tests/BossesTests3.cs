using UnityEngine;
using Xunit;

public class DragonTests
{
	const string Trigger = "  colliders\n    trigger\n      + BoxCollider2D\n          isTrigger = true\n      + ColliderExtension\n";

	static Collider2D At(GameObject go, string path) { return go.transform.Find(path).GetComponent<Collider2D>(); }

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
		int zoneTaken = -1;
		Engine.Step();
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
				if (mirror.activeInHierarchy && Vector2.Distance(ball.transform.position, mirror.transform.position) < 0.2f)
					Engine.Trigger(At(ball.gameObject, "colliders/trigger"), At(mirror, "colliders/c"));
				else foreach (var head in dragon.GetComponentsInChildren<BoxCollider2D>())
					if (Vector2.Distance(ball.transform.position, head.transform.position) < 0.2f)
						Engine.Trigger(At(ball.gameObject, "colliders/trigger"), head);
			}
		}
		Assert.Equal(3, attacked);
		Assert.Equal(1, completed);
		Assert.Equal("broken_all", dragon.transform.Find("graphics").GetComponent<SkeletonAnimation>().initialSkinName);
		Assert.False(LevelHost.Bob.GetComponent<BobController>().isFailed);
	}
}
