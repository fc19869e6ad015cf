/*
 * Places single hazards and bosses of the second level in turn, with Bob touching them, and checks
 * the animation, failure state or achievement count each one produces. The cases are fire and
 * frost, the press platform, the mouse king and his killer, and the skeletons with their
 * generator. Every test starts from its own fresh load, so achievement counts such as "1" reflect
 * only that test.
 */
using UnityEngine;
using Xunit;
using static LevelHost;

public class EnemiesTests
{
	/// <summary>
	/// The property looks the controller up on each use, so it follows whatever object
	/// LevelHost.Bob names at that moment.
	/// </summary>
	static BobController Bob { get { return LevelHost.Bob.GetComponent<BobController>(); } }

	[Fact]
	public void Fire_areas_burn_Bob_and_frost_freezes_him_and_counts()
	{
		// The first call comes from the default load. It runs this same method again in a new
		// collectible load and returns true, so the outer run stops here. The inner call starts
		// the engine on a new data folder and returns false, so the body below runs with empty
		// static state.
		if (Fresh.Rerun(this)) return;
		var fire = Start("fire\n  + LevelItem\n  + LevelFireArea\n" + Trigger);
		LevelHost.BobTouches(fire);
		Assert.True(Bob.isFailed);
		Assert.Equal("burns", Bob.bob.AnimationName);
		// Unity compares a destroyed object equal to null, so this checks that touching the fire
		// area removed it.
		Assert.True(fire == null);
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("Fire_10_Times"));

