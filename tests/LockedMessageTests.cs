/*
 * Checks the variants of the locked message window: which part each one shows, and what its
 * buttons do. Message looks the window clone up again on every use, because Close hides it and the
 * next add creates a new one.
 */
using UnityEngine;
using Xunit;

public class LockedMessageTests
{
	static Transform Message { get { return GameObject.Find("Locked Message Container/LockedMessage(Clone)").transform; } }

	static void Close()
	{
		Message.GetComponent<UI_LockedMessage>().HideMessage();
		// The one-second run lets the hide finish before the next variant is added.
		Engine.Run(1f);
	}

	[Fact]
	public void Each_variant_shows_its_part_and_its_buttons_do_what_it_offers()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();

		// Past its end date the menu's promocode button is hidden; its handler opens the window so.
		GameObject.Find("Batch").GetComponent<BatchManager>().EnterPromocode();
		Assert.True(Message.Find("locked_promocode_batch").gameObject.activeSelf);
		// Typing a code and pressing okay shows the loading overlay.
		Message.GetComponentInChildren<tk2dUITextInput>().Text = "CODE123";
		Message.Find("locked_promocode_batch/okay_btn").GetComponent<tk2dUIItem>().Tap();
		Assert.NotNull(GameObject.Find("Overlay Loading Container"));
		Close();

		UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedPremium);
		Message.Find("locked_need_premium/premium_btn").GetComponent<tk2dUIItem>().Tap();
		Close();
		UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedBuyAllOutfits);
		Assert.NotNull(GameObject.Find("Locked Message Container/overlay_bg"));
		Message.Find("locked_buy_all_outfits/okay_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		// Both purchase requests are recorded in order, but neither flag is set, because a request
		// alone does not grant the purchase.
		Assert.Equal(new[] { "Premium", "unlock_all_outfits" }, EasyMobile.InAppPurchasing.purchaseRequests);
		Assert.False(SavesManager.getI.premiumGame);
		Assert.False(SavesManager.getI.unlockAllOutfits);
		Close();

		// The extra argument 1 makes the batch variant show its success part and hide its failed
		// part.
		UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedBatch, 1);
		Assert.True(Message.Find("locked_batch/succes").gameObject.activeSelf);
		Assert.False(Message.Find("locked_batch/failed").gameObject.activeSelf);
		Message.Find("back").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		// Back removes the whole container, overlay included.
		Assert.Null(GameObject.Find("Locked Message Container"));

		Game.getI.currentChapter = 1;
		GlobalScenesManager.instance.toLevelsMenu(null);
		Host.RunUntilScene("choose_levels");
		// The levels menu's unlock button opens the locked-levels variant.
		GameObject.Find("choose_levels").GetComponent<UI_ChooseLevels>().unlockLevelsButton.Tap();
		Assert.True(Message.Find("locked_levels").gameObject.activeSelf);
	}
}
