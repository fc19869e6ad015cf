/*
 * Places level gadgets through LevelHost from an indented text layout and checks their effects
 * after Engine time steps and trigger contacts. In the layout, lines starting with + add a
 * component, deeper key = value lines set its fields, and [pos=x,y,z] places the object. The tests
 * cover paired tube and magic portals moving Bob, tiled doors resizing sprite and collider on
 * events, the ticket machine, darkness lifting, a ring of yellow portals, and a panel whose
 * buttons set door patterns. Post, Trigger and At come in through the static import of LevelHost.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class PortalsAndTiledDoorsTests
{
	[Fact]
	public void A_tube_portal_takes_Bob_to_its_pair_and_a_magic_portal_too()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var bob = LevelHost.Bob.GetComponent<BobController>();
		// Each tube gets LevelItem, LevelPortal and the shared Trigger layout, which supplies the
		// colliders/trigger child that the contacts below address.
		string portal = "  + LevelItem\n  + LevelPortal\n" + Trigger;
		// Indent nests the portal layout one level deeper so it lands under first at (-0.6, 0) and
		// second at (5, 1).
		var tubes = LevelHost.Place("tubes\n  first [pos=-0.6,0,0]\n" + LevelHost.Indent(portal) + "  second [pos=5,1,0]\n" + LevelHost.Indent(portal));
		// Garlic goes through too, and the portal it came out of takes Bob once it has left.
		var garlic = LevelHost.Place("Garlic [pos=5,1,0]\n  + Rigidbody2D\n  colliders\n    c\n      + BoxCollider2D");
		// Garlic touching the second tube's trigger is expected to come out at the first tube's
		// position (-0.6, 0).
		LevelHost.Touch(garlic, "colliders/c", tubes.transform.Find("second").gameObject, "colliders/trigger");
		Assert.Equal(new Vector2(-0.6f, 0), (Vector2)garlic.transform.position);
		// Garlic leaves the first tube's trigger with an Exit contact, and only after that is the
		// first tube expected to take Bob.
		Engine.Trigger(At(garlic, "colliders/c"), At(tubes, "first/colliders/trigger"), "Exit");
		LevelHost.BobTouches(tubes.transform.Find("first").gameObject);
		// Touching the tube blocks Bob. The following Stay contact between Bob's sensor and the
		// first trigger moves him to the pair at (5, 1).
		Assert.True(bob.isBlocked);
		Engine.Trigger(LevelHost.Sensor, tubes.transform.Find("first/colliders/trigger").GetComponent<Collider2D>(), "Stay");
		Assert.Equal(new Vector2(5, 1), (Vector2)bob.transform.position);

		// Both magic portals start with secondPortal cleared, yet the test expects Bob to come out
		// at the second one's position (-3, 2).
		string magic = "  + LevelItem\n  + LevelMagicPortal\n      secondPortal = null\n" + Trigger;
		var portals = LevelHost.Place("magic\n  first [pos=5.5,1,0]\n" + LevelHost.Indent(magic) + "  second [pos=-3,2,0]\n" + LevelHost.Indent(magic));
		LevelHost.BobTouches(portals.transform.Find("first").gameObject);
		// The asserts trace this timeline: at 0.5 s Bob plays enters_the_portal; at 1.6 s he
		// stands at (-3, 2) playing emerges_from_the_portal; at 2.7 s he is unblocked and plays
		// go.
		Engine.Run(0.5f);
		Assert.Equal("enters_the_portal", bob.bob._animationName);
		Engine.Run(1.1f);
		Assert.Equal(new Vector2(-3, 2), (Vector2)bob.transform.position);
		Assert.Equal("emerges_from_the_portal", bob.bob._animationName);
		Engine.Run(1.1f);
		Assert.False(bob.isBlocked);
		Assert.Equal("go", bob.bob._animationName);
	}

	[Fact]
	public void A_tiled_door_grows_shut_and_shrinks_open_with_its_collider_and_a_switch_tiled_door_toggles()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		string door = "  door\n    graphics\n      + tk2dTiledSprite\n    colliders\n      c\n        + BoxCollider2D\n            size = (2, 1)\n";
		// The open door is 0 x 50 sprite dimensions and the closed door is 200 x 50. The collider
		// width goes from 0 when open to its layout width of 2 when closed, and it reads 0 at
		// first because the door starts open.
		var tiled = LevelHost.Place("tiled\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [tiled_open, tiled_close]\n      ownEventsEnable = [true, true]\n  + LevelTiledDoor\n      dimensionsOpenX = 0\n      dimensionsOpenY = 50\n      dimensionsCloseX = 200\n      dimensionsCloseY = 50\n" + door);
		var sprite = tiled.transform.Find("door/graphics").GetComponent<tk2dTiledSprite>();
		var collider = tiled.transform.Find("door/colliders/c").GetComponent<BoxCollider2D>();
		Assert.Equal(0f, collider.size.x);
		// Each post is followed by 0.5 s so the resize has finished before the asserts run.
		Post("tiled_close");
		Engine.Run(0.5f);
		Assert.Equal(new Vector2(200, 50), sprite.dimensions);
		Assert.Equal(2f, collider.size.x);
		Post("tiled_open");
		Engine.Run(0.5f);
		Assert.Equal(new Vector2(0, 50), sprite.dimensions);
		Assert.Equal(0f, collider.size.x);

		// The switch door answers the single event tiled_switch and flips isOpened on each post.
		// It starts opened, so the first post closes it and the second opens it again.
		var toggled = LevelHost.Place("tiled_switch\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [tiled_switch]\n  + LevelTiledDoorSwitch\n      dimensionsOpenY = 50\n      dimensionsCloseX = 100\n      dimensionsCloseY = 50\n" + door);
		Post("tiled_switch");
		Engine.Run(0.5f);
		Assert.False(toggled.GetComponent<LevelTiledDoorSwitch>().isOpened);
		Post("tiled_switch");
		Engine.Run(0.5f);
		Assert.True(toggled.GetComponent<LevelTiledDoorSwitch>().isOpened);
	}

	[Fact]
	public void The_ticket_machine_drops_a_ticket_on_its_button_and_takes_it_back_and_darkness_lifts_on_its_event()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// rigidbodyObject = @. points the field at the ticket's own object, in the same way that
		// @bubble later points at a child.
		var ticket = LevelHost.Place("ticket [pos=9,9,0]\n  + LevelItem\n      rigidbodyObject = @.\n  + Rigidbody2D\n  graphics\n  colliders\n    c\n      + BoxCollider2D");
		var machine = LevelHost.Place("machine\n  + LevelItem\n  + LevelTicketGenerator\n  graphics\n    + SkeletonAnimation\n" + Trigger + "  button\n    + BoxCollider\n    + tk2dUIItem\n    + UI_TouchClickZone\n    + LevelItem\n        sendEvents = [a, b]\n        sendEventsEnable = [false, false]\n    + BaseUIItem\n    graphics\n      + tk2dSprite\n  generation_point [pos=1,2,0]");
		// Placing the machine takes hold of the placed ticket: the ticket moves from (9, 9) to
		// generation_point at (1, 2), turns kinematic and hides its graphics.
		Assert.Equal(new Vector2(1, 2), (Vector2)ticket.transform.position);
		Assert.True(ticket.GetComponent<Rigidbody2D>().isKinematic);
		Assert.False(ticket.transform.Find("graphics").gameObject.activeSelf);
		// The button is tapped only after 1.1 s have passed. The tap releases the ticket to
		// physics and shows its graphics.
		Engine.Run(1.1f);
		machine.transform.Find("button").GetComponent<tk2dUIItem>().Tap();
		Assert.False(ticket.GetComponent<Rigidbody2D>().isKinematic);
		Assert.True(ticket.transform.Find("graphics").gameObject.activeSelf);

		// When the ticket is moved away and touches the machine's trigger, it is sent back to the
		// generation point.
		ticket.transform.position = new Vector3(4, 4, 0);
		LevelHost.Touch(ticket, "colliders/c", machine, "colliders/trigger");
		Assert.Equal(new Vector2(1, 2), (Vector2)ticket.transform.position);

		var dark = LevelHost.Place("dark\n  + BoxCollider\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [lamp_on]\n      ownEventsEnable = [true]\n      sendEvents = [lit]\n      sendEventsEnable = [true]\n  + LevelDarkness\n  graphics\n    + tk2dSlicedSprite\n        dimensions = (400, 300)");
		// The expected collider size is derived on placement from the sliced sprite's 400 x 300
		// dimensions.
		Assert.Equal(new Vector3(3.7f, 2.7f, 1f), dark.GetComponent<BoxCollider>().size);
		int lit = 0;
		NotificationCenter.getI.addCallback("lit", s => lit++);
		Post("lamp_on");
		Engine.Run(0.5f);
		// Halfway through the fade, alpha is about 0.5, compared to one decimal place. One second
		// later the BoxCollider is removed and lit has been sent once.
		Assert.Equal(0.5f, dark.transform.Find("graphics").GetComponent<tk2dSlicedSprite>().color.a, 1);
		Engine.Run(1f);
		Assert.Null(dark.GetComponent<BoxCollider>());
		Assert.Equal(1, lit);
	}

	[Fact]
	public void A_yellow_portal_switch_moves_the_partner_along_the_ring_and_Bob_comes_out_of_the_new_one()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		// Every ring portal carries LevelSwitchYellowPortal, a skeleton graphic and a trigger.
		// Only first listens to yellow; the others have their own events disabled.
		string portal = "  + LevelSwitchYellowPortal\n      secondPortal = null\n  graphics\n    + SkeletonAnimation\n" + Trigger;
		string other = "  + LevelItem\n      ownEventsEnable = [false]\n" + portal;
		string switcher = "  + LevelItem\n      isEventsObject = true\n      ownEvents = [yellow]\n      ownEventsEnable = [true]\n" + portal;
		var ring = LevelHost.Place("ring\n  first [pos=-0.6,0,0]\n" + LevelHost.Indent(switcher) + "  second [pos=3,0,0]\n" + LevelHost.Indent(other) + "  third [pos=6,2,0]\n" + LevelHost.Indent(other));
		var first = ring.transform.Find("first").GetComponent<LevelSwitchYellowPortal>();
		var second = ring.transform.Find("second").gameObject;
		var third = ring.transform.Find("third").gameObject;
		// third starts inactive. The yellow post moves the partner along the ring, so second goes
		// inactive, third becomes active, and third links back to first.
		Assert.False(third.activeSelf);
		Post("yellow");
		Engine.Run(1.5f);
		Assert.False(second.activeSelf);
		Assert.True(third.activeSelf);
		Assert.Same(first, third.GetComponent<LevelSwitchYellowPortal>().connectedPortal);

		var bob = LevelHost.Bob.GetComponent<BobController>();
		LevelHost.BobTouches(first.gameObject);
		Engine.Run(1.6f);
		// With third as the partner, Bob entering first comes out at third's position (6, 2) and
		// is free again by 1.6 s.
		Assert.Equal(new Vector2(6, 2), (Vector2)bob.transform.position);
		Assert.False(bob.isBlocked);
		Assert.Equal("go", bob.bob._animationName);
	}

	[Fact]
	public void Each_of_the_four_buttons_sets_its_own_pattern_of_open_doors()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		string door = "  + LevelItem\n      ownEvents = [unused]\n  + LevelTiledDoorSwitch\n      dimensionsCloseX = 100\n  door\n    graphics\n      + tk2dTiledSprite\n    colliders\n      c\n        + BoxCollider2D\n";
		var doors = new LevelTiledDoorSwitch[3];
		// The three doors are Door1 to Door3, built from the same layout and differing only by
		// name.
		for (int i = 0; i < 3; i++) doors[i] = LevelHost.Place("Door" + (i + 1) + "\n" + door).GetComponent<LevelTiledDoorSwitch>();
		LevelHost.Place("panel\n  + LevelItem\n      isEventsObject = true\n  + Level4Doors");
		// Each row lists isOpened of Door1 to Door3 after that button. Button1 opens 1 and 3,
		// Button2 opens only 2, Button3 opens only 3, and Button4 opens only 1.
		string[] expected = { "True False True", "False True False", "False False True", "True False False" };
		for (int b = 0; b < 4; b++)
		{
			Post("Button" + (b + 1));
			Engine.Run(0.5f);
			// The state is read after each button in turn, so each row also depends on whatever
			// the earlier buttons left.
			Assert.Equal(expected[b], string.Join(" ", System.Array.ConvertAll(doors, d => d.isOpened.ToString())));
		}
	}
}
