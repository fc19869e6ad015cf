using System;
using UnityEngine;

/// <summary>
/// Animated level-complete panel. Its steps are chained through Spine End events: background
/// appears, then stars and roulette bubble, then puzzle, then all buttons.
/// </summary>
public class UI_LevelCompletePanel : MonoBehaviour
{
	public SkeletonAnimation backAnim;
	public SkeletonAnimation bob;
	public SkeletonAnimation puzzle;
	public SkeletonAnimation skin;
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

	public UI_LevelCompletePanel()
	{
	}

	private void Start()
	{
		SoundsManager.getI().callAction("win_screen");
		this.bob.AnimationName = "bob_for_PLC_appears";
		this.checkCurrentSkin();
		// Range(1, 4) with ints excludes 4, so one of three voice clips plays.
		SoundsManager.getI().callAction("Bob_LevelComplete" + UnityEngine.Random.Range(1, 4));
		SavesManager.getI.isRouletteTimerActive = false;
		this.backAnim.AnimationName = "appears";
		// Most of the panel waits for the background "appears" animation to end.
		this.backAnim.state.End += new Spine.AnimationState.StartEndDelegate(this.backShowed);
		this.twitterButton = base.transform.Find("twitter_button").GetComponent<tk2dUIItem>();
		this.twitterButton.OnUp += new Action(this.onTwitterClick);
		this.facebookButton = base.transform.Find("facebook_button").GetComponent<tk2dUIItem>();
		this.facebookButton.OnUp += new Action(this.onFacebookClick);
		this.shopButton.OnUp += new Action(this.onShopButtonClicked);
		this.puzzleButton.OnUp += new Action(this.onPuzzleButtonClicked);
		this.rouletteButton.OnUp += new Action(this.onRouletteButtonClicked);
	}

	public void updateSkin()
	{
		this.checkCurrentSkin();
	}

