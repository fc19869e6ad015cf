/*
 * Tests level building blocks placed into a running level: a collider fitted to its sprite, hint
 * bubbles and arrows driven by their events, the level number, a fading label and debug buttons.
 * Each object is placed from prefab text, then read back or driven by posted events, taps and
 * simulated time.
 */
using UnityEngine;
using Xunit;

public class LevelPartsTests
{
	[Fact]
	public void A_custom_collider_takes_the_sprite_shape_and_the_debug_switch()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// A square sprite scaled 2 by 1 must give a box collider of the same 2 by 1 size.
		var box = LevelHost.Place("box\n  + MeshRenderer\n  + tk2dSprite\n      spriteName = square\n      spriteScale = (2, 1, 1)\n  + CustomCollider");
		// A circle sprite scaled 3 gives a radius of 1.5, half the scale. isDynamicMovable gives
		// it a cloned movable_dynamic material.
		var ball = LevelHost.Place("ball\n  + MeshRenderer\n  + tk2dSprite\n      spriteName = circle\n      spriteScale = (3, 3, 1)\n  + CustomCollider\n      isDynamicMovable = true");

		Assert.Equal(new Vector2(2, 1), box.GetComponent<BoxCollider2D>().size);
		Assert.Equal(1.5f, ball.GetComponent<CircleCollider2D>().radius);
		Assert.Equal("movable_dynamic(Clone)", ball.GetComponent<Collider2D>().sharedMaterial.name);
		// Turning the debug flag off hides the box's mesh by the next frame.
		LevelParams.getInstance().toShowDebug = false;
		Engine.Step();
		Assert.False(box.GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void Tutorial_hints_show_on_their_own_event_with_the_text_of_the_language()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// The three own events switch this hint on and off. The English text for the key CLOUD is
		// Cloud.
		var bubble = LevelHost.Place(@"bubble
  + LevelItem
      isEventsObject = true
      ownEvents = [show_hint, hide_hint, hide_hint_2]
      ownEventsEnable = [true, true, true]
  + LevelBubbleHint
      localizationKey = CLOUD
      customLocKit = null
  graphics
    + tk2dSprite
  hint_text
    + tk2dTextMesh");
		var hint = LevelHost.Place(@"hint
  + Animator
  + LevelItem
      isEventsObject = true
      ownEvents = [show_hint, hide_hint, hide_hint_2]
      ownEventsEnable = [true, true, true]
  + LevelHint
  arrow [inactive]
    + SkeletonAnimation
  graphics [inactive]
    + tk2dSprite");
		// The text is filled in on placing but stays hidden until show_hint.
		Assert.Equal("Cloud", bubble.transform.Find("hint_text").GetComponent<tk2dTextMesh>().text);
		Assert.False(bubble.transform.Find("hint_text").gameObject.activeSelf);

		NotificationCenter.getI.postNotification("show_hint", null);
		Engine.Run(1f);
		Assert.True(bubble.transform.Find("hint_text").gameObject.activeSelf);
		Assert.True(hint.transform.Find("arrow").gameObject.activeSelf);

		// Shown by force after the level configured it, the bubble slides back to where it stands.
		var forced = LevelHost.Place("forced\n  + LevelItem\n      ownEvents = [-, -, -]\n      ownEventsEnable = [false, false, false]\n  + LevelBubbleHint\n      offsetY = 50\n      showTime = 1\n      localizationKey = CLOUD\n      customLocKit = null\n  graphics\n    + tk2dSprite\n  hint_text\n    + tk2dTextMesh");
		forced.GetComponent<LevelBubbleHint>().forcedAnimate();
		Engine.Run(1.2f);
		Assert.Equal(0f, forced.transform.position.y, 3);
	}

	[Fact]
	public void The_level_number_shows_and_a_fading_text_goes_away()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(2, 11);
		var number = LevelHost.Place("num\n  + tk2dTextMesh\n  + UI_LevelNumAnim");
		// With ShowTime 1, the alpha is below 1 at 1.2 s, and the object is destroyed by 2.2 s.
		var fading = LevelHost.Place("fading\n  + tk2dTextMesh\n  + FadeOutTextMesh\n      ShowTime = 1");
		// Level 2-11 is shown as the chapter, a spaced dash, then the level.
		Assert.Equal("2 - 11", number.GetComponent<tk2dTextMesh>().text);
		Engine.Run(1.2f);
		Assert.True(fading.GetComponent<tk2dTextMesh>().color.a < 1f);
		Engine.Run(1f);
		Assert.True(fading == null);
	}

	[Fact]
	public void The_debug_buttons_work_only_as_set_up_cheat_with_the_secret_button()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var cheat = LevelHost.Place("cheat\n  + tk2dUIItem\n  + DebugCheatBob\n      currentchapter = 3");
		// Without the secret button, the cheat object deactivates itself on waking.
		Assert.False(cheat.activeSelf);

		var clear = LevelHost.Place("clear\n  + tk2dUIItem\n  + UI_ClearTimerButton");
		var kill = LevelHost.Place("kill\n  + tk2dUIItem\n  + UI_ClearTimerButton\n      killLife = true");
		// kill takes one of the three lives and starts the life timer; clear then gives it back.
		kill.GetComponent<tk2dUIItem>().Tap();
		Assert.Equal(2, SavesManager.getI.getLife());
		Assert.True(SavesManager.getI.isLifeTimerActive);
		clear.GetComponent<tk2dUIItem>().Tap();
		Assert.Equal(3, SavesManager.getI.getLife());

		SavesManager.getI.SecretButton = true;
		// With SecretButton on, a new cheat object stays active. Its tap sets chapter 3 from
		// currentchapter, sets lives to 5 and leads to choose_levels.
		cheat = LevelHost.Place("cheat\n  + tk2dUIItem\n  + DebugCheatBob\n      currentchapter = 3");
		cheat.GetComponent<tk2dUIItem>().Tap();
		Assert.Equal(3, Game.getI.currentChapter);
		Assert.Equal(5, SavesManager.getI.getLife());
		Host.RunUntilScene("choose_levels");
	}
}
