/*
 * Checks the moving level items by placing them into a running level from text descriptions. Each
 * description is an indented tree: a line names an object, a line starting with "+" adds a
 * component, a deeper "name = value" line sets a field, and [pos=x,y,z] places the object.
 * Platform and WheelSet build these trees, and the tests drive the items through taps, pointer
 * moves, notifications and triggers, then read their positions. Post, Trigger and Touch come from
 * LevelHost through using static.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class MovingPlatformsTests
{
	/// <summary>
	/// The fragment is a child with a collider and a UI item, so that a tap reaches the item.
	/// </summary>
	const string TouchZone = "  touch_zone\n    + BoxCollider\n    + tk2dUIItem\n";
	/// <summary>
	/// All five of the item's own events are disabled, and of the two events it sends only "ended"
	/// is enabled; this is what lets the tests count arrivals at a path end.
	/// </summary>
	const string NoEvents = "  + LevelItem\n      ownEvents = [a, b, c, d, e]\n      ownEventsEnable = [false, false, false, false, false]\n      sendEvents = [began, ended]\n      sendEventsEnable = [false, true]\n";

	/// <summary>
	/// The world point is changed into a screen point with the main camera, because that is the
	/// space Input.mousePosition uses.
	/// </summary>
	static void MouseAt(float x, float y) { Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }

	static string Platform(string name, string script, string extra = "")
	{
		// The path runs from (0,0) through (2,0) to (4,1), a length of 2 + √5 ≈ 4.24 units, with
		// the item's speed set to 2. The item's fields are indented one level by Indent so that
		// they sit under the set.
		return "set_" + name + "\n  path\n    p0 [pos=0,0,0]\n    p1 [pos=2,0,0]\n    p2 [pos=4,1,0]\n  " + name + "\n" + LevelHost.Indent(NoEvents + "  + ColliderExtension\n  + " + script + "\n      speed = 2\n" + extra + "  colliders\n    + Rigidbody2D\n  graphics\n    + SkeletonAnimation\n" + TouchZone);
	}

	[Fact]
	public void Tapped_flower_and_stone_platforms_ride_their_path_to_the_end_and_back()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var flower = LevelHost.Place(Platform("flower", "LevelFlowerPlatform")).transform.Find("flower");
		var stone = LevelHost.Place(Platform("stone", "LevelStonePlatform")).transform.Find("stone");
		int ended = 0;
		NotificationCenter.getI.addCallback("ended", s => ended++);
		Engine.Step();
		flower.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		// 2.7 seconds is long enough to reach the end of the path, and a second tap sends the
		// platform back to the start.
		Engine.Run(2.7f);
		Assert.Equal(new Vector2(4, 1), (Vector2)flower.position);
		Assert.Equal(1, ended);
		flower.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(3f);
		Assert.Equal(Vector2.zero, (Vector2)flower.position);
		stone.Find("touch_zone").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(3f);
		Assert.Equal(new Vector2(4, 1), (Vector2)stone.position);
	}

	[Fact]
	public void A_platform_steps_one_point_on_its_events_and_stops_with_the_level()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// Enabling events b to e and making the lift an events object lets the posts below move
		// it: e moves it to the end, d back to the start, and c one point along the path.
		var platform = LevelHost.Place(Platform("lift", "LevelMovablePlatform").Replace("ownEventsEnable = [false, false, false, false, false]", "ownEventsEnable = [false, true, true, true, true]\n      isEventsObject = true")).transform.Find("lift");
		int ended = 0;
		NotificationCenter.getI.addCallback("ended", s => ended++);
		// Sent twice while moving, the move to the end is made once.
		Post("e");
		Engine.Run(0.2f);
		Post("e");
		Engine.Run(3f);
		Assert.Equal(new Vector2(4, 1), (Vector2)platform.position);
		Assert.Equal(1, ended);
		Post("d");
		Engine.Run(3f);
		Assert.Equal(Vector2.zero, (Vector2)platform.position);
		Post("c");
		Engine.Run(1.5f);
		// One "c" from the start stops at the middle point (2,0).
		Assert.Equal(new Vector2(2, 0), (Vector2)platform.position);
		Post("c");
		Engine.Run(0.3f);
		// Failing the level stops the platform where it is and makes its body kinematic.
		Post("levelFailed");
		Vector2 stopped = platform.position;
		Engine.Run(1f);
		Assert.Equal(stopped, (Vector2)platform.position);
		Assert.True(platform.GetComponent<Rigidbody2D>().isKinematic);
	}

	[Fact]
	public void A_ladybug_crawls_its_path_by_itself_turning_round_at_the_ends()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var bug = LevelHost.Place(Platform("ladybug", "LevelLadybug")).transform.Find("ladybug");
		Engine.Run(3f);
		Assert.Equal(new Vector2(4, 1), (Vector2)bug.position);
		// At the far end the ladybug turns round and its skeleton is flipped; back at the start it
		// faces forward again.
		Assert.True(bug.Find("graphics").GetComponent<SkeletonAnimation>().skeleton.FlipX);
		Engine.Run(4f);
		Assert.Equal(Vector2.zero, (Vector2)bug.position);
		Assert.False(bug.Find("graphics").GetComponent<SkeletonAnimation>().skeleton.FlipX);
	}

	/// <summary>A wheel (LevelRotatatedUI) that drives a platform along the path, and a crate standing on the platform.</summary>
	static GameObject WheelSet(string path, string extra, out Transform platform, out Transform wheel)
	{
		// The wheel sits at (3,0), which is why the tests move the pointer on a unit circle around
		// that point; its platform uses the rotation tool at speed 10.
		var set = LevelHost.Place("wheel_set\n  path\n" + path + "  rotation_item(Clone) [pos=3,0,0]\n    + BoxCollider\n    + tk2dUIItem\n    + LevelItem\n        sendEvents = [turned]\n        sendEventsEnable = [true]\n    + LevelRotatatedUI\n  platform\n" + LevelHost.Indent(NoEvents + "  + ColliderExtension\n  + BoxCollider2D\n      isTrigger = true\n  + LevelMovablePlatform\n      useRotationTool = true\n      speed = 10\n" + extra + "  colliders\n    + Rigidbody2D\n"));
		var crate = LevelHost.Place("crate\n  + LevelItem\n      rigidbodyObject = @.\n  + Rigidbody2D\n  colliders\n    c\n      + BoxCollider2D");
		platform = set.transform.Find("platform");
		wheel = set.transform.Find("rotation_item(Clone)");
		Engine.Step();
		// The crate's collider enters the platform's trigger, so the crate rides along with the
		// platform.
		Engine.Trigger(platform.GetComponent<Collider2D>(), crate.transform.Find("colliders/c").GetComponent<Collider2D>());
		return crate;
	}

	[Fact]
	public void Turning_the_wheel_moves_its_platform_and_what_stands_on_it_up_to_the_path_end()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var crate = WheelSet("    p0 [pos=-1,0,0]\n    p1 [pos=0,0,0]\n    p2 [pos=1,0,0]\n", "", out var platform, out var wheel);
		int turned = 0;
		NotificationCenter.getI.addCallback("turned", s => turned++);
		wheel.GetComponent<tk2dUIItem>().Press();
		// A turn against the clock through 40° sends "turned" at least twice and moves the
		// platform toward x = -1, with the crate following to within three decimal places.
		for (int angle = 10; angle <= 40; angle += 10)
		{
			MouseAt(3 + Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
			Engine.Step();
		}
		Assert.True(turned >= 2);
		Assert.True(wheel.GetComponent<LevelRotatatedUI>().value > 0.05f);
		Assert.True(platform.position.x < 0);
		Assert.Equal(platform.position.x, crate.transform.position.x, 3);
		for (int angle = 50; angle <= 350; angle += 10)
		{
			MouseAt(3 + Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
			Engine.Step();
		}
		// Turning on to 350° reaches the end of the path at x = -1, and the platform stays there.
		Assert.Equal(-1f, platform.position.x);
		// Past zero forward, then slowly back past it: the turn counted forward is taken back.
		float valueAt10 = 0;
		foreach (float angle in new[] { 360f, 370f, 380f, 375f, 370.5f, 369.5f })
		{
			MouseAt(3 + Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
			Engine.Step();
			if (angle == 380f) valueAt10 = wheel.GetComponent<LevelRotatatedUI>().value;
		}
		Assert.True(wheel.GetComponent<LevelRotatatedUI>().value < valueAt10);
		wheel.GetComponent<tk2dUIItem>().Release();
	}

	[Fact]
	public void A_wheel_lift_carries_what_stands_on_it_straight_up()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// The path runs straight up and down from (0,1) to (0,-1), and a turn with the clock lifts
		// the platform while the crate keeps x = 0.
		var crate = WheelSet("    p0 [pos=0,1,0]\n    p1 [pos=0,0,0]\n    p2 [pos=0,-1,0]\n", "      isVerticalMoving = true\n", out var platform, out var wheel);
		wheel.GetComponent<tk2dUIItem>().Press();
		for (int angle = -10; angle >= -40; angle -= 10)
		{
			MouseAt(3 + Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
			Engine.Step();
		}
		Assert.True(platform.position.y > 0);
		Assert.Equal(0f, crate.transform.position.x);
		Assert.Equal(platform.position.y, crate.transform.position.y, 3);
		wheel.GetComponent<tk2dUIItem>().Release();
	}

	[Fact]
	public void A_handle_platform_follows_the_finger_while_held_and_stops_at_its_handle_trigger()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// isMovableY is false, so the handle follows the pointer only along x, and its y stays 0.
		var handle = LevelHost.Place("handle\n  + LevelItem\n  + Rigidbody2D\n  + LevelHandlePlatform\n      isMovableY = false\n" + TouchZone + Trigger);
		var zone = handle.transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		Engine.Step();
		zone.Press();
		MouseAt(2, 3);
		Engine.Run(0.2f);
		Assert.True(handle.transform.position.x > 0.5f);
		Assert.Equal(0f, handle.transform.position.y);
		// After the mouse is released, the handle must stay still.
		Input.MouseUp(Input.mousePosition);
		Engine.Step();
		float x = handle.transform.position.x;
		Engine.Run(0.2f);
		Assert.Equal(x, handle.transform.position.x);

		var stop = LevelHost.Place("handle_trigger [pos=5,0,0]\n" + Trigger);
		// Touching the stop trigger at x = 5 blocks further movement, so a drag to the right
		// leaves x where it was.
		Engine.Trigger(handle.transform.Find("colliders/trigger").GetComponent<Collider2D>(), stop.transform.Find("colliders/trigger").GetComponent<Collider2D>());
		zone.Press();
		MouseAt(x + 3, 0);
		Engine.Run(0.2f);
		Assert.Equal(x, handle.transform.position.x);
	}

	[Fact]
	public void The_spring_launches_what_stands_on_it_but_not_a_kinematic_body()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var spring = LevelHost.Place("spring\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [jump]\n      ownEventsEnable = [true]\n  + LevelImpulsePlatform\n      impulseX = 2\n      impulseY = 6\n  graphics\n    + SkeletonAnimation\n" + Trigger);
		var crate = LevelHost.Place("crate\n  colliders\n    c\n      + BoxCollider2D\n      + Rigidbody2D");
		var body = crate.transform.Find("colliders/c").GetComponent<Rigidbody2D>();
		Engine.Step();
		// The spring animation stays paused (time scale 0) until a jump.
		Assert.Equal(0f, spring.transform.Find("graphics").GetComponent<SkeletonAnimation>().timeScale);
		LevelHost.Touch(crate, "colliders/c", spring, "colliders/trigger");
		Post("jump");
		// Jump sets the velocity of the body standing on the spring to (impulseX, impulseY), that
		// is (2, 6), and starts the animation.
		Assert.Equal(new Vector2(2, 6), body.velocity);
		Assert.Equal(1f, spring.transform.Find("graphics").GetComponent<SkeletonAnimation>().timeScale);

		var log = LevelHost.Place("log\n  colliders\n    + Rigidbody2D\n        isKinematic = true\n    c\n      + BoxCollider2D\n      + Rigidbody2D");
		// The crate leaves the trigger first, so that only the log is standing on the spring at
		// the second jump.
		Engine.Trigger(spring.transform.Find("colliders/trigger").GetComponent<Collider2D>(), crate.transform.Find("colliders/c").GetComponent<Collider2D>(), "Exit");
		LevelHost.Touch(log, "colliders/c", spring, "colliders/trigger");
		Post("jump");
		// The log's kinematic Rigidbody2D under colliders keeps the spring from launching it.
		Assert.Equal(Vector2.zero, log.transform.Find("colliders/c").GetComponent<Rigidbody2D>().velocity);
	}
}
