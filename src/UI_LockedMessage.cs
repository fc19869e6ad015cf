/*
 * Builds and runs a modal locked-content popup. add loads the prefab under a new container in
 * front of the tk2d camera. configurate then switches on the child panel for the given type,
 * rewires okBtn and the type's extra buttons, adds an overlay and plays the show trigger. hide
 * plays the hide trigger, restores time scale, clears WatchADs subscribers and schedules remove
 * half a second later. remove destroys the container and unhooks the type's callbacks, and current
 * tells plug and remove which panel they are dealing with.
 */
using UnityEngine;

public class UI_LockedMessage : MonoBehaviour {
	/// <summary>
	/// The value chooses which child panel configurate activates and which buttons it hooks.
	/// </summary>
	public enum LockedMessageType{
		lockedLevels,
		lockedSkin,
		lockedChapter,
		lockedComingChapter,
		lockedNeedLife,
		lockedNeedPremium,
		lockedShowStars,
		lockedBuyAllOutfits,
		lockedAppTurbo,
		lockedPromocodeBatch,
        lockedBatch,
        lockedAppGratuita,
		locked_decrease_one_life
	}
	public delegate void callback();
	/// <summary>
	/// hide sets this static event to null, so subscribers must subscribe again for each popup.
	/// </summary>
	public static event callback WatchADs;
	public static event callback BuyPremium;

	/// <summary>
	/// Several types swap this prefab button for their panel's exit_btn. Whichever button is held
	/// when configurate ends gets hide.
	/// </summary>
	public tk2dUIItem okBtn;
	tk2dUIItem watchBtn;
	tk2dUIItem buyPremium;
	tk2dUIItem buyOutfits;

	public GameObject lockedLevels;
	public GameObject lockedSkin;
	public GameObject lockedChapter;
	public GameObject lockedComingChapter;
	public GameObject lockedNeedLife;
	public GameObject lockedNeedPremium;
	public GameObject lockedShowStars;
	public GameObject lockedBuyAllOutfits;
	public GameObject lockedAppTurbo;
	public GameObject lockedAppGratuita;
	public GameObject lockedNeedLifeAmazon;
    public GameObject lockedBatch;
    public GameObject lockedPromocodeBatch;
    public GameObject locked_decrease_one_life;

	/// <summary>
	/// Read by plug and remove to decide which panel children and callbacks to touch.
	/// </summary>
	LockedMessageType current;

	[HideInInspector]
	public GameObject lmc;

	/// <summary>
	/// Set only for lockedBuyAllOutfits, which builds its own overlay instead of calling
	/// UI_Overlay.add. hide and remove therefore skip UI_Overlay.remove for it.
	/// </summary>
	bool unlock_all_outfits = false;
    
	/// <summary>
	/// Filled only by the outfits case; hide destroys it.
	/// </summary>
	public GameObject overlay;

	/// <summary>
	/// Lets Update close the popup on Escape only while it is shown.
	/// </summary>
	bool isShow = false;

	/// <summary>
	/// The container sits at camera z + 70, so with the camera at z -10 it lands at 60.
	/// numOfStarsNeed is read only by the lockedBatch case.
	/// </summary>
	public static UI_LockedMessage add(UI_LockedMessage.LockedMessageType type, int numOfStarsNeed = 0, int numOfPuzzlesNeed = 0) {
		Object viewObject = Resources.Load("prefabs/UI/LockedMessage");
		GameObject newObject = Instantiate(viewObject) as GameObject;

		GameObject lmc = new GameObject("Locked Message Container");
		lmc.transform.position = new Vector3(0, 0, tk2dCamera.Instance.transform.position.z + 70);

		newObject.transform.parent = lmc.transform;
		UI_LockedMessage lmd = newObject.GetComponent<UI_LockedMessage>();
			
		// configurate runs before lmc is assigned, so lmc is still null inside it. The outfits
		// variant reaches its container through transform.parent instead.
		lmd.configurate(type, numOfStarsNeed, numOfPuzzlesNeed);
		lmd.lmc = lmc;

		return lmd;
	}

