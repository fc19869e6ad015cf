/*
 * Covers the wardrobe and store flow: opening the shop from the main menu, tile state and prices,
 * wearing outfits, scrolling, the store messages, what each completed product grants, the outfit
 * unlock rules in the save data, the promocode field, and the shop scene entered from a level's
 * pause menu. OpenWardrobe and Tile are shared helpers. Purchase requests are recorded in
 * InAppPurchasing.purchaseRequests, and grants are observed after
 * InAppPurchasing.CompletePurchase.
 */
using System.IO;
using System.Linq;
using EasyMobile;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Opens the wardrobe through the main menu button and runs one second before looking up the
	/// Shop object by name, so the opening has finished.
	/// </summary>
	static UI_Shop OpenWardrobe()
	{
		Host.ToMainMenu();
		GameObject.Find("main_menu").GetComponent<UI_MainMenu>().warbdobeBtn.Tap();
		Engine.Run(1f);
		return GameObject.Find("Shop").GetComponent<UI_Shop>();
	}

	/// <summary>
	/// Outfit tiles are direct children of skinsContainer, each named after its outfit.
	/// </summary>
	static Transform Tile(UI_Shop shop, string name) { return shop.skinsContainer.transform.Find(name); }

	[Fact]
	public void Tapping_an_owned_outfit_wears_it_and_locked_ones_show_their_store_price()
	{
		if (Fresh.Rerun(this)) return;
		var shop = OpenWardrobe();
		// The wardrobe shows eighteen tiles, the same total the save reports once all outfits are
		// unlocked. The default outfit starts selected, and king starts locked with its store
		// price on the tile.
		Assert.Equal(18, shop.skinsContainer.transform.childCount);
		Assert.True(Tile(shop, "default").GetComponent<UI_ShopSkin>().selectedLayer.activeSelf);
		Assert.True(Tile(shop, "king").GetComponent<UI_ShopSkin>().isLocked);
		Assert.Equal("$0.99", Tile(shop, "king").Find("lockedObj/lockedNum").GetComponent<tk2dTextMesh>().text);

		// Tapping an owned tile saves current_skin in costumeXML.xml, sets Game.getI.currentSkin
		// and, after the two-second run, changes Bob's head attachment.
		Tile(shop, "easy").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(2f);
		Assert.Contains("current_skin=\"easy\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "costumeXML.xml")));
		Assert.Equal("easy", Game.getI.currentSkin);
		Assert.Equal("parts/bob/skin/head/head_easy_1", shop.bob.skeleton.Data.FindSlot("head").AttachmentName);

		// One right scroll moves the container to an x of about -5.6, compared to two decimal
		// places.
		shop.rightBtn.Tap();
		Engine.Run(1f);
		Assert.Equal(-5.6f, shop.skinsContainer.transform.localPosition.x, 2);
	}

	[Fact]
	public void The_all_outfits_tile_goes_to_the_store_which_answers_unpaid()
	{
		if (Fresh.Rerun(this)) return;
		var shop = OpenWardrobe();
		// The all-outfits tile refuses a tap at the start position. After two right scrolls it
		// accepts one, and the tap shows the locked message for buying all outfits.
		Assert.False(Tile(shop, "unlock_all_outfits").GetComponent<tk2dUIItem>().Tap());
		shop.rightBtn.Tap();
		Engine.Run(1f);
		shop.rightBtn.Tap();
		Engine.Run(1f);
		Assert.True(Tile(shop, "unlock_all_outfits").GetComponent<tk2dUIItem>().Tap());
		Engine.Run(1f);
		var message = GameObject.Find("Locked Message Container/LockedMessage(Clone)").transform;
		Assert.True(message.Find("locked_buy_all_outfits").gameObject.activeSelf);
		message.Find("locked_buy_all_outfits/okay_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		// Confirming sends exactly one purchase request, but with no completion nothing is
		// granted: unlockAllOutfits stays false and two outfits remain collected.
		Assert.Equal(new[] { "unlock_all_outfits" }, InAppPurchasing.purchaseRequests);
		Assert.False(SavesManager.getI.unlockAllOutfits);
		Assert.Equal(2, SavesManager.getI.GetCollectedOutfits());
	}

	[Fact]
	public void A_locked_outfit_goes_to_BuyCostumeByName_which_as_written_opens_everything_without_a_purchase()
	{
		if (Fresh.Rerun(this)) return;
		var shop = OpenWardrobe();
		// Tapping the locked king tile logs one Buy_in_Market analytics event and sends no
		// purchase request. Yet afterwards the save has all outfits unlocked, premium on and the
		// tile unlocked.
		Tile(shop, "king").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(2f);
		Assert.Single(GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().events, e => e.StartsWith("Buy_in_Market/"));
		Assert.Empty(InAppPurchasing.purchaseRequests);
		Assert.True(SavesManager.getI.unlockAllOutfits);
		Assert.True(SavesManager.getI.premiumGame);
		Assert.False(Tile(shop, "king").GetComponent<UI_ShopSkin>().isLocked);
	}

	[Fact]
	public void Only_a_completed_purchase_grants_what_its_product_gives()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Assert.False(SavesManager.getI.premiumGame);
		// Calling the store methods alone changes nothing after a step. The flags turn on only
		// once CompletePurchase runs for the matching product names.
		GameManagerStore.BuyPremium();
		GameManagerStore.BuyAllLevels();
		Engine.Step();
		Assert.False(SavesManager.getI.premiumGame);
		Assert.False(SavesManager.getI.unlockAllChapters);

		int rooms = 0;
		// The counter checks that completing the chapters product posts unlock_all_chapters_bought
		// exactly once.
		NotificationCenter.getI.addCallback("unlock_all_chapters_bought", s => rooms++);
		InAppPurchasing.CompletePurchase("Premium");
		InAppPurchasing.CompletePurchase("Unlock All Chapters");
		InAppPurchasing.CompletePurchase("ninja");
		Assert.True(SavesManager.getI.premiumGame);
		Assert.True(SavesManager.getI.unlockAllChapters);
		Assert.Equal(1, rooms);
		for (int chapter = 1; chapter <= 4; chapter++) Assert.True(SavesManager.getI.getAvailableChapter(chapter));
		// After these three completions three outfits are collected, and unlockAllOutfits stays
		// false until its own product completes, which brings the count to all 18.
		Assert.Equal(3, SavesManager.getI.GetCollectedOutfits());
		Assert.False(SavesManager.getI.unlockAllOutfits);

		InAppPurchasing.CompletePurchase("unlock_all_outfits");
		Assert.True(SavesManager.getI.unlockAllOutfits);
		Assert.Equal(18, SavesManager.getI.GetCollectedOutfits());
	}

	[Fact]
	public void Outfit_rules_open_one_outfit_by_name_at_random_or_all()
	{
		if (Fresh.Rerun(this)) return;
		SavesManager.getI.setAvailableCosume("chicken_mario");
		SavesManager.getI.setAvailableCosume("batman", false);
		// Opening chicken_mario, and batman with false as its second argument, leaves four
		// collected outfits.
		Assert.Equal(4, SavesManager.getI.GetCollectedOutfits());
		// Twenty random openings must never open an outfit that the hide config marks hide="true".
		// Each skin in the new config is matched to its hide entry by name.
		for (int i = 0; i < 20; i++) SavesManager.getI.setAvailableRandomCostume();
		var order = SavesManager.getI.getHideSkinsConfig().ChildNodes.Cast<System.Xml.XmlNode>();
		foreach (System.Xml.XmlNode skin in SavesManager.getI.getSkinsNewConfig().ChildNodes)
		{
			bool hidden = order.Any(o => o.Attributes["name"].Value == skin.Attributes["name"].Value && o.Attributes["hide"].Value == "true");
			if (hidden) Assert.Equal("false", skin.Attributes["is_available"].Value);
		}
		SavesManager.getI.activateAllCosume();
		Assert.Equal(18, SavesManager.getI.GetCollectedOutfits());
	}

	[Fact]
	public void The_promocode_field_keeps_nine_characters()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// The field is shown with an empty code. After one step, OnGUI cuts the twelve typed
		// characters to nine, giving ABCDEFGHI.
		var field = new GameObject("input").AddComponent<UI_PromocodeInput>();
		field.canShow = true;
		field.promocodetext = "";
		Engine.Step();
		Input.inputString = "ABCDEFGHIJKL";
		Engine.Broadcast("OnGUI");
		Assert.Equal("ABCDEFGHI", field.promocodetext);
	}
}