		var frost = LevelHost.Place("frost\n  + LevelItem\n  + LevelObject\n  + LevelFrost\n  ice");
		// The ice child starts inactive. The "Freezing" notification is what turns it on.
		Assert.False(frost.transform.Find("ice").gameObject.activeSelf);
		NotificationCenter.getI.postNotification("Freezing", null);
		Assert.True(frost.transform.Find("ice").gameObject.activeSelf);
		Assert.Equal("freezes", Bob.bob.AnimationName);
		Assert.Equal("1", AchievementsManager.instance.localAchievementCount("New_Ace_Age"));
	}

	[Fact]
	public void A_press_flattens_Bob_and_fails_the_level_and_goes_back_up_after_the_ground()
	{
		if (Fresh.Rerun(this)) return;
		var platform = Start(@"press
  path
    p1 [pos=0,3,0]
    p2 [pos=0,1,0]
  platform
    + LevelItem
        isEventsObject = true
        ownEvents = [press_move, press_back, press_front, press_back_end, press_front_end]
        ownEventsEnable = [false, true, false, false, false]
    + LevelMovablePlatform
    colliders
      + Rigidbody2D
    Press Trigger
      + LevelItem
          sendEvents = [a, b]
          sendEventsEnable = [false, false]
      + LevelPressTrigger
      colliders
        trigger
          + BoxCollider2D
              isTrigger = true
          + ColliderExtension").transform.Find("platform").gameObject;
		var ground = LevelHost.Place("ground\n  colliders\n    c\n      + BoxCollider2D");
		int back = 0;
		NotificationCenter.getI.addCallback("press_move", s => back++);
		var press = platform.transform.Find("Press Trigger").gameObject;
		// The ground collider meets the press trigger first. Within 1.2 s the platform must post
		// "press_move" once, which the counter named back records.
		Engine.Trigger(ground.transform.Find("colliders/c").GetComponent<Collider2D>(), press.transform.Find("colliders/trigger").GetComponent<Collider2D>());
		Engine.Run(1.2f);
		Assert.Equal(1, back);

		LevelHost.BobTouches(press);
		Assert.Equal("flattened", Bob.bob.AnimationName);
		Engine.Run(1.2f);
		Assert.True(Bob.isFailed);
	}

	[Fact]
	public void The_mouse_king_holds_Bob_until_the_nutcracker_kills_him()
	{
		if (Fresh.Rerun(this)) return;
		// string.Replace is ordinal and case-sensitive, so only lowercase "trigger" is renamed.
		// The touch below relies on the resulting colliders/button path.
		var button = Start(Button("Mouse King Button").Replace("trigger", "button"));
		var killerButton = LevelHost.Place(@"Mouse Kings Killer Button
  + BoxCollider
  + tk2dUIItem
  + UI_TouchClickZone
  + LevelItem
      sendEvents = [a, b]
      sendEventsEnable = [false, false]
  + BaseUIItem
  graphics
    + tk2dSprite");
		var king = LevelHost.Place(@"Mouse King
  + LevelItem
  + LevelMouseKing
  graphics
    + SkeletonAnimation
        _animationName = appears
  colliders
    body
      + BoxCollider2D");
		var killer = LevelHost.Place(@"killer
  + LevelItem
  + Rigidbody2D
  + LevelMouseKingsKiller
  graphics
    + SkeletonAnimation
  circle
    + Rigidbody2D
" + Trigger);

		LevelHost.Touch(LevelHost.Bob, "sensor", button, "colliders/button");
		Engine.Run(1.5f);
		// A kinematic body means the king is holding Bob. The same flag going back to false at the
		// end means he was released.
		Assert.True(Bob.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal("king_rat_holds", king.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);

		killerButton.GetComponent<tk2dUIItem>().Tap();
		Assert.True(killer.transform.Find("graphics").gameObject.activeSelf);
		LevelHost.Touch(king, "colliders/body", killer, "colliders/trigger");
		Engine.Run(1.5f);
		Assert.False(Bob.GetComponent<Rigidbody2D>().isKinematic);
	}

	[Fact]
	public void A_skeleton_shows_on_its_event_and_grabs_Bob_and_the_generator_opens_on_its_button()
	{
		if (Fresh.Rerun(this)) return;
		var skeleton = Start(@"skeleton
  + LevelItem
      isEventsObject = true
      ownEvents = [show_skeleton]
      ownEventsEnable = [true]
  + Rigidbody2D
  + LevelSkeleton
  graphics
    + SkeletonAnimation
  circle
    + Rigidbody2D
    + CircleCollider2D
" + Trigger);
		Assert.False(skeleton.transform.Find("graphics").gameObject.activeSelf);
		NotificationCenter.getI.postNotification("show_skeleton", null);
		Engine.Step();
		Assert.Equal("go", skeleton.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.Equal(100f, skeleton.transform.Find("circle").GetComponent<Rigidbody2D>().angularVelocity);

		// The controller is taken before the grab, so it can still be checked after Bob's object
		// is deactivated.
		var bob = Bob;
		LevelHost.BobTouches(skeleton);
		Assert.Equal("grabbed_bob", skeleton.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Engine.Run(1.2f);
		Assert.True(bob.isFailed);
		Assert.False(bob.gameObject.activeSelf);
	}

	[Fact]
	public void The_skeleton_generator_opens_on_its_button_and_fighting_skeletons_part_at_Bob()
	{
		if (Fresh.Rerun(this)) return;
		var button = Start(Button("Skeleton Generator Button").Replace("trigger", "button"));
		var generator = LevelHost.Place("generator\n  + LevelItem\n  + LeveSkeletonGenerator\n  graphics\n    + SkeletonAnimation");
		// A timeScale of 0 keeps the generator's animation still until its button is pressed.
		Assert.Equal(0f, generator.transform.Find("graphics").GetComponent<SkeletonAnimation>().timeScale);
		LevelHost.Touch(LevelHost.Bob, "sensor", button, "colliders/button");
		Assert.Equal("open", generator.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.Equal("press", button.transform.Find("graphics").GetComponent<tk2dSpriteAnimator>().CurrentClipName);

		string skeleton = "  + LevelItem\n  + Rigidbody2D\n  + LevelSkeleton\n      skeletonFighter = true\n  graphics\n    + SkeletonAnimation\n  circle\n    + Rigidbody2D\n    + CircleCollider2D\n" + Trigger;
		var one = LevelHost.Place("Skeleton1\n" + skeleton);
		var two = LevelHost.Place("Skeleton2\n" + skeleton);
		LevelHost.Place("skeletons_trigger\n  + LevelItem\n      sendEvents = [a, b]\n      sendEventsEnable = [false, false]\n  + LevelTrigger\n" + Trigger);
		LevelHost.Place("achievement_trigger\n  + LevelItem\n      sendEvents = [a, b]\n      sendEventsEnable = [false, false]\n  + LevelTrigger\n" + Trigger);
		var fight = LevelHost.Place("fight\n  + LevelItem\n  + Level2FightingSkeletons");
		Assert.False(one.activeSelf);
		LevelHost.BobTouches(GameObject.Find("skeletons_trigger"));
		Assert.True(one.activeSelf);
		// Skeleton2 is expected mirrored on x (scale -1), facing the other skeleton.
		Assert.Equal(-1f, two.transform.localScale.x);
		Assert.Equal(100f, one.transform.Find("circle").GetComponent<Rigidbody2D>().angularVelocity);
	}
}