	/// <summary>
	/// Types that replace okBtn first hide the prefab's default button and the shared "back" child.
	/// That leaves the panel's own exit_btn as the close control. Every path ends by subscribing
	/// hide to okBtn and calling show, so each type closes through hide.
	/// </summary>
	public void configurate(UI_LockedMessage.LockedMessageType type, int numOfStarsNeed, int numOfPuzzlesNeed) {
		switch(type) {
			case LockedMessageType.lockedLevels:
			UI_Overlay.add(71);
			fixBonusLevelLang();
			lockedLevels.SetActive(true);
				break;
			case LockedMessageType.lockedSkin:
			lockedSkin.SetActive(true);
				break;
			case LockedMessageType.lockedChapter:
			fixChapterLevelLang();
			lockedChapter.SetActive(true);
				break;
			case LockedMessageType.lockedComingChapter:
			lockedComingChapter.SetActive(true);
				break;
			// Listens for premium_game_bought, so a completed purchase closes the popup through
			// premium_bought.
			case LockedMessageType.lockedNeedLife:
				okBtn.gameObject.SetActive(false);
				okBtn = null;
				okBtn = (transform.Find("locked_need_life").transform.Find("exit_btn")).GetComponent<tk2dUIItem>();
				transform.Find("back").gameObject.SetActive(false);
				watchBtn = (transform.Find("locked_need_life").transform.Find("watch_btn")).GetComponent<tk2dUIItem>();
				watchBtn.OnUp += WatchBtn_OnUp;
				buyPremium = (transform.Find("locked_need_life").transform.Find("premium_btn")).GetComponent<tk2dUIItem>();
				buyPremium.OnUp += BuyPremium_OnUp;
				UI_Overlay.add(71);
			lockedNeedLife.SetActive(true);
			NotificationCenter.getI.addCallback("premium_game_bought", premium_bought);
				break;
			case LockedMessageType.lockedNeedPremium:
				okBtn.gameObject.SetActive(false);
				okBtn = null;
				okBtn = (transform.Find("locked_need_premium").transform.Find("exit_btn")).GetComponent<tk2dUIItem>();
				transform.Find("back").gameObject.SetActive(false);
				buyPremium = (transform.Find("locked_need_premium").transform.Find("premium_btn")).GetComponent<tk2dUIItem>();
				buyPremium.OnUp += BuyPremium_OnUp;
				UI_Overlay.add(71);
			lockedNeedPremium.SetActive(true);
			NotificationCenter.getI.addCallback("premium_game_bought", premium_bought);
				break;
			// Sets timeScale to 0 and disables the Animator, then snaps to the origin so the panel
			// appears in place. hide turns the Animator back on and restores timeScale to 1.
			case LockedMessageType.lockedShowStars:
				okBtn.gameObject.SetActive(false);
				okBtn = null;
				okBtn = (transform.Find("locked_show_stars").transform.Find("exit_btn")).GetComponent<tk2dUIItem>();
				transform.Find("back").gameObject.SetActive(false);
				watchBtn = (transform.Find("locked_show_stars").transform.Find("watch_btn")).GetComponent<tk2dUIItem>();
				watchBtn.OnUp += WatchBtn_OnUp;
				UI_Overlay.add(71);
				Time.timeScale = 0;
				GetComponent<Animator>().enabled = false;
				transform.position = Vector3.zero;
				transform.localPosition = new Vector3(0, 0, 0);
			lockedShowStars.SetActive(true);
				break;
		// Puts the container at camera z + 50 instead of 70 and places its own overlay one unit
		// behind the popup (parent z + 1).
		case LockedMessageType.lockedBuyAllOutfits:
				unlock_all_outfits = true;
			okBtn.gameObject.SetActive(false);
			okBtn = null;
			okBtn = (transform.Find("locked_buy_all_outfits").transform.Find("exit_btn")).GetComponent<tk2dUIItem>();
			transform.Find("back").gameObject.SetActive(false);
			buyOutfits = (transform.Find("locked_buy_all_outfits").transform.Find("okay_btn")).GetComponent<tk2dUIItem>();
			buyOutfits.OnUp += buyOutfits_OnUp;
			transform.parent.position = new Vector3(tk2dCamera.Instance.transform.position.x, tk2dCamera.Instance.transform.position.y, tk2dCamera.Instance.transform.position.z + 50);

			if(overlay == null) {
				Object overlayObject = Resources.Load("prefabs/UI/overlay");
				overlay = Instantiate(overlayObject) as GameObject;
				overlay.name = "overlay_bg";
				overlay.transform.parent = transform.parent;
				
				overlay.transform.position = new Vector3(transform.parent.position.x, transform.parent.position.y, transform.parent.position.z + 1);
			}

			lockedBuyAllOutfits.SetActive(true);
			break;
		case LockedMessageType.lockedAppTurbo:
				UI_Overlay.add(71);
			lockedAppTurbo.SetActive(true);
				break;
		case LockedMessageType.lockedAppGratuita:
				UI_Overlay.add(71);
			lockedAppGratuita.SetActive(true);
				break;
		case LockedMessageType.lockedPromocodeBatch:
				UI_Overlay.add(71);
				okBtn.gameObject.SetActive(false);
				okBtn = null;
				okBtn = (transform.Find("locked_promocode_batch").transform.Find("exit_btn")).GetComponent<tk2dUIItem>();
				transform.Find("back").gameObject.SetActive(false);
            lockedPromocodeBatch.SetActive(true);
                buyOutfits = (transform.Find("locked_promocode_batch").transform.Find("okay_btn")).GetComponent<tk2dUIItem>();
				buyOutfits.OnUp += promocode_OnUp;
                break;
		// numOfStarsNeed acts as a result flag here. 0 shows "failed", 1 shows "succes", and any
		// other value shows neither.
		case LockedMessageType.lockedBatch:
				UI_Overlay.add(71);
            lockedBatch.SetActive(true);
            if(numOfStarsNeed == 0) {
                lockedBatch.transform.Find("failed").gameObject.SetActive(true);
            }else if(numOfStarsNeed == 1) {
                lockedBatch.transform.Find("succes").gameObject.SetActive(true);
            }
                break;
			
		// Works like lockedShowStars: time is paused and the Animator is disabled until hide.
		case LockedMessageType.locked_decrease_one_life:
			okBtn.gameObject.SetActive(false);
			okBtn = null;
			okBtn = (transform.Find("locked_decrease_one_life").transform.Find("exit_btn")).GetComponent<tk2dUIItem>();
			transform.Find("back").gameObject.SetActive(false);
			watchBtn = (transform.Find("locked_decrease_one_life").transform.Find("watch_btn")).GetComponent<tk2dUIItem>();
			watchBtn.OnUp += WatchBtn_OnUp;
			UI_Overlay.add(71);
			Time.timeScale = 0;
			GetComponent<Animator>().enabled = false;
			transform.position = Vector3.zero;
			transform.localPosition = new Vector3(0, 0, 0);
			locked_decrease_one_life.SetActive(true);
			break;
		}

		this.current = type;
		okBtn.OnUp += hide;

		show();
	}

