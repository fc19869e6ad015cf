/*
 * Plays through the Robin Hood scenes with objects placed by LevelHost and checks the animations
 * each step triggers. The steps are the hamster's money bubble and squat, Robin catching the bag,
 * Robin shooting the hamster onto a button, and Robin in jail driving off. The last test also
 * covers a button event under the batman skin and a tutorial arrow that fades once the stars are
 * tapped.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using static LevelHost;

public class RobinHoodTests
{
	/// <summary>
	/// Expects a graphics child carrying a SkeletonAnimation, as the Graphics layout places;
	/// without one this throws.
	/// </summary>
	static string Animation(GameObject go) { return go.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName; }

	[Fact]
	public void The_hamster_shows_his_money_to_Bob_and_squats_when_the_sheriff_comes_as_Robin_drops_his_shot()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		LevelHost.BobLeavesEntrance();
		var show = LevelHost.Place("hamster_trigger\n" + BobTrigger);
		var hide = LevelHost.Place("hamster2_trigger\n" + BobTrigger);
		var bubble = LevelHost.Place("babl_money\n  + SkeletonAnimation");
		var hamster = LevelHost.Place("hamster\n  + LevelItem\n  + LevelHamsterMeeting\n" + Graphics + "  colliders\n    c\n      + BoxCollider2D");
		var robin = LevelHost.Place("robin\n  + LevelItem\n  + LevelRobinHoodMeeting\n" + Graphics);
		var money = bubble.GetComponent<SkeletonAnimation>();
		// The bubble's animation stays disabled until Bob touches the show trigger. It then plays
		// appears and settles to statics after 1.1 s.
		Assert.False(money.enabled);
		LevelHost.BobTouches(show);
		Assert.Equal("RobinHood2_babl_appears", money.AnimationName);
		Engine.Run(1.1f);
		Assert.Equal("RobinHood2_babl_statics", money.AnimationName);
		// The hide trigger makes the bubble go inactive after 1.1 s.
		LevelHost.BobTouches(hide);
		Engine.Run(1.1f);
		Assert.False(bubble.activeSelf);

		// Open_Door_Robin acts on both at once: the hamster squats and Robin drops his shot. After
		// 1.1 s both Bob triggers are destroyed, and by 7.1 s the hamster's colliders are off.
		Post("Open_Door_Robin");
		Assert.Equal("RobinHood2_shot_squats", Animation(hamster));
		Assert.Equal("Robinhood2_drop_shot", Animation(robin));
		Engine.Run(1.1f);
		Assert.True(show == null && hide == null);
		Assert.Equal("Robinhood2_final_statics", Animation(robin));
		Engine.Run(6f);
		Assert.False(hamster.transform.Find("colliders").gameObject.activeSelf);
	}

	[Fact]
	public void Robin_catches_the_bag_and_hands_over_the_nut_on_the_button_then_lets_the_bag_fall()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var scene = LevelHost.Place("robin_scene\n  button\n    + BoxCollider\n    + tk2dUIItem\n    + UI_TouchClickZone\n    + LevelItem\n        sendEvents = [a, b]\n        sendEventsEnable = [false, false]\n    + BaseUIItem\n    graphics\n      + tk2dSprite\n  robin\n    + LevelItem\n    + LevelHamsterRobin\n" + LevelHost.Indent(Graphics + Trigger));
		var bag = LevelHost.Place("bag\n  + Rigidbody2D\n  + LevelItem\n      rigidbodyObject = @.\n  colliders\n    c\n      + BoxCollider2D");
		var robin = scene.transform.Find("robin").gameObject;
		var button = scene.transform.Find("button");
		// One step runs startup, after which the button's collider is disabled.
		Engine.Step();
		Assert.False(button.GetComponent<BoxCollider>().enabled);
		// The bag touching Robin's trigger is caught: it turns kinematic, Robin jumps, and after
		// 1.1 s he holds it.
		LevelHost.Touch(bag, "colliders/c", robin, "colliders/trigger");
		Assert.True(bag.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal("RobinHood_jumps", Animation(robin));
		Engine.Run(1.1f);
		Assert.Equal("RobinHood_holds", Animation(robin));
		// Tapping the button while Robin holds the bag plays nut and then, after 1.1 s, beaten,
		// and the bag is released to physics.
		button.GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("RobinHood_nut", Animation(robin));
		Engine.Run(1.1f);
		Assert.Equal("RobinHood_beaten", Animation(robin));
		Assert.False(bag.GetComponent<Rigidbody2D>().isKinematic);
	}

	[Fact]
	public void Robin_walks_free_on_his_event_and_at_his_trigger_shoots_the_hamster_onto_the_button()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var trigger = LevelHost.Place("robin_hood_trigger\n" + BobTrigger);
		var buttonBag = LevelHost.Place(Button("ButtonBag"));
		var bag = LevelHost.Place("bag");
		var bow = LevelHost.Place("bow_and_arrow");
		var hamster = LevelHost.Place("hamster\n  + LevelItem\n  + LevelRobinHoodButton\n" + Graphics);
		// After the free event, one step gives the circle a velocity of (-2, 0), which is speed 2
		// to the left.
		var robin = LevelHost.Place("robin_hood3(Clone)\n  + LevelItem\n      isEventsObject = true\n      ownEvents = [free]\n      ownEventsEnable = [true]\n  + LevelRobinHood\n      speed = 2\n" + Graphics + "  circle\n    + Rigidbody2D\n    + CircleCollider2D");
		int opened = 0;
		NotificationCenter.getI.addCallback("open_under_bob_door", s => opened++);
		Engine.Step();
		Assert.Equal("RobinHood3_statics", Animation(hamster));
		// A crate on ButtonBag removes the bag object, and the hamster plays catching_bag and
		// moves to statics2 after 1.1 s.
		LevelHost.Touch(LevelHost.Place(Crate), "colliders/c", buttonBag, "colliders/trigger");
		Assert.True(bag == null);
		Assert.Equal("RobinHood3_catching_bag", Animation(hamster));
		Engine.Run(1.1f);
		Assert.Equal("RobinHood3_statics2", Animation(hamster));

		Post("free");
		Engine.Step();
		Assert.Equal(new Vector2(-2, 0), robin.transform.Find("circle").GetComponent<Rigidbody2D>().velocity);
		// Robin's circle reaching his trigger destroys the bow and the trigger, and both
		// characters play their shot. After 1.1 s open_under_bob_door has been posted exactly
		// once.
		LevelHost.Touch(robin, "circle", trigger, "colliders/trigger");
		Assert.True(bow == null && trigger == null);
		Assert.Equal("Robinhood3_shot", Animation(robin));
		Assert.Equal("RobinHood3_shot", Animation(hamster));
		Engine.Run(1.1f);
		Assert.Equal(1, opened);
		Assert.Equal("Robinhood3_final_statics", Animation(robin));
	}

	[Fact]
	public void Robin_in_jail_drives_off_at_his_trigger_and_the_batman_button_and_his_tutorial_arrow_answer()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// Indent is applied twice so the Graphics layout sits under robin, two levels down.
		var set = LevelHost.Place("jail\n  robin_hood_trigger\n" + LevelHost.Indent(BobTrigger) + "  robin\n    + Rigidbody2D\n    + LevelItem\n    + LevelRobinHoodInJail\n        speed = 1\n" + LevelHost.Indent(LevelHost.Indent(Graphics)) + "    circle\n      + Rigidbody2D\n      + HingeJoint2D\n      + MeshRenderer\n");
		var bag = LevelHost.Place("bag");
		var walker = LevelHost.Place("walker\n  robin_hood\n    c\n      + BoxCollider2D");
		var robin = set.transform.Find("robin").gameObject;
		Engine.Step();
		// From the first step Robin drives left at his speed of 1.
		Assert.Equal(new Vector2(-1, 0), robin.transform.Find("circle").GetComponent<Rigidbody2D>().velocity);
		// When walker's robin_hood collider enters the jail trigger, Robin plays disappears, the
		// bag is destroyed, robin's Rigidbody2D is removed and the circle's renderer is hidden.
		// After 1.1 s he shows the car.
		LevelHost.Touch(walker, "robin_hood/c", set, "robin_hood_trigger/colliders/trigger");
		Assert.Equal("Robinhood_disappears", Animation(robin));
		Assert.True(bag == null);
		Assert.Null(robin.GetComponent<Rigidbody2D>());
		Assert.False(robin.transform.Find("circle").GetComponent<MeshRenderer>().enabled);
		Engine.Run(1.1f);
		Assert.Equal("Robinhood_car", Animation(robin));
		// With the batman skin set, physics_button_26_pressed is expected to write the given line
		// to Debug.lines.
		SavesManager.getI.setCurrentSkin("batman");
		Post("physics_button_26_pressed");
		Assert.Contains("PLACEHOLDER_ACHIEVEMENT_ID_2 100", Debug.lines);

		var stars = new GameObject[3];
		// There are three collectable stars, each with its take animation under an inactive anims
		// child, and all three are tapped below.
		for (int i = 0; i < 3; i++)
			stars[i] = LevelHost.Place("star" + i + "\n  + BoxCollider\n  + tk2dUIItem\n  + LevelItem\n      sendEvents = [a, b, c]\n      sendEventsEnable = [false, false, false]\n  + LevelCollectableStar\n  anims [inactive]\n    + SkeletonAnimation\n        _animationName = take\n  graphics");
		// The tutorial listens for show_arrow, and its Buble and arrow fields point at its own
		// children through @ paths.
		var tutorial = LevelHost.Place("robin_tutorial\n  + LevelRobinHoodTutorial\n      show = show_arrow\n      Buble = @bubble\n      arrow = @arrow\n  arrow\n    + SkeletonAnimation\n  bubble\n    + LevelItem\n    + LevelBubbleHint\n        localizationKey = SHOP_TUTORIAL\n        customLocKit = null\n    graphics\n      + tk2dSprite\n    hint_text\n      + tk2dTextMesh");
		var arrow = tutorial.transform.Find("arrow").GetComponent<SkeletonAnimation>();
		// One step starts the tutorial before show_arrow is posted. The arrow then appears, plays
		// animation after 1.1 s, and plays Fade 1.5 s after all three stars are tapped.
		Engine.Step();
		Post("show_arrow");
		Assert.Equal("appearance", arrow.AnimationName);
		Engine.Run(1.1f);
		Assert.Equal("animation", arrow.AnimationName);
		foreach (var star in stars) star.GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1.5f);
		Assert.Equal("Fade", arrow.AnimationName);
	}
}
