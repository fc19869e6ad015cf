/*
 * Runs a roulette where each spin follows a rewarded ad. After the ad hides, a reel slot from 1 to
 * 10 is chosen, and the reel's Spine animation plays up to an event. An even slot then opens a
 * costume card, while an odd slot grants one to three lives. Spine Event and Complete handlers
 * chain the stages, each one removing itself before it acts. After the saved number of spins in a
 * row, the start button is locked behind a countdown kept in SavesManager.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_NewRoulette : MonoBehaviour{

	/* Public GameObjects */
	public tk2dUIItem closeButton;
	public tk2dUIItem shopButton;
	public tk2dSprite overlay;
	bool isOverlay = false;
	bool isShopShow = false;
	public tk2dUIItem start_roulette_btn;
	public SkeletonAnimation Reel;
	List<Transform> roulettePart;
	public SkeletonAnimation costumePref;
	public SkeletonAnimation healthPref;
	GameObject base_roulette;
	bool IsMoving = false;
	bool isBlock = false;
	public tk2dTextMesh liveTxt;
	public tk2dTextMesh attemptText;

	/* Skin Customization*/
	public SkeletonAnimation bob;
	public SkeletonAnimation curtain;
	RestartLayer restartLayer;
	bool isInOverlay = false;

	/* Card Event*/
	public Transform CardAnim;
	public tk2dUIItem card_back_btn;
	public tk2dUIItem card_wear_btn;

	/* Action */
	public event Action<UI_NewRoulette> toClose_evnt;

	/// <summary>
	/// openElement is the slot of the current spin. Its parity picks the reward, and it names the
	/// rotate_N_start and rotate_N_finish reel animations.
	/// </summary>
	int openElement;
	IEnumerator timercourotine;
	tk2dTextMesh timerBtnText;
	GameObject startBtntext;
	public string timeTimer{ get; set; }
	public bool ShowOnStage = false;
	/// <summary>
	/// RotateRouletteInARow counts spins since the last reset and is compared with SavesManager's
	/// limit to start the cooldown.
	/// </summary>
	int RotateRouletteInARow = 0;
	[HideInInspector] public bool isEnabled = true;

	public SkeletonAnimation Arrow;
	bool IsShowArrow = false;
	int showArrowCount = 0;

	GameObject panel_level_complete;

	/// <summary>
	/// Reuses an object named Roulette rather than creating a second one, and sets isEnabled back
	/// to true so show is not ignored. In a scene whose name contains Level, it sits at (4.83,
	/// 3.2). With isShowOnStage and a level_template present, it is parented to a Roulette
	/// Container moved to the camera's x and y.
	/// </summary>
	public static UI_NewRoulette add(bool isShowOnStage = false) {

		if(GameObject.Find("Roulette") == null) {
			UnityEngine.Object prefab = Resources.Load("prefabs/newRoulette/Roulette");
			GameObject newLayer = UnityEngine.Object.Instantiate(prefab) as GameObject;
			if(!Application.loadedLevelName.Contains("Level"))
				newLayer.transform.position = new Vector3(0.0f, 0.0f, -35.0f);
			else
				newLayer.transform.position = new Vector3(4.83f, 3.2f, -35.0f);

			newLayer.name = "Roulette";

			UI_NewRoulette script = newLayer.GetComponent<UI_NewRoulette>();

			if(isShowOnStage) {
				if(GameObject.Find("level_template") != null) {
					GameObject container;
					if(GameObject.Find("Roulette Container") == null) {
						container = new GameObject("Roulette Container");
					} else {
						container = GameObject.Find("Roulette Container");
					}

					newLayer.transform.parent = container.transform;
					container.transform.position = new Vector3(tk2dCamera.Instance.transform.position.x, 
									tk2dCamera.Instance.transform.position.y);
				}
				newLayer.GetComponent<Animator>().enabled = true;
			}

			script.ShowOnStage = isShowOnStage;
			script.show();
			return script;
		} else {
			UI_NewRoulette script = GameObject.Find("Roulette").GetComponent<UI_NewRoulette>();
			script.isEnabled = true;

			script.ShowOnStage = isShowOnStage;
			script.show();
			return script;
		}

	}

	/// <summary>
	/// A saved timer whose end time is still ahead resumes the countdown. An expired timer is
	/// cleared and the button reset. The RestartLayer, a loading layer that starts hidden, is
	/// created only outside stage mode.
	/// </summary>
	void Start() {

		Free2PlayManager.instance.InitRewardedVideo ();
		Free2PlayManager.instance.InitInterstitialAd ();

		SoundsManager.getI().callAction("allsounds_unpause");

		Arrow.gameObject.SetActive(false);

		// timer_txt is a sibling under the start button's parent, while UI_Localiz_start is the
		// button's child. The two swap visibility between the locked state and the idle state.
		timerBtnText = start_roulette_btn.transform.parent.gameObject.transform.Find("timer_txt").GetComponent<tk2dTextMesh>();
		startBtntext = start_roulette_btn.transform.Find("UI_Localiz_start").gameObject;
		if(SavesManager.getI.isRouletteTimerActive) {
			if(DateTime.Compare(SavesManager.getI.GetStartedRouletteLastTimerData(), DateTime.Now) > 0) {
				startTimer();
			} else {
				SavesManager.getI.isRouletteTimerActive = false;
				restoreToDefault();
			}
		} else {
			restoreToDefault();
		}

		card_back_btn.OnUp += onCardBackBtn;
		card_wear_btn.OnUp += onCardWearBtn;
		closeButton.OnUp += onBackBtnClicked;
		shopButton.OnUp += onShopBtnClicked;
		start_roulette_btn.OnUp += onStartBtnRouletteClicked;

		if(!ShowOnStage)
			restartLayer = RestartLayer.add();
	}

	public void show() {
		if(!isEnabled) {
			return;
		}

		// The level complete panel is hidden after 0.5 s and remembered, so that hide can
		// reactivate it and refresh its skin.
		if(Application.loadedLevelName.Contains("Level") 
			&& GameObject.Find("level_complete_panel") != null) {
			panel_level_complete = GameObject.Find("level_complete_panel");
			Invoke("hideCompletePanel", 0.5f);
		}

		if(ShowOnStage) {
			GetComponent<Animator>().SetTrigger("show");
		}
	}

	void hideCompletePanel() {
		panel_level_complete.SetActive(false);
	}

	public void hide() {

		if(!isEnabled) {
			return;
		}
		// Clearing isEnabled makes any later hide or show return early. The object is destroyed
		// 0.5 s later through destroyme.
		isEnabled = false;

		if(Application.loadedLevelName.Contains("Level") 
			&& panel_level_complete != null) {
			panel_level_complete.SetActive(true);
			panel_level_complete.gameObject.GetComponent<UI_LevelCompletePanel>().updateSkin();
			panel_level_complete = null;
		}

		if(ShowOnStage) {
			GetComponent<Animator>().SetTrigger("hide");
		}

		if(toClose_evnt != null) {
			toClose_evnt(this);
		}
		Invoke("destroyme", 0.5f);
	}

	void destroyme() {
		Destroy(gameObject);
	}

	void onStartBtnRouletteClicked() {
		// isBlock is set for the whole countdown, so start clicks do nothing until
		// restoreToDefault.
		if (isBlock) {
			return;
		}

		UnityAnalyticsIntegration.CustomStringEvent("Roulette_Start_Button", Application.loadedLevelName, Game.lastSceneForRoulette);
		UnityAnalyticsIntegration.CustomStringEvent("Attempt", RotateRouletteInARow.ToString(), "Roulette_Start_Button");
		GoogleAnalytics.SendEventAnalytics("Roulette_Start_Button", RotateRouletteInARow.ToString(), "Attempt");

		if(IsShowArrow) {
			IsShowArrow = false;
			Arrow.gameObject.SetActive(true);
			Arrow.AnimationName = "Fade";
			Arrow.state.Complete += ArrowState_Complete;
		}
		Free2PlayManager.instance.ShowRewardedVideoAd ("roulette");
		// AfterAd runs when the ad is hidden. It unsubscribes itself, and a click with no video
		// ready left it bound already, so it is bound once.
		Free2PlayManager.instance.HideAd -= AfterAd;
		Free2PlayManager.instance.HideAd += AfterAd;
	}

	/// <summary>
	/// Counts the spin toward the in-a-row limit and the arrow hint, disables the button, and
	/// starts the spin 0.5 s later.
	/// </summary>
	void AfterAd(){
		RotateRouletteInARow++;
		showArrowCount++;

		deactivateStartButton();
		Free2PlayManager.instance.HideAd -= AfterAd;
		Invoke("startRouletteOnClick", 0.5f);
	}

	/// <summary>
	/// appearance leads into the looping animation. Fade hides the arrow and resets its name to
	/// appearance.
	/// </summary>
	void ArrowState_Complete (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Arrow.state.Complete -= ArrowState_Complete;	
		if(Arrow.AnimationName == "appearance") {
			Arrow.loop = true;
			Arrow.AnimationName = "animation";
		} else if(Arrow.AnimationName == "Fade") {
			Arrow.gameObject.SetActive(false);
			Arrow.AnimationName = "appearance";
		}
	}

	void startRouletteOnClick() {
		openElement = rouletteRandomElement();

		Debug.Log("part= " + openElement);
		Reel.AnimationName = "rotate_" + openElement + "_start";
		Reel.state.Event += RouletteRotationEndEvent;
	}

	/// <summary>
	/// Outside stage mode, the RestartLayer fades in and the scene is left from its shown callback.
	/// In stage mode the roulette just hides.
	/// </summary>
	void onBackBtnClicked() {
		if(!ShowOnStage) {
			restartLayer.onShowed_evnt += restartLayerShowed;
			restartLayer.show();
		} else {
			hide();
		}
	}

	/// <summary>
	/// When isInOverlay is set, the layer hides again and the roulette is destroyed. Otherwise the
	/// scene recorded in Game.lastSceneForRoulette is loaded (main_menu, choose_rooms, or a name
	/// containing Level) and the record is cleared. Any other name loads nothing.
	/// </summary>
	void restartLayerShowed(RestartLayer layer_in) {

		if(toClose_evnt != null) {
			toClose_evnt(this);
		}
		
		restartLayer.onShowed_evnt -= restartLayerShowed;
		Debug.Log(Game.lastSceneForRoulette);

		if(isInOverlay) {
			layer_in.hide();
			Destroy(gameObject);
		} else {
			switch (Game.lastSceneForRoulette) {
			case "main_menu":
				GlobalScenesManager.instance.toMainMenu(this);
				break;
			case "choose_rooms":
				GlobalScenesManager.instance.toRoomsMenu(this);
				break;
			default:
				if(Game.lastSceneForRoulette.Contains("Level")) {
					GlobalScenesManager.instance.loadLevelWithName(Game.lastSceneForRoulette);
				}
				break;
			}

			Game.lastSceneForRoulette = string.Empty;
		}
	}

	void onShopBtnClicked() {
		isShopShow = true;
		UI_Shop.add(true, false, null, string.Empty, true);
		GameObject.Find("Shop").GetComponent<UI_Shop>().toClose_evnt += onShopClosed;
	}

	/// <summary>
	/// Unsubscribes and reapplies the saved skin to bob when the shop closes.
	/// </summary>
	void onShopClosed(UI_Shop shop) {
		GameObject.Find("Shop").GetComponent<UI_Shop>().toClose_evnt -= onShopClosed;
		setCurrentSkin();
		isShopShow = false;
	}

	/// <summary>
	/// Picks count distinct random entries. Each pick appends pref to the object's name, sets its
	/// anim child to life{pref}_static, and is removed from the passed list. The remainder is
	/// returned, e.g. 5 entries and a count of 2 leave 3.
	/// </summary>
	List<Transform> configureHearths(List<Transform> _hearths, int count, string pref) {

		for(int j = 0; j < count; j++) {
			
			int rand = UnityEngine.Random.Range(0, _hearths.Count);
			_hearths[rand].gameObject.name += pref;
			SkeletonAnimation sp = _hearths[rand].Find("anim").GetComponent<SkeletonAnimation>();
			sp.AnimationName = "life" + pref + "_static";
			sp.Reset();
			_hearths.Remove(_hearths[rand]);
		}

		return _hearths;
	}

	void RouletteRotationEndEvent (Spine.AnimationState state, int trackIndex, Spine.Event e){
		// The handler is removed on the first event of any name, and only start_animation leads on
		// to the reward.
		Reel.state.Event -= RouletteRotationEndEvent;
		if(e.Data.name == "start_animation") {
			nextstepPause();
		}

	}

	void nextstepPause() {
		if(openElement % 2 == 0) { // даем подарок
			openGift();
		} else { // даем жизни
			openLives();
		}
	}

	void openLives() {
		int countLives = getLivesToPosition();
		healthPref.gameObject.SetActive(true);
		healthPref.AnimationName = "life_"+countLives+"_animation";
		healthPref.Reset();
		healthPref.state.Event += onHearthsEndedANimation;
	}

	/// <summary>
	/// Odd slots map to lives: 3, 7 and 9 give 1, 1 gives 2, and 5 gives 3.
	/// </summary>
	int getLivesToPosition() {
		if((openElement == 3) || (openElement == 7) || (openElement == 9)) {
			return 1;
		} else if(openElement == 1) { 
			return 2;
		} else {
			return 3;
		}
	}

	/// <summary>
	/// Grants the lives, then starts the cooldown once the in-a-row count reaches SavesManager's
	/// limit, or re-enables the button. rotate_N_finish then settles the reel. With a limit of 3,
	/// the third spin starts the timer.
	/// </summary>
	void onHearthsEndedANimation(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		healthPref.state.Event -= onHearthsEndedANimation;
		if(e.Data.name == "start_animation_finish") {

			int countLives = getLivesToPosition();

			Free2PlayManager.instance.AddLife(countLives);

			if(RotateRouletteInARow>=SavesManager.getI.GetRotateRouletteInARow()){
				SavesManager.getI.SetStartRouletteTimerData();
				startTimer();
			}else
				activateStartButton();

			// deactivate and continue animation rotate
			healthPref.gameObject.SetActive(false);
			Reel.AnimationName = "rotate_" + openElement + "_finish";
			Reel.Reset();
		}
	}
	void openGift() {
		costumePref.gameObject.SetActive(true);
		//при запуске из просмотра уровней костюм очень высоко
		if (!ShowOnStage)
			costumePref.gameObject.transform.position = new Vector3(costumePref.transform.position.x,costumePref.transform.position.y, -1.8f);
		costumePref.AnimationName = "animation";
		costumePref.Reset();
		costumePref.state.Event += listenerEventGift;
	}

	void listenerEventGift(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		costumePref.state.Event -= listenerEventGift;
		// Outside stage mode, the card is placed at the roulette's x and y with z -2.1, against
		// -1.8 for the costume.
		if(e.Data.name == "start_card") {
			if(!ShowOnStage)
				CardAnim.position = new Vector3(transform.position.x, transform.position.y, -2.1f);
			CardAnim.gameObject.SetActive(true);
		}
	}

	void onCardBackBtn() {
		hideCard();
	}

	void onCardWearBtn() {
		hideCard();
		// Wearing closes the card the same way, then applies SavesManager.openedCostume through
		// the curtain sequence.
		onSkinSelected(SavesManager.getI.openedCostume);
	}

	/// <summary>
	/// Mirrors the lives path: it applies the in-a-row limit, hides the card and costume, and
	/// finishes the reel.
	/// </summary>
	void hideCard() {
		costumePref.gameObject.SetActive(false);

		if(RotateRouletteInARow>=SavesManager.getI.GetRotateRouletteInARow()){
			SavesManager.getI.SetStartRouletteTimerData();
			startTimer();
		}else
			activateStartButton();

		CardAnim.gameObject.SetActive(false);
		Reel.AnimationName = "rotate_" + openElement + "_finish";
		Reel.Reset();
	}

	/// <summary>
	/// Starts from a base of 1 to 5 and moves by one to the other parity when the label matches the
	/// saved last gift. Example with costumes left and costume saved: base 5 becomes 11 labelled
	/// costume, the repeat check makes it 10 labelled live, and 10 passes the clamp. On a first
	/// roulette, 5 is forced and costume saved, so the repeat check turns it into 4. With no
	/// costume left, every path ends on an odd slot.
	/// </summary>
	int rouletteRandomElement() {
		string lastGift = string.Empty;
		int element = UnityEngine.Random.Range(1, 6);

		if(UnityEngine.Random.Range(1, 3)==0){
			element *=2;
			lastGift = "live";
		} else {
			element = (element*2)+1;
			lastGift = "costume";
		}

		if(SavesManager.getI.isFirstRoulette){
			element=5;
			SavesManager.getI.setLastGiftInArray("costume");
			SavesManager.getI.isFirstRoulette = false;

		}

		if (availableCostumeInConfig() <= 0)
		{
			if(element % 2 != 0)
				element--;
			lastGift = "live";
		}

		if( SavesManager.getI.getLastGiftInArray()== "live" && lastGift == "live")
		{
			element++;
			lastGift = "costume";
		}
		else if( SavesManager.getI.getLastGiftInArray()== "costume" && lastGift == "costume")
		{
			element--;
			lastGift = "live";	
		}

		if((availableCostumeInConfig()==0) && (element % 2 == 0)){
			element--;
			lastGift = "live";
		}

		// Clamps the value so the result stays inside the reel's 1 to 10 range; with no costume
		// left it is the odd 9, which gives lives.
		if(element > 10) {
			element = 10;
			lastGift = "costume";
			if (availableCostumeInConfig() == 0)
			{
				element = 9;
				lastGift = "live";
			}
		} else if(element <= 0) {
			element = 1;
			lastGift = "live";
		}

		SavesManager.getI.setLastGiftInArray(lastGift);
		return element;

	}

	/// <summary>
	/// Saves the skin first, then closes the curtain. curtainClosed applies the skin while the
	/// curtain is shut and plays opens, and curtainOpened then loops open.
	/// </summary>
	void onSkinSelected(string name_costume) {
		SoundsManager.getI().callAction("change_clothes");
		SavesManager.getI.setCurrentSkin(name_costume);
		curtain.loop = false;
		curtain.AnimationName = "closed";
		curtain.state.Complete += curtainClosed;
	}

	void curtainClosed (Spine.AnimationState state, int trackIndex, int loopCount) {
		setCurrentSkin();
		curtain.loop = false;
		curtain.AnimationName = "opens";
		curtain.state.Complete -= curtainClosed;
		curtain.state.Complete += curtainOpened;
	}

	void curtainOpened (Spine.AnimationState state, int trackIndex, int loopCount) {
		curtain.state.Complete -= curtainOpened;
		curtain.loop = true;
		curtain.AnimationName = "open";
	}

	/// <summary>
	/// default clears the head attachment and uses the easy cover. easy uses head_easy_1. Any other
	/// name N maps to head_N and cover_N. The names are written on the slot data, and Reset is
	/// called afterwards.
	/// </summary>
	void setCurrentSkin() {
		string currentSkin = SavesManager.getI.getCurrentSkin();

		if(currentSkin == "default") {
			bob.skeleton.Data.FindSlot("head").AttachmentName = "";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		} else if(currentSkin == "easy") {
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		} else {
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + currentSkin;
		}
		bob.Reset();
	}

	void activateStartButton() {
		// The arrow hint appears only after at least one spin since the last reset, and only when
		// it is not already showing.
		if(!IsShowArrow && showArrowCount > 0) {
			IsShowArrow = true;
			Arrow.gameObject.SetActive(true);
			Arrow.AnimationName = "appearance";
			Arrow.state.Complete += ArrowState_Complete;
		}
		start_roulette_btn.gameObject.GetComponent<BoxCollider>().enabled=true;
		start_roulette_btn.transform.parent.transform.Find("back_btn").gameObject.SetActive(false);
	}
	
	void deactivateStartButton() {
		start_roulette_btn.gameObject.GetComponent<BoxCollider>().enabled=false;
		start_roulette_btn.transform.parent.transform.Find("back_btn").gameObject.SetActive(true);
	}
	/// <summary>
	/// Besides locking spins, the timer persists isRouletteTimerActive, which lets a later Start
	/// resume it. The coroutine is kept so stopTimer can stop it.
	/// </summary>
	void startTimer() {
		isBlock = true;
		deactivateStartButton();
		timerBtnText.gameObject.SetActive(true);
		startBtntext.SetActive(false);
		SavesManager.getI.isRouletteTimerActive = true;
		timercourotine = courotineStartTimer();
		StartCoroutine(timercourotine);
	}
	void restoreToDefault() {
		// Zeroing the counters means the next in-a-row limit counts from a fresh start after a
		// cooldown.
		RotateRouletteInARow = 0;
		timerBtnText.gameObject.SetActive(false);
		startBtntext.SetActive(true);
		isBlock = false;
		showArrowCount = 0;
		activateStartButton();
	}

	void stopTimer() {
		if(timercourotine != null)
			StopCoroutine(timercourotine);
		SavesManager.getI.isRouletteTimerActive = false;
		restoreToDefault();
	}
	
	private IEnumerator courotineStartTimer() {
		while (true) {
			if(DateTime.Compare(SavesManager.getI.GetStartedRouletteLastTimerData(), DateTime.Now) > 0) {
				TimeSpan ts = SavesManager.getI.GetStartedRouletteLastTimerData().Subtract(System.DateTime.Now);
				// Only minutes and seconds are formatted, so 1 h 2 min 5 s shows as 02:05.
				timeTimer = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
				timerBtnText.text = timeTimer;
				timerBtnText.Commit();
			} else {
				restoreToDefault();
				break;
			}
			
			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Counts skins from the hide config that are not unlock_all_outfits and not hidden, and whose
	/// matching skins-config entry has is_available set to false.
	/// </summary>
	int availableCostumeInConfig(){
		XmlNodeList skinsList = SavesManager.getI.getSkinsNewConfig().ChildNodes;
		XmlNodeList nodeskins = SavesManager.getI.getHideSkinsConfig().ChildNodes;
		int countSkins = 0;
		foreach (XmlNode node in nodeskins) {
			if(node.Attributes ["name"].Value == "unlock_all_outfits") continue;
			if(Convert.ToBoolean(node.Attributes ["hide"].Value) == true) continue;
			foreach (XmlNode skin in skinsList) {
				if (skin.Attributes ["name"].Value == node.Attributes ["name"].Value) {
					if (Convert.ToBoolean ( skin.Attributes ["is_available"].Value) == false)
						countSkins++;
				}
			}
		}
		Debug.Log ("Костюмов надо открыть" + countSkins);
		return countSkins;
	}

}