public class ShopSceneTests
{
	/// <summary>
	/// Opens the shop from a running level by tapping the pause button and then the pause menu's
	/// shop button.
	/// </summary>
	static void ShopFromPause()
	{
		Host.Tap("level_template/UI/gameplay_ui_container/top_right_buttons/pause_button");
		Host.Tap("level_template/UI/level_pause_ui/shop_btn");
	}

	[Fact]
	public void The_shop_scene_returns_to_the_level_and_its_roulette_button_loads_the_roulette_scene()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		ShopFromPause();
		Host.RunUntilScene("Shop");
		Engine.Run(1f);
		var shop = GameObject.Find("Shop").GetComponent<UI_Shop>();
		// Here the shop loads as its own scene, and closing it returns to the ch1_03_Level scene
		// started above.
		Assert.True(shop.haveOwnScene);
		shop.closeButton.Tap();
		Host.RunUntilScene("ch1_03_Level");

		// After three seconds back in the level the shop is reopened, and its roulette button must
		// load the NewRoulette scene.
		Engine.Run(3f);
		ShopFromPause();
		Host.RunUntilScene("Shop");
		Engine.Run(1f);
		GameObject.Find("Shop").GetComponent<UI_Shop>().rouletteBtn.Tap();
		Host.RunUntilScene("NewRoulette");
	}

	[Fact]
	public void The_tutorial_wardrobe_shows_its_hints_and_only_the_first_outfits_and_super_premium_hides_offers()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// UI_Shop.add with both flags true opens the tutorial wardrobe. The hint text is shown and
		// only six tiles exist: the second unlocked, the third locked.
		var shop = UI_Shop.add(true, true);
		Engine.Run(1f);
		Assert.Equal("Choose an outfit for Bob!", GameObject.Find("Shop Tutorial").transform.Find("bubble_container/bubble/hint_text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(6, shop.skinsContainer.transform.childCount);
		Assert.False(shop.skinsContainer.transform.GetChild(1).GetComponent<UI_ShopSkin>().isLocked);
		Assert.True(shop.skinsContainer.transform.GetChild(2).GetComponent<UI_ShopSkin>().isLocked);

		var about = Prefabs.Parse("about\n  + UI_About_Skin".Split('\n'), "test").GetComponent<UI_About_Skin>();
		// The puzzle type shows the puzzle_fo_open_panel sprite, with 12 in numOfNeedItemsText and
		// 3 in chaperNumText.
		about.configurate("puzzle", "12", "", "3");
		Assert.Equal("12", about.numOfNeedItemsText.text);
		Assert.Equal("puzzle_fo_open_panel", about.itemIcon.CurrentSprite.name);
		Assert.Equal("3", about.chaperNumText.text);

		// With IsSuper set, activating a UI_HideSuperPremium object destroys it within one step.
		// The == null check relies on Unity treating destroyed objects as equal to null.
		GameManagerStore.Instance.IsSuper = true;
		var offer = Prefabs.Parse("offer\n  + UI_HideSuperPremium".Split('\n'), "test");
		offer.SetActive(false);
		offer.SetActive(true);
		Engine.Step();
		Assert.True(offer == null);
	}
}