	private void checkCurrentSkin()
	{
		string currentSkin = SavesManager.getI.getCurrentSkin();
		if (currentSkin == "default")
		{
			this.bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			this.bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (currentSkin == "easy")
		{
			this.bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			this.bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			this.bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + currentSkin;
			this.bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + currentSkin;
		}
		this.bob.Reset();
	}

	/// <summary>
	/// Each End handler unsubscribes itself first so a later animation on the same state does not
	/// run it again.
	/// </summary>
	private void backShowed(Spine.AnimationState state, int trackIndex)
	{
		this.backAnim.state.End -= new Spine.AnimationState.StartEndDelegate(this.backShowed);
		this.checkAchievement();
		this.checkAnalitics();
		System.Random random = new System.Random();
		this.bob.loop = true;
		// Next(1, 4) picks one of three looping poses, 1 to 3.
		this.bob.AnimationName = "bob_for_PLC_" + random.Next(1, 4);
		this.showStars();
		// The roulette is offered outside chapter 0 only.
		if (Game.getI.currentChapter != 0)
		{
			this.rouletteBubble.gameObject.SetActive(true);
			this.rouletteBubble.state.End += new Spine.AnimationState.StartEndDelegate(this.showedRouletteBubble);
		}
		// The puzzle step waits 1 s so the stars can start first.
		base.Invoke("checkPuzzle", 1f);
	}

	private void showStars()
	{
		this.numOfStars = LevelParams.getInstance().getNumOfStars();
		for (int i = 0; i < 3; i++)
		{
			this.stars[i] = base.transform.Find("star_" + (i + 1)).GetComponent<SkeletonAnimation>();
			this.stars[i].gameObject.SetActive(false);
		}
		if (this.numOfStars != 0)
		{
			this.animateStar();
		}
	}

	private void animateStar()
	{
		this.stars[this.animateStarsCounter].gameObject.SetActive(true);
		this.animateStarsCounter++;
		SoundsManager.getI().callAction("Star" + this.animateStarsCounter + "_Take");
		if (this.animateStarsCounter < this.numOfStars)
		{
			base.Invoke("animateStar", 0.5f);
		}
	}

	private void checkSkins()
	{
		// An empty result means nothing was unlocked, and the flow goes straight to the puzzle
		// step.
		this.newSkinName = SkinsManager.getI.checkIfUnlockedSkin(Game.getI.currentChapter, Game.getI.currentLevel);
		if (this.newSkinName != string.Empty)
		{
			this.skin.gameObject.SetActive(true);
			if (this.newSkinName == "default")
			{
				this.skin.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
				this.skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			}
			else if (this.newSkinName == "easy")
			{
				this.skin.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
				this.skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			}
			else
			{
				this.skin.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + this.newSkinName;
				this.skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + this.newSkinName;
			}
			this.skin.Reset();
			this.skin.loop = false;
			// Plays the costume appearance once; skinShowed then switches it to a loop.
			this.skin.AnimationName = "doll_for_PLC_appearance";
			this.skin.state.End += new Spine.AnimationState.StartEndDelegate(this.skinShowed);
			SoundsManager.getI().callAction("win_screen_costume");
		}
		else
		{
			this.checkPuzzle();
		}
	}

	private void skinShowed(Spine.AnimationState state, int trackIndex)
	{
		this.skin.state.End -= new Spine.AnimationState.StartEndDelegate(this.skinShowed);
		this.skin.loop = true;
		this.skin.AnimationName = "doll_for_PLC";
		this.bob.loop = false;
		this.bob.AnimationName = "bob_enjoys_receiving_gifts";
		this.bob.state.End += new Spine.AnimationState.StartEndDelegate(this.bobAfterGotGift);
		this.shopBubble.gameObject.SetActive(true);
		this.shopBubble.state.End += new Spine.AnimationState.StartEndDelegate(this.showedShopBubble);
		this.checkPuzzle();
	}

	private void showedShopBubble(Spine.AnimationState state, int trackIndex)
	{
		this.shopBubble.state.End -= new Spine.AnimationState.StartEndDelegate(this.showedShopBubble);
		this.shopButton.gameObject.SetActive(true);
	}

	private void showedRouletteBubble(Spine.AnimationState state, int trackIndex)
	{
		this.rouletteBubble.state.End -= new Spine.AnimationState.StartEndDelegate(this.showedRouletteBubble);
		this.rouletteButton.gameObject.SetActive(true);
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().AnimationName = "appearance";
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().Reset();
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().state
			.End += new Spine.AnimationState.StartEndDelegate(appearState_End);
	}

	private void appearState_End(Spine.AnimationState state, int trackIndex)
	{
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().state
			.End -= new Spine.AnimationState.StartEndDelegate(appearState_End);
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().AnimationName = "static";
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().loop = true;
		rouletteButton.transform.Find("anim").GetComponent<SkeletonAnimation>().Reset();
	}

	private void bobAfterGotGift(Spine.AnimationState state, int trackIndex)
	{
		this.bob.state.End -= new Spine.AnimationState.StartEndDelegate(this.bobAfterGotGift);
		this.bob.loop = true;
		this.bob.AnimationName = "bob_for_after_taking_gift";
		this.bob.Reset();
	}

	private void checkPuzzle()
	{
		bool flag = LevelParams.getInstance().getIsPuzzleCollected();
		if (Game.getI.currentChapter != 0)
		{
			// The no-ads button shows for non-premium players, except on puzzle levels where the
			// piece was collected.
			if( !LevelParams.getInstance().isLevelWithPuzzle && !SavesManager.getI.premiumGame || LevelParams.getInstance().isLevelWithPuzzle && !flag && !SavesManager.getI.premiumGame)
			{
				this.noadsButton.gameObject.SetActive(true);
				// Subscribed each time this runs, so repeat runs add duplicate handlers.
				this.noadsButton.OnUp += new Action(this.onNoAdsButtonClicked);
			}
		}
		this.puzzle.gameObject.SetActive(flag);
		if (flag)
		{
			SoundsManager.getI().callAction("win_screen_puzzle");
			this.puzzle.gameObject.SetActive(true);
			UnityEngine.Debug.Log("room" + Game.getI.currentChapter+"_"+ LevelParams.getInstance().numOfPuzzle);
			// The same skin name must go to all three puzzle layers (bottom, top, average) so they
			// match, e.g. chapter 2 puzzle 3 gives "room2_3".
			this.puzzle.initialSkinName = "room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle;
			this.puzzle.AnimationName = "bottom";
			this.puzzle.Reset();
			this.puzzle.state.End += new Spine.AnimationState.StartEndDelegate(this.showAllButtons);
			SkeletonAnimation component = this.puzzle.transform.Find("top").GetComponent<SkeletonAnimation>();
			component.initialSkinName = "room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle;
			component.AnimationName = "top";
			component.Reset();
			SkeletonAnimation component2 = this.puzzle.transform.Find("average").GetComponent<SkeletonAnimation>();
			component2.initialSkinName = "room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle;
			component2.AnimationName = "average";
			component2.Reset();
		}
		else
		{
			// With no puzzle the button step runs at once; the null state is never read.
			this.showAllButtons(null, 0);
		}
	}

	private void showAllButtons(Spine.AnimationState state, int trackIndex)
	{
		SoundsManager.getI().callAction("win_screen_buttons");
		// The puzzle button appears only when the puzzle animation is active.
		if (this.puzzle.gameObject.activeInHierarchy)
		{
			this.puzzleButton.gameObject.SetActive(true);
		}
		this.backAnim.AnimationName = "all_btn";
		Transform transform = this.backAnim.transform.Find("top");
		// The remaining buttons stay hidden until the "all_btn" background animation ends.
		this.backAnim.state.End += new Spine.AnimationState.StartEndDelegate(this.allButtonsShowed);
	}

	private void allButtonsShowed(Spine.AnimationState state, int trackIndex)
	{
		this.backAnim.state.End -= new Spine.AnimationState.StartEndDelegate(this.allButtonsShowed);
		this.twitterButton.gameObject.SetActive(true);
		this.facebookButton.gameObject.SetActive(true);
		this.levelsMenuButton.gameObject.SetActive(true);
		this.nextLevelButton.gameObject.SetActive(true);
		this.replayButton.gameObject.SetActive(true);
	}

	private void onTwitterClick()
	{
		UnityEngine.Debug.Log("onTwitterClick");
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
		UI_Shop uI_Shop = UI_Shop.add(true, false, base.transform.Find("shop_container"), this.newSkinName, false);
		uI_Shop.toClose_evnt += new Action<UI_Shop>(this.onShopClosed);
	}

	private void onRouletteButtonClicked()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Roulette_Button", "Scene", "LevelComplete");
		this.isRouletteShow = true;
		showOverlay();
		UI_NewRoulette.add(true);
		// Looks the roulette up by name right after add, so it must exist under the name
		// "Roulette" by then.
		GameObject.Find("Roulette").GetComponent<UI_NewRoulette>().toClose_evnt += new Action<UI_NewRoulette>(this.OnRouletteClosed);
	}

