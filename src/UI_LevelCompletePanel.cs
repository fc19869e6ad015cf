/*
 * Plays the level-complete panel as a chain of Spine End callbacks. Start plays the background's
 * appear animation, and backShowed then runs achievements, starts a random Bob loop, reveals the
 * stars and, outside chapter 0, the roulette bubble. One second later checkPuzzle shows the puzzle
 * pieces. Their end leads to showAllButtons and then allButtonsShowed, which enables the
 * navigation and share buttons. Each End handler removes itself before acting, so it fires once.
 * When the shop or the puzzle closes, checkCurrentSkin reapplies the saved skin to Bob.
 */
using System;
using UnityEngine;

public class UI_LevelCompletePanel : MonoBehaviour
{
	public SkeletonAnimation backAnim;
	public SkeletonAnimation bob;
	public SkeletonAnimation puzzle;
	public SkeletonAnimation skin;
	/// <summary>
	/// Set by checkSkins and passed to UI_Shop.add when the shop button is pressed.
	/// </summary>
	private string newSkinName;
	public SkeletonAnimation shopBubble;
	public SkeletonAnimation rouletteBubble;
	public tk2dUIItem rouletteButton;
	private int numOfStars;
	private int animateStarsCounter;
	private tk2dUIItem twitterButton;
	private tk2dUIItem facebookButton;
	public tk2dUIItem levelsMenuButton;
	public tk2dUIItem nextLevelButton;
	public tk2dUIItem replayButton;
	public tk2dUIItem shopButton;
	public tk2dUIItem puzzleButton;
	public tk2dUIItem noadsButton;

	private SkeletonAnimation[] stars = new SkeletonAnimation[3];
	private RestartLayer restartLayer;
	private bool isRouletteShow;

	private void Start()
	{
		SoundsManager.getI().callAction("win_screen");
		bob.AnimationName = "bob_for_PLC_appears";
		checkCurrentSkin();
		// Random.Range with int arguments excludes the upper bound, so this plays one of
		// Bob_LevelComplete1 to Bob_LevelComplete3.
		SoundsManager.getI().callAction("Bob_LevelComplete" + UnityEngine.Random.Range(1, 4));
		SavesManager.getI.isRouletteTimerActive = false;
		backAnim.AnimationName = "appears";
		backAnim.state.End += backShowed;
		twitterButton = transform.Find("twitter_button").GetComponent<tk2dUIItem>();
		twitterButton.OnUp += onTwitterClick;
		facebookButton = transform.Find("facebook_button").GetComponent<tk2dUIItem>();
		facebookButton.OnUp += onFacebookClick;
		shopButton.OnUp += onShopButtonClicked;
		puzzleButton.OnUp += onPuzzleButtonClicked;
		rouletteButton.OnUp += onRouletteButtonClicked;
	}

	public void updateSkin()
	{
		checkCurrentSkin();
	}