	/// <summary>
	/// Registered only by the need-life and need-premium cases.
	/// </summary>
	void premium_bought(Object arg) {
		hide();
	}

	void BuyPremium_OnUp ()
	{
		// переход к покупке
		GameManagerStore.BuyPremium();
	}

	void buyOutfits_OnUp ()
	{
		GameManagerStore.BuyAllOutfitsByName();
	}

	/// <summary>
	/// Switches the need-premium or need-life panel to its "sorry" state by hiding the buy, watch
	/// and text children. It then shows the "ru" child when the language is "ru" and "en"
	/// otherwise. If no LanguageManager object exists, neither language child is shown, and other
	/// types are left untouched.
	/// </summary>
	void plug() {
		if (current == LockedMessageType.lockedNeedPremium) {
			transform.Find("locked_need_premium").transform.Find("premium_btn").gameObject.SetActive(false);
			transform.Find("locked_need_premium").transform.Find("UI_CustomLocalizationText").gameObject.SetActive(false);
			transform.Find("locked_need_premium").transform.Find("sorry").gameObject.SetActive(true);
			if (GameObject.Find ("LanguageManager") != null) {
				if (GameObject.Find ("LanguageManager").GetComponent<LanguageManager> ().language == "ru") {
					transform.Find ("locked_need_premium").transform.Find ("sorry").transform.Find ("ru").gameObject.SetActive (true);
				} else {
					transform.Find ("locked_need_premium").transform.Find ("sorry").transform.Find ("en").gameObject.SetActive (true);
				}
			}
		} else if (current == LockedMessageType.lockedNeedLife) {
			transform.Find("locked_need_life").transform.Find("premium_btn").gameObject.SetActive(false);
			transform.Find("locked_need_life").transform.Find("watch_btn").gameObject.SetActive(false);
			transform.Find("locked_need_life").transform.Find("UI_Localiz_GameOver").gameObject.SetActive(false);
			transform.Find("locked_need_life").transform.Find("UI_Localiz_LivesRestoreOverTime").gameObject.SetActive(false);
			transform.Find("locked_need_life").transform.Find("UI_Localiz_WatchAdsOrGoPremium").gameObject.SetActive(false);
			transform.Find("locked_need_life").transform.Find("sorry").gameObject.SetActive(true);
			if (GameObject.Find ("LanguageManager") != null) {
				if (GameObject.Find ("LanguageManager").GetComponent<LanguageManager> ().language == "ru") {
					transform.Find ("locked_need_life").transform.Find ("sorry").transform.Find ("ru").gameObject.SetActive (true);
				} else {
					transform.Find ("locked_need_life").transform.Find ("sorry").transform.Find ("en").gameObject.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// WatchADs is raised here before hide clears it. Time resumes before the popup closes.
	/// </summary>
	void WatchBtn_OnUp ()
	{
		if(WatchADs != null) {
			WatchADs();

		}
		Time.timeScale = 1;
		hide();
	}

	void show() {
		isShow = true;
		SoundsManager.getI().callAction("item_locked");
		GetComponent<Animator>().SetTrigger("show");
	}

	public void HideMessage() {
		hide();
	}

	/// <summary>
	/// The Animator is re-enabled before the trigger because two types disabled it. timeScale is
	/// back at 1 before Invoke, since Invoke runs on scaled time and would never fire while time is
	/// paused.
	/// </summary>
	void hide() {
		if(overlay != null) {
			Destroy(overlay);
		}
		
		GetComponent<Animator>().enabled = true;
		GetComponent<Animator>().SetTrigger("hide");
		Time.timeScale = 1;
		if(!unlock_all_outfits) {
			// Skipped for the outfits popup, which never added UI_Overlay.
			UI_Overlay.remove();
		}

		if(WatchADs != null) {
			WatchADs = null;
		}

		Invoke("remove", .5f);

		isShow = false;
	}

	/// <summary>
	/// Tears the popup down at once, without the hide animation. It unhooks okBtn and the premium
	/// notification, then destroys the container.
	/// </summary>
	public void RemoveMessage() {
		okBtn.OnUp -= remove;
		okBtn.OnUp -= hide;
		NotificationCenter.getI.removeCallback("premium_game_bought", premium_bought);
		Destroy(transform.parent.gameObject);
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && isShow)
		{
			hide();
		}
	}
	/// <summary>
	/// Sends the text of the first tk2dUITextInput under this popup to the BatchManager on the
	/// scene's "Batch" object.
	/// </summary>
	void promocode_OnUp() {
		GameObject.Find("Batch").GetComponent<BatchManager>().EnterRedeemCode(GetComponentInChildren<tk2dUITextInput>().Text);
	}
	/// <summary>
	/// Runs for lockedLevels. It lowers second_need in world space by language: ja by 1.1, ko-KR by
	/// 0.7, sl by 1.3. Other languages keep the prefab position.
	/// </summary>
	void fixBonusLevelLang() {
		if(SavesManager.getI.getCurrentLang() == "ja") {
			Transform lostSoulPrefabChild = transform.Find("locked_levels").transform.Find("second_need");
			lostSoulPrefabChild.position = new Vector3(lostSoulPrefabChild.position.x, lostSoulPrefabChild.position.y - 1.1f, lostSoulPrefabChild.position.z);
		} else if(SavesManager.getI.getCurrentLang() == "ko-KR") {
			Transform lostSoulPrefabChild = transform.Find("locked_levels").transform.Find("second_need");
			lostSoulPrefabChild.position = new Vector3(lostSoulPrefabChild.position.x, lostSoulPrefabChild.position.y - 0.7f, lostSoulPrefabChild.position.z);
		}else if(SavesManager.getI.getCurrentLang() == "sl") {
			Transform lostSoulPrefabChild = transform.Find("locked_levels").transform.Find("second_need");
			lostSoulPrefabChild.position = new Vector3(lostSoulPrefabChild.position.x, lostSoulPrefabChild.position.y- 1.3f, lostSoulPrefabChild.position.z);
		}
    }
	/// <summary>
	/// Runs for lockedChapter. It lowers first_need by language: ja 0.7, ko-KR 0.5, cs 1, sl 0.7.
	/// </summary>
	void fixChapterLevelLang() {
		if(SavesManager.getI.getCurrentLang() == "ja") {
			Transform lostSoulPrefabChild = transform.Find("locked_chapter").transform.Find("first_need");
			lostSoulPrefabChild.position = new Vector3(lostSoulPrefabChild.position.x, lostSoulPrefabChild.position.y - 0.7f, lostSoulPrefabChild.position.z);
		} else if(SavesManager.getI.getCurrentLang() == "ko-KR") {
			Transform lostSoulPrefabChild = transform.Find("locked_chapter").transform.Find("first_need");
			lostSoulPrefabChild.position = new Vector3(lostSoulPrefabChild.position.x, lostSoulPrefabChild.position.y - 0.5f, lostSoulPrefabChild.position.z);
		}else if(SavesManager.getI.getCurrentLang() == "cs") {
			Transform lostSoulPrefabChild = transform.Find("locked_chapter").transform.Find("first_need");
			lostSoulPrefabChild.position = new Vector3(lostSoulPrefabChild.position.x, lostSoulPrefabChild.position.y- 1f, lostSoulPrefabChild.position.z);
		}else if(SavesManager.getI.getCurrentLang() == "sl") {
			Transform lostSoulPrefabChild = transform.Find("locked_chapter").transform.Find("first_need");
			lostSoulPrefabChild.position = new Vector3(lostSoulPrefabChild.position.x, lostSoulPrefabChild.position.y- 0.7f, lostSoulPrefabChild.position.z);
		}
	}
	/// <summary>
	/// Called by Invoke from hide. Destroy takes effect at the end of the frame, so the unsubscribe
	/// steps after it still run on live objects. Only the need-life, need-premium and show-stars
	/// types release their extra handlers here.
	/// </summary>
	void remove() {
		
		okBtn.OnUp -= remove;
		if(!unlock_all_outfits) {
			UI_Overlay.remove();
		}

		Destroy(transform.parent.gameObject);
		if (current == LockedMessageType.lockedNeedLife) {
			NotificationCenter.getI.removeCallback("premium_game_bought", premium_bought);
			watchBtn.OnUp -= WatchBtn_OnUp;
			buyPremium.OnUp -= BuyPremium_OnUp;
		} else if(current == LockedMessageType.lockedNeedPremium) {
			NotificationCenter.getI.removeCallback("premium_game_bought", premium_bought);
			buyPremium.OnUp -= BuyPremium_OnUp;
		} else if(current == LockedMessageType.lockedShowStars) {
			watchBtn.OnUp -= WatchBtn_OnUp;
		}
	}

}
