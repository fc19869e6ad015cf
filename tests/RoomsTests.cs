/*
 * Drives the rooms carousel reached from the main menu by swiping a number of cards, tapping the
 * centre card and reading the card texts. It checks which scene or message each card leads to, the
 * requests made by the gift and rate cards, the unlock-all offer, and the shop and roulette
 * overlays. The results saved in SavesManager decide which rooms are open.
 */
using UnityEngine;
using Xunit;

public class RoomsTests
{
	/// <summary>
	/// Reaches the rooms menu and waits 1 s before returning.
	/// </summary>
	static void ToRooms()
	{
		Host.ToMainMenu();
		Host.Tap("main_menu/playBtn");
		Host.RunUntilScene("choose_rooms");
		Engine.Run(1f);
	}

	/// <summary>A finger drags the carousel by the given number of cards (positive: to the next ones).</summary>
	static void Swipe(int cards)
	{
		var area = GameObject.Find("choose_rooms/swipe_area").GetComponent<tk2dUIItem>();
		for (int i = 0; i < System.Math.Abs(cards); i++)
		{
			// Each card is one press, a 200-pixel horizontal move and a release, followed by 1.5 s
			// for the carousel to settle. A negative move advances to the next card and a positive
			// one goes back.
			area.Press();
			Engine.Step();
			Input.mousePosition += new Vector3(cards > 0 ? -200 : 200, 0);
			Engine.Step();
			area.Release();
			Engine.Run(1.5f);
		}
	}

	/// <summary>
	/// Tapping the swipe area acts on the card in the centre, and 2 s lets its action start.
	/// </summary>
	static void TapCentre() { Host.Tap("choose_rooms/swipe_area"); Engine.Run(2f); }

	static Transform Card(string name) { return GameObject.Find("choose_rooms/rooms/" + name).transform; }

	[Fact]
	public void A_room_opens_at_its_stars_plays_its_unlock_once_and_its_card_leads_to_its_levels()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// Fourteen levels at 3 stars give the 42 stars shown on room 1's card and open chapter 2.
		for (int level = 1; level <= 14; level++) SavesManager.getI.saveLevelResults(1, level, 3, false);
		Assert.True(SavesManager.getI.getAvailableChapter(2));
		Host.Tap("main_menu/playBtn");
		Host.RunUntilScene("choose_rooms");
		Engine.Run(1f);

		// Entering the menu marks room 2's unlock_anim_showed as true.
		Assert.Equal("true", SavesManager.getI.getRoomSaves(2).Attributes["unlock_anim_showed"].Value);
		Assert.Equal("0/90", Card("room_2").Find("stars_txt").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("42/90", Card("room_1").Find("stars_txt").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("0/12", Card("room_1").Find("puzzles_txt").GetComponent<tk2dTextMesh>().text);
		// Room 3 stays locked: its card shows 100 and the closed back sprite.
		Assert.Equal("100", Card("room_3").Find("stars_locked").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("plashka_room_3_close", Card("room_3").Find("back").GetComponent<tk2dSprite>().CurrentSprite.name);

		// Two cards forward from the starting card reach room 2, and tapping it opens
		// choose_levels with chapter 2 current.
		Swipe(2);
		TapCentre();
		Host.RunUntilScene("choose_levels");
		Assert.Equal(2, Game.getI.currentChapter);
	}

	[Fact]
	public void A_locked_room_shows_the_stars_it_needs_and_the_learning_room_starts_its_tutorial()
	{
		if (Fresh.Rerun(this)) return;
		ToRooms();
		// Without saved stars room 2 is locked. Tapping it shows the locked-chapter message
		// needing 40, and the scene stays choose_rooms.
		Swipe(2);
		TapCentre();
		var message = GameObject.Find("Locked Message Container/LockedMessage(Clone)");
		Assert.True(message.transform.Find("locked_chapter").gameObject.activeSelf);
		Assert.Equal("40", message.transform.Find("locked_chapter/first_need/num_text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("choose_rooms", Application.loadedLevelName);

		message.transform.Find("back").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		// Two cards back return to the starting card, which opens level 1 of chapter 0.
		Swipe(-2);
		TapCentre();
		Host.RunUntilScene("ch0_01_Level");
		Assert.Equal(0, Game.getI.currentChapter);
		Assert.Equal(1, Game.getI.currentLevel);
	}

	[Fact]
	public void The_gift_and_rate_cards_open_the_store_and_the_review()
	{
		if (Fresh.Rerun(this)) return;
		ToRooms();
		// One card back is the gift card, which opens exactly one URL. Six cards on from there is
		// the rate card, which asks once for a store review.
		Swipe(-1);
		TapCentre();
		Assert.Single(Application.openedURLs);
		Swipe(6);
		TapCentre();
		Assert.Equal(1, EasyMobile.StoreReview.requests);
	}

	[Fact]
	public void The_offer_to_unlock_all_rooms_goes_to_the_store_which_answers_unpaid()
	{
		if (Fresh.Rerun(this)) return;
		ToRooms();
		Host.Tap("UnlockAllChapters/button");
		Engine.Run(1f);
		// The unlock-all button requests Unlock All Chapters. Unpaid, the flag stays false and
		// chapter 2 stays locked.
		Assert.Equal(new[] { "Unlock All Chapters" }, EasyMobile.InAppPurchasing.purchaseRequests);
		Assert.False(SavesManager.getI.unlockAllChapters);
		Assert.False(SavesManager.getI.getAvailableChapter(2));
	}
}

public class RoomsOverlayTests
{
	[Fact]
	public void The_shop_and_roulette_buttons_of_the_rooms_menu_open_their_overlays()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Host.Tap("main_menu/playBtn");
		Host.RunUntilScene("choose_rooms");
		Engine.Run(1f);
		var menu = GameObject.Find("choose_rooms").GetComponent<UI_ChooseRooms>();

		// The shop lists 18 skin entries. Its close button sends the hide trigger, and the shop is
		// disabled by 2 s.
		menu.toShopButton.Tap();
		Engine.Run(1f);
		var shop = GameObject.Find("Shop").GetComponent<UI_Shop>();
		Assert.True(shop.isEnabled);
		Assert.Equal(18, shop.skinsContainer.transform.childCount);
		shop.closeButton.Tap();
		Engine.Run(2f);
		Assert.False(shop.isEnabled);
		Assert.Contains("hide", shop.GetComponent<Animator>().triggers);

		menu.toRouletteBtn.Tap();
		Engine.Run(1f);
		Assert.NotNull(GameObject.Find("Roulette").GetComponent<UI_NewRoulette>());
		// The roulette opens as an overlay, so the loaded scene is still choose_rooms.
		Assert.Equal("choose_rooms", Application.loadedLevelName);
	}
}