	/// <summary>
	/// Uses the same skin-to-attachment mapping as the new-skin doll: default has no head and uses
	/// the easy cover. It reads the saved skin, so calling it again after the shop closes picks up
	/// a changed choice.
	/// </summary>
	private void checkCurrentSkin()
	{
		string currentSkin = SavesManager.getI.getCurrentSkin();
		if (currentSkin == "default")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (currentSkin == "easy")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + currentSkin;
		}
		bob.Reset();
	}

	private void backShowed(Spine.AnimationState state, int trackIndex)
	{
		backAnim.state.End -= backShowed;
		checkAchievement();
		checkAnalitics();
		// Next(1, 4) also returns 1 to 3, choosing one of three looping Bob animations.
		System.Random random = new System.Random();
		bob.loop = true;
		bob.AnimationName = "bob_for_PLC_" + random.Next(1, 4);
		showStars();
		// Chapter 0 never shows the roulette bubble or its button.
		if (Game.getI.currentChapter != 0)
		{
			rouletteBubble.gameObject.SetActive(true);
			rouletteBubble.state.End += showedRouletteBubble;
		}
		// checkPuzzle runs by name through Invoke one second after the background finishes
		// appearing.
		Invoke("checkPuzzle", 1f);
	}

	private void showStars()
	{
		// The star objects are looked up here rather than in Start, so they stay untouched until
		// the background animation ends.
		numOfStars = LevelParams.getInstance().getNumOfStars();
		for (int i = 0; i < 3; i++)
		{
			stars[i] = transform.Find("star_" + (i + 1)).GetComponent<SkeletonAnimation>();
			stars[i].gameObject.SetActive(false);
		}
		if (numOfStars != 0)
		{
			animateStar();
		}
	}

	private void animateStar()
	{
		stars[animateStarsCounter].gameObject.SetActive(true);
		animateStarsCounter++;
		// The sound uses the counter after it is incremented, so the stars play Star1_Take,
		// Star2_Take and Star3_Take in order.
		SoundsManager.getI().callAction("Star" + animateStarsCounter + "_Take");
		if (animateStarsCounter < numOfStars)
		{
			Invoke("animateStar", 0.5f);
		}
	}

	private void checkSkins()
	{
		// Asks SkinsManager whether finishing this chapter and level unlocks a skin. An empty name
		// means none, and the flow goes straight to checkPuzzle. Otherwise the doll plays its
		// appearance once and skinShowed continues.
		newSkinName = SkinsManager.getI.checkIfUnlockedSkin(Game.getI.currentChapter, Game.getI.currentLevel);
		if (newSkinName != string.Empty)
		{
			skin.gameObject.SetActive(true);
			if (newSkinName == "default")
			{
				skin.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
				skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			}
			else if (newSkinName == "easy")
			{
				skin.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
				skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			}
			else
			{
				skin.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + newSkinName;
				skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + newSkinName;
			}
			skin.Reset();
			skin.loop = false;
			skin.AnimationName = "doll_for_PLC_appearance";
			skin.state.End += skinShowed;
			SoundsManager.getI().callAction("win_screen_costume");
		}
		else
		{
			checkPuzzle();
		}
	}

	/// <summary>
	/// Once the doll has appeared it loops, Bob plays the gift reaction once, and the shop bubble
	/// appears. The puzzle step starts alongside them.
	/// </summary>
	private void skinShowed(Spine.AnimationState state, int trackIndex)
	{
		skin.state.End -= skinShowed;
		skin.loop = true;
		skin.AnimationName = "doll_for_PLC";
		bob.loop = false;
		bob.AnimationName = "bob_enjoys_receiving_gifts";
		bob.state.End += bobAfterGotGift;
		shopBubble.gameObject.SetActive(true);
		shopBubble.state.End += showedShopBubble;
		checkPuzzle();
	}

	private void showedShopBubble(Spine.AnimationState state, int trackIndex)
	{
		shopBubble.state.End -= showedShopBubble;
		shopButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// The roulette button plays its appearance animation once; appearState_End then switches it to
	/// a looping static animation.
	/// </summary>
	private void showedRouletteBubble(Spine.AnimationState state, int trackIndex)
	{
		rouletteBubble.state.End -= showedRouletteBubble;
		rouletteButton.gameObject.SetActive(true);
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().AnimationName = "appearance";
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().Reset();
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().state
			.End += appearState_End;
	}

	private void appearState_End(Spine.AnimationState state, int trackIndex)
	{
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().state
			.End -= appearState_End;
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().AnimationName = "static";
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().loop = true;
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().Reset();
	}

	private void bobAfterGotGift(Spine.AnimationState state, int trackIndex)
	{
		bob.state.End -= bobAfterGotGift;
		bob.loop = true;
		bob.AnimationName = "bob_for_after_taking_gift";
		bob.Reset();
	}

	private void checkPuzzle()
	{
		bool isPuzzleCollected = LevelParams.getInstance().getIsPuzzleCollected();
		if (Game.getI.currentChapter != 0)
		{
			// && binds tighter than ||, so this reads: not premium and either the level has no
			// puzzle, or it has one that wasn't collected. It is also skipped in chapter 0.
			if( !LevelParams.getInstance().isLevelWithPuzzle && !SavesManager.getI.premiumGame || LevelParams.getInstance().isLevelWithPuzzle && !isPuzzleCollected && !SavesManager.getI.premiumGame)
			{
				noadsButton.gameObject.SetActive(true);
				noadsButton.OnUp += onNoAdsButtonClicked;
			}
		}
		puzzle.gameObject.SetActive(isPuzzleCollected);
		if (isPuzzleCollected)
		{
			SoundsManager.getI().callAction("win_screen_puzzle");
			puzzle.gameObject.SetActive(true);
			Debug.Log("room" + Game.getI.currentChapter+"_"+ LevelParams.getInstance().numOfPuzzle);
			// The bottom, top and average layers share one skin name: chapter 2, puzzle 3 gives
			// room2_3. Only the bottom layer's End continues to showAllButtons.
			puzzle.initialSkinName = "room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle;
			puzzle.AnimationName = "bottom";
			puzzle.Reset();
			puzzle.state.End += showAllButtons;
			SkeletonAnimation puzzleTop = puzzle.transform.Find("top").GetComponent<SkeletonAnimation>();
			puzzleTop.initialSkinName = "room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle;
			puzzleTop.AnimationName = "top";
			puzzleTop.Reset();
			SkeletonAnimation puzzleAverage = puzzle.transform.Find("average").GetComponent<SkeletonAnimation>();
			puzzleAverage.initialSkinName = "room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle;
			puzzleAverage.AnimationName = "average";
			puzzleAverage.Reset();
		}
		else
		{
			// With no puzzle collected, the buttons step runs at once without an animation state.
			showAllButtons(null, 0);
		}
	}

	private void showAllButtons(Spine.AnimationState state, int trackIndex)
	{
		SoundsManager.getI().callAction("win_screen_buttons");
		// The puzzle button appears only when the puzzle piece is active, that is, when it was
		// collected on this play.
		if (puzzle.gameObject.activeInHierarchy)
		{
			puzzleButton.gameObject.SetActive(true);
		}
		backAnim.AnimationName = "all_btn";
		backAnim.state.End += allButtonsShowed;
	}

	private void allButtonsShowed(Spine.AnimationState state, int trackIndex)
	{
		backAnim.state.End -= allButtonsShowed;
		twitterButton.gameObject.SetActive(true);
		facebookButton.gameObject.SetActive(true);
		levelsMenuButton.gameObject.SetActive(true);
		nextLevelButton.gameObject.SetActive(true);
		replayButton.gameObject.SetActive(true);
	}

	private void onTwitterClick()
	{
		Debug.Log("onTwitterClick");
		UnityAnalyticsIntegration.CustomStringEvent("Twitter_Button", "Scene", "LevelComplete");
		Application.OpenURL("http://www.game-studio.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Twitter.php?utm_source=google_play&utm_medium=snail_bob_2_free_gp&utm_term=twitter_button&utm_content=level_complete&utm_campaign=snail_bob_2_1_0_0");
	}

	private void onFacebookClick()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Facebook_Button", "Scene", "LevelComplete");
		Application.OpenURL("http://www.game-studio.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Facebook.php?utm_source=google_play&utm_medium=snail_bob_2_free_gp&utm_term=facebook_button&utm_content=level_complete&utm_campaign=snail_bob_2_1_0_0");
	}

	private void onShopButtonClicked()
	{
		// The shop is created under the shop_container child; closing it triggers onShopClosed to
		// reapply Bob's skin.
		UI_Shop shop = UI_Shop.add(true, false, transform.Find("shop_container"), newSkinName, false);
		shop.toClose_evnt += onShopClosed;
	}

	private void onRouletteButtonClicked()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Roulette_Button", "Scene", "LevelComplete");
		isRouletteShow = true;
		showOverlay();
		UI_NewRoulette.add(true);
		// The roulette component is found on the object named Roulette after UI_NewRoulette.add,
		// so its close event can remove the overlay shown above.
		GameObject.Find("Roulette").GetComponent<UI_NewRoulette>().toClose_evnt += OnRouletteClosed;
	}

	private void OnRouletteClosed(UI_NewRoulette roulette)
	{
		GameObject.Find("Roulette").GetComponent<UI_NewRoulette>().toClose_evnt -= OnRouletteClosed;
		hideOverlay();
		isRouletteShow = false;
	}

	private void showOverlay()
	{
		SoundsManager.getI().callAction("i_upper-window-appear");
		UI_Overlay.add(71f);
	}

	private void hideOverlay()
	{
		SoundsManager.getI().callAction("i_upper-window-disappear");
		UI_Overlay.remove();
	}

	private void restartLayerShowedRoulette(RestartLayer layer_in)
	{
		restartLayer.onShowed_evnt -= restartLayerShowedRoulette;
		GlobalScenesManager.instance.toRouletteScene(this);
	}

	private void onShopClosed(UI_Shop shop_in)
	{
		shop_in.toClose_evnt -= onShopClosed;
		checkCurrentSkin();
	}

	private void onPuzzleButtonClicked()
	{
		// Subscribes before calling toPuzzle so the close event is heard. The parent object must
		// carry UI_Level.
		transform.parent.GetComponent<UI_Level>().onPuzzleClosed_evnt += onPuzzleClosed;
		transform.parent.GetComponent<UI_Level>().toPuzzle();
	}

	private void onNoAdsButtonClicked()
	{
		UI_LockedMessage uI_LockedMessage = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedPremium, 0, 0);
		uI_LockedMessage.lmc.gameObject.transform.position = new Vector3(4.7f, 3.4f, -30f);
		GameObject gameObject = GameObject.Find("overlay");
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -33f);
	}

	private void onPuzzleClosed(UI_Level levelUI)
	{
		levelUI.onPuzzleClosed_evnt -= onPuzzleClosed;
		checkCurrentSkin();
	}

	private void checkAchievement()
	{
		// Any exception from the achievement checks or the save is caught and logged, so the rest
		// of backShowed still runs.
		try
		{
			AchievementsManager.instance.checkLevelAchievements();
			AchievementsManager.instance.checkStarsAchievements();
			AchievementsManager.instance.checkPuzzleAchievements();
			
			AchievementsManager.instance.UpdateSave();
		}
		catch
		{
			Debug.Log("Horrible things happened! Level complete panel!!!");
		}
	}

	private void checkAnalitics()
	{
	}

	/// <summary>
	/// Pads levels below 10 with a leading zero: level 7 gives "07", while level 12 gives "12".
	/// </summary>
	private string getL()
	{
		int currentLevel = Game.getI.currentLevel;
		if (currentLevel < 10)
		{
			return "0" + currentLevel;
		}
		return currentLevel.ToString();
	}
}