	private void OnRouletteClosed(UI_NewRoulette roulette)
	{
		GameObject.Find("Roulette").GetComponent<UI_NewRoulette>().toClose_evnt -= new Action<UI_NewRoulette>(OnRouletteClosed);
		hideOverlay();
		this.isRouletteShow = false;
	}

	private void showOverlay()
	{
		SoundsManager.getI().callAction("i_upper-window-appear");
		// The overlay depth value 71 sets where it draws relative to the panel.
		UI_Overlay.add(71f);
	}

	private void hideOverlay()
	{
		SoundsManager.getI().callAction("i_upper-window-disappear");
		UI_Overlay.remove();
	}

	private void restartLayerShowedRoulette(RestartLayer layer_in)
	{
		this.restartLayer.onShowed_evnt -= new Action<RestartLayer>(this.restartLayerShowedRoulette);
		GlobalScenesManager.instance.toRouletteScene(this);
	}

	private void onShopClosed(UI_Shop shop_in)
	{
		shop_in.toClose_evnt -= new Action<UI_Shop>(this.onShopClosed);
		this.checkCurrentSkin();
	}

	private void onPuzzleButtonClicked()
	{
		// Subscribe before toPuzzle so the close event from UI_Level refreshes the skin.
		base.transform.parent.GetComponent<UI_Level>().onPuzzleClosed_evnt += new Action<UI_Level>(this.onPuzzleClosed);
		base.transform.parent.GetComponent<UI_Level>().toPuzzle();
	}

	private void onNoAdsButtonClicked()
	{
		UI_LockedMessage uI_LockedMessage = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedPremium, 0, 0);
		uI_LockedMessage.lmc.gameObject.transform.position = new Vector3(4.7f, 3.4f, -30f);
		GameObject gameObject = GameObject.Find("overlay");
		// Moves the overlay to z -33, behind the message at -30, so the message stays on top.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -33f);
	}

	private void onPuzzleClosed(UI_Level levelUI)
	{
		levelUI.onPuzzleClosed_evnt -= new Action<UI_Level>(this.onPuzzleClosed);
		this.checkCurrentSkin();
	}

	private void checkAchievement()
	{
		// Any achievement error is swallowed and logged, so the panel flow continues.
		try
		{
			AchievementsManager.instance.checkLevelAchievements();
			AchievementsManager.instance.checkStarsAchievements();
			AchievementsManager.instance.checkPuzzleAchievements();
			
			AchievementsManager.instance.UpdateSave();
		}
		catch
		{
			UnityEngine.Debug.Log("Horrible things happened! Level complete panel!!!");
		}
	}

	private void checkAnalitics()
	{
	}

	/// <summary>
	/// Pads the level to two digits, e.g. 7 gives "07" and 12 gives "12".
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
