/*
 * Spins the roulette overlay and checks what each spin grants. Without a rewarded ad ready a spin
 * grants nothing. Here the first spin gives a costume, the next gives lives, and closing after the
 * third starts a timed cooldown; with every costume taken, a spin gives lives. UnityEngine.Random
 * seeds make the draws repeatable, and the scene version returns to the scene stored in
 * Game.lastSceneForRoulette.
 */
using System;
using UnityEngine;
using Xunit;

public class RouletteTests
{
	/// <summary>
	/// Opens the roulette over the main menu and waits 1 s before looking it up.
	/// </summary>
	static UI_NewRoulette Open()
	{
		Host.ToMainMenu();
		UI_NewRoulette.add(true);
		Engine.Run(1f);
		return GameObject.Find("Roulette").GetComponent<UI_NewRoulette>();
	}

	/// <summary>
	/// A spin taps start and then gives the roulette 3 s to finish.
	/// </summary>
	static void Spin(UI_NewRoulette roulette)
	{
		roulette.start_roulette_btn.Tap();
		Engine.Run(3f);
	}

	[Fact]
	public void A_spin_with_no_ad_ready_changes_nothing()
	{
		if (Fresh.Rerun(this)) return;
		var roulette = Open();
		int outfits = SavesManager.getI.GetCollectedOutfits();
		// With no rewarded video ready the spin grants nothing: outfits and lives stay as they
		// were, isFirstRoulette stays true and the start button stays enabled.
		Spin(roulette);
		Assert.Equal(outfits, SavesManager.getI.GetCollectedOutfits());
		Assert.Equal(3, SavesManager.getI.getLife());
		Assert.True(SavesManager.getI.isFirstRoulette);
		Assert.True(roulette.start_roulette_btn.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void Spins_give_a_costume_to_wear_then_lives_and_after_the_spins_in_a_row_the_cooldown()
	{
		if (Fresh.Rerun(this)) return;
		var roulette = Open();
		// Seed 1 makes the draws repeatable. The first spin is expected to give a new costume,
		// shown on the card.
		UnityEngine.Random.InitState(1);
		IronSource.SetRewardedVideoReady(true);
		int outfits = SavesManager.getI.GetCollectedOutfits();

		Spin(roulette);
		Assert.False(SavesManager.getI.isFirstRoulette);
		Assert.True(roulette.CardAnim.gameObject.activeSelf);
		Assert.Equal(outfits + 1, SavesManager.getI.GetCollectedOutfits());
		roulette.card_wear_btn.Tap();
		Engine.Run(1f);
		// Wearing it makes openedCostume the current skin and hides the card.
		Assert.Equal(SavesManager.getI.openedCostume, SavesManager.getI.getCurrentSkin());
		Assert.False(roulette.CardAnim.gameObject.activeSelf);

		Spin(roulette);
		// The second spin raises lives above the 3 at start and shows no card.
		Assert.True(SavesManager.getI.getLife() > 3);
		Assert.False(roulette.CardAnim.gameObject.activeSelf);

		Spin(roulette);
		// After the third spin, closing the card starts a cooldown ending 59 to 60 minutes from
		// now. The timer text must match 59:xx or 00:xx, and the start button is disabled.
		roulette.card_back_btn.Tap();
		Engine.Step();
		Assert.True(SavesManager.getI.isRouletteTimerActive);
		Assert.InRange((SavesManager.getI.GetStartedRouletteLastTimerData() - DateTime.Now).TotalMinutes, 59, 60);
		var timer = roulette.transform.Find("buttons/timer_txt").GetComponent<tk2dTextMesh>();
		Assert.True(timer.gameObject.activeSelf);
		Assert.Matches("^(59|00):[0-9][0-9]$", timer.text);
		Assert.False(roulette.start_roulette_btn.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void With_every_costume_taken_a_spin_past_the_reel_end_gives_lives()
	{
		if (Fresh.Rerun(this)) return;
		var roulette = Open();
		// Every skin in the config is marked available and the first-spin flag is cleared, so no
		// costume is left to give. The last gift is set to live.
		foreach (System.Xml.XmlNode skin in SavesManager.getI.getSkinsNewConfig().ChildNodes) skin.Attributes["is_available"].Value = "true";
		SavesManager.getI.isFirstRoulette = false;
		SavesManager.getI.setLastGiftInArray("live");
		IronSource.SetRewardedVideoReady(true);
		// This seed draws the last step of the reel, which passes its end.
		UnityEngine.Random.InitState(4);
		Spin(roulette);
		Assert.False(roulette.CardAnim.gameObject.activeSelf);
		Assert.True(SavesManager.getI.getLife() > 3);
	}
}

public class RouletteSceneTests
{
	[Fact]
	public void The_roulette_scene_goes_back_to_the_scene_it_came_from()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Game.lastSceneForRoulette = "choose_rooms";
		GlobalScenesManager.instance.toRouletteScene(null);
		Host.RunUntilScene("NewRoulette");
		Engine.Run(1f);
		var roulette = GameObject.Find("Roulette").GetComponent<UI_NewRoulette>();
		// The scene version is off the stage, so the won costume moves in z to -1.8 and keeps its
		// x and y of (1, 2).
		Assert.False(roulette.ShowOnStage);
		// Off the stage the costume comes forward where it stands.
		roulette.costumePref.transform.position = new Vector3(1, 2, 0);
		IronSource.SetRewardedVideoReady(true);
		roulette.start_roulette_btn.Tap();
		Engine.Run(3f);
		Assert.Equal(new Vector3(1, 2, -1.8f), roulette.costumePref.transform.position);
		roulette.card_back_btn.Tap();
		Engine.Step();
		roulette.closeButton.Tap();
		Host.RunUntilScene("choose_rooms");
		// Closing returns to choose_rooms and clears lastSceneForRoulette to an empty string.
		Assert.Equal("", Game.lastSceneForRoulette);
	}
}
