/*
 * Builds the level-selection screen for the current chapter. It reads the chapter's level list
 * from the levels_config XML resource and creates a grid item for each of the first 25 levels.
 * Later levels configure the preplaced bonusLevels items instead, and every item takes its lock
 * state, stars and puzzle piece from saved data. A tap on a level or on the rooms or puzzle button
 * stores a destination in nextMenu and shows the restart layer; restartLayerShowed then reads
 * nextMenu and changes scene. With zero lives, a level tap opens a message that offers a rewarded
 * video, and a life is restored when that video's ad closes.
 */
using UnityEngine;
using System.Xml;
using EasyMobile;
using System;
using System.Collections.Generic;

public class UI_ChooseLevels : MonoBehaviour {
	string chapterPath;

	public GameObject levelsContainer;

    public GameObject lockedLevels;

    public tk2dUIItem unlockLevelsButton;

    public GameObject lockLayer;

    public UI_ChooseLevelsItem[] bonusLevels;
	
	public tk2dTextMesh totalStarsText;
	public tk2dTextMesh totalPuzzlesText;

	public tk2dUIItem toRoomsMenuButton;
	public tk2dUIItem toPuzzleMenuButton;

	int totalPuzzlesProgress;

	RestartLayer restartLayer;

	tk2dUIItem clickedLevelItem;

	string nextMenu;

	void Awake(){
		hideRestartLayer ();
	}

	void hideRestartLayer(){
		// Created in Awake so that Start and every click handler can subscribe to and show the
		// same layer.
		restartLayer = RestartLayer.add (true, false);
	}

	// Use this for initialization
	void Start () {
        int currChapter = Game.getI.currentChapter;
        Debug.Log(currChapter);
        // A rating is requested only in chapters 2 to 4, and only when the platform allows it and
        // SavesManager returned false for this chapter.
        if (currChapter >= 2 && currChapter <= 4) {
            bool shown = SavesManager.getI.ShowReviewInChapter(currChapter);
            Debug.Log(shown + " " + StoreReview.CanRequestRating());
            if (StoreReview.CanRequestRating() && !shown)
            {
                StoreReview.RequestRating();
            }
           
        }

		SoundsManager.getI ().callAction ("allsounds_unpause");
		
		toRoomsMenuButton.OnUp += toRoomsMenuButtonClicked;
        unlockLevelsButton.OnUp += showLockMessage;
		toPuzzleMenuButton.OnUp += toPuzzlesMenuButtonClicked;

		loadConfig ();
		Free2PlayManager.instance.InitRewardedVideo();
		Free2PlayManager.instance.InitInterstitialAd();
		// The flag is cleared right after scheduling, so the life message appears once per flag
		// set, delayed by one second.
		if(Free2PlayManager.instance.showMessage){
			Invoke ("showMessageAboutLife", 1f);
			Free2PlayManager.instance.showMessage = false;
		}
	}

	void Update(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			// While a popup named "Locked Message Container" exists, Escape is ignored so the back
			// key does not leave the screen from under it.
			if(GameObject.Find("Locked Message Container"))
				return;
			toRoomsMenuButtonClicked();
		}
	}
	// load setting data
	void loadConfig(){
		TextAsset text = Resources.Load <TextAsset>("levels_config");
		XmlDocument xmlDoc = new XmlDocument (); // xmlDoc is the new xml document.
		xmlDoc.LoadXml (text.text);

		// The document's second top-level node is taken as the root, and its child at index
		// currentChapter is the chapter, so chapter numbers are zero-based and must match element
		// order. That chapter's children are the levels, in play order.
		XmlNodeList chaptersList = xmlDoc.ChildNodes [1].ChildNodes [Game.getI.currentChapter].ChildNodes;
		chapterPath = xmlDoc.ChildNodes [1].ChildNodes [Game.getI.currentChapter].SelectSingleNode ("./@path").Value;

		createChooseLevelItems (chaptersList);
		correctUI ();
	}
	
	void correctUI(){
		Transform lifeStats = GameObject.Find ("life_stats").transform;
		Transform cameraAnchor = GameObject.Find ("tk2dCamera").transform.Find ("Anchor (UpperLeft)").transform;
		lifeStats.position = new Vector3 (cameraAnchor.position.x, cameraAnchor.position.y, lifeStats.position.z);

		totalStarsText.text = "" + SavesManager.getI.getNumOfCollectedStarsInChapter (Game.getI.currentChapter);
		totalStarsText.Commit ();
		// The puzzle total is fixed at 12 per chapter.
		totalPuzzlesText.text = "" + SavesManager.getI.getNumCollectedPuzzleItems (Game.getI.currentChapter) + "/" + 12;
		totalPuzzlesText.Commit ();
	}
	
	void createChooseLevelItems(XmlNodeList levelsList_in){
		UnityEngine.Object chooseLevelItem = Resources.Load ("prefabs/UI/choose_levels/choose_level_item");

		int rangeIndex = 0;
		int levelNum = 1; // для таргета... Нумерация начинается с первой группы
		float chooseLevelItemWidth = 1.5f;

		// Aspects of 2 or more are replaced with 16/9 (about 1.78) before spacing is derived.
		float aspect = (float)tk2dCamera.Instance.ScreenCamera.pixelWidth/(float)tk2dCamera.Instance.ScreenCamera.pixelHeight;
		if(aspect>=2f)
			aspect=16f/9f;

		// The multiplier is aspect/width when the aspect exceeds the 1.5 item width, otherwise
		// width/aspect. For example, 16:9 gives 1.4*1.778/1.5 ≈ 1.66 and 4:3 gives 1.4*1.5/1.333 ≈
		// 1.58.
		float positionBoostX = aspect>chooseLevelItemWidth?1.4f*(aspect/chooseLevelItemWidth):1.4f*(chooseLevelItemWidth/aspect);
		float positionBoostY;
		// A height of -1 means no resolution override and keeps the default row step. Otherwise
		// the step scales with the effective height over 640: height 1536 at scale 2 gives
		// 768/640, a step of -1.224.
		if(tk2dCamera.Instance.CurrentResolutionOverride.height == -1){
			positionBoostY = -1.02f;
		}else{
			positionBoostY = -1.02f * ((tk2dCamera.Instance.CurrentResolutionOverride.height/tk2dCamera.Instance.CurrentResolutionOverride.scale)/640f);// because 640 = default height
		}

        foreach (XmlNode node in levelsList_in){


			// levelNum starts at 1 and rises once per node, so a node's position in the XML is its
			// level number and also its save key.
			XmlNode levelSaves = SavesManager.getI.getLevelSaves(Game.getI.currentChapter, levelNum);

			// A puzzle_part_num of -1 means the level has no puzzle piece, and a saved state of
			// "true" or "new" counts as collected.
			if(Convert.ToInt32(node.Attributes["puzzle_part_num"].Value) !=-1){
				if(levelSaves.Attributes["puzzle_taked"].Value == "true" || levelSaves.Attributes["puzzle_taked"].Value == "new")
					totalPuzzlesProgress++;
			}

			// Level 26 maps to bonusLevels[0], and so on. levelNum must be incremented here
			// because the continue skips the increment at the end of the loop.
			if (levelNum > 25) {    // 25 - кол-во обычных уровней. Если индекс уровня больше, то это пятиконечная звезда
                createBonusLevel(levelSaves, levelNum, node);
                levelNum++;
                continue;
            }

            GameObject chooseLevelItemGameObject = (Instantiate(chooseLevelItem) as GameObject);
            chooseLevelItemGameObject.transform.parent = transform.Find("choose_level_items_container").Find("container");
            // Items are laid out five per row. For level 7, rangeIndex is 1, so the column is
            // 7-1-5 = 1. With a step of 1.66, that gives x = 1.66 + 1.66 - 1.4 = 1.92 and y =
            // -1.02.
            chooseLevelItemGameObject.transform.localPosition = new Vector3(positionBoostX + ((levelNum - 1 - rangeIndex*5))*positionBoostX - 1.4f, positionBoostY * rangeIndex);// атовет за позыцию, -1.4 подогнано для 16:10

			// OnUpUIItem passes the tapped item, which lets one handler serve every level.
			chooseLevelItemGameObject.GetComponent<tk2dUIItem> ().OnUpUIItem += onChooseLevelClick;

			chooseLevelItemGameObject.GetComponent<UI_ChooseLevelsItem> ().path = node.SelectSingleNode ("./@path").Value;

            // The first argument is the lock state, so it is the inverse of is_available.
            chooseLevelItemGameObject.GetComponent<UI_ChooseLevelsItem>().configurate(
                !Convert.ToBoolean(levelSaves.SelectSingleNode("./@is_available").Value), 
                Convert.ToInt32(levelSaves.SelectSingleNode("./@stars").Value),
                Convert.ToInt32(node.Attributes["puzzle_part_num"].Value),
                levelSaves.Attributes["puzzle_taked"].Value,
                levelNum,
                Game.getI.currentChapter
            );

			levelNum++;

			// Integer division gives the row; the *100/100 leaves the value unchanged. It is
			// computed after the increment, so it is the next item's row: after level 5, levelNum
			// is 6 and rangeIndex is 1.
			rangeIndex = (levelNum - 1)/5*100/100;
            // levelNum is 4 right after level 3 is placed, so the locked-levels graphic is aligned
            // horizontally with level 3's item.
            if (levelNum == 4) {
                lockedLevels.transform.Find("locked_levels_inside").position = new Vector3(chooseLevelItemGameObject.transform.position.x, lockedLevels.transform.position.y, lockedLevels.transform.position.z);
            }


		}
	}

    void createBonusLevel(XmlNode levelSaves_in, int levelNum_in, XmlNode levelConfig) {
        // bonusLevels needs one entry for each configured level beyond 25, otherwise the index
        // goes out of range.
        UI_ChooseLevelsItem bonusLevel = bonusLevels[levelNum_in - 26];
        bonusLevel.GetComponent<tk2dUIItem>().OnUpUIItem += onChooseLevelClick;
        bonusLevel.path = levelConfig.SelectSingleNode("./@path").Value;

        // lockLayer and the unlock button are shared by every bonus level, so any one available
        // bonus level hides both.
        if (Convert.ToBoolean(levelSaves_in.SelectSingleNode("./@is_available").Value)) {
            lockLayer.SetActive(false);
            unlockLevelsButton.gameObject.SetActive(false);
        }

        bonusLevel.GetComponent<UI_ChooseLevelsItem>().configurate(
                !Convert.ToBoolean(levelSaves_in.SelectSingleNode("./@is_available").Value),
                Convert.ToInt32(levelSaves_in.SelectSingleNode("./@stars").Value),
                Convert.ToInt32(levelConfig.Attributes["puzzle_part_num"].Value),
                levelSaves_in.Attributes["puzzle_taked"].Value,
                levelNum_in,
                Game.getI.currentChapter
            );
    }

	void onChooseLevelClick(tk2dUIItem clickedItem_in){
		// Only an exact count of zero blocks play. The watch action of the message is wired to
		// start a rewarded video.
		if (SavesManager.getI.getLife() == 0) {
			UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedLife,2, 5);
			UI_LockedMessage.WatchADs += ShowRewardedVideoAd;
			return;
		} 
		nextMenu = "level";
		clickedLevelItem = clickedItem_in;
		if(GameObject.Find("PlaylistController"))
			GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>().ReceiveEvent("fadein", Vector3.zero);
		// restartLayerShowed unsubscribes itself, so each show leads to at most one scene change.
		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show ();
	}

	void toRoomsMenuButtonClicked(){
		nextMenu = "rooms_menu";
		// Removing before adding keeps a single subscription when Escape or the rooms button is
		// pressed repeatedly.
		restartLayer.onShowed_evnt -= restartLayerShowed;
		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show ();
	}

	void toPuzzlesMenuButtonClicked(){
		// The button unsubscribes itself, so a second tap cannot start another transition.
		toPuzzleMenuButton.OnUp -= toPuzzlesMenuButtonClicked;
		nextMenu = "puzzle_menu";
		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show ();
	}
	
	void restartLayerShowed(RestartLayer layer_in){
		restartLayer.onShowed_evnt -= restartLayerShowed;
		switch (nextMenu) {
		case "rooms_menu":
			GlobalScenesManager.instance.toRoomsMenu(this);
			break; 
		case "puzzle_menu":
			GlobalScenesManager.instance.toPuzzleMenu(this);
			break; 
		case "level":
			// Level 1 opens the "Comics" scene. Other levels load the tapped item's path after 0.4
			// seconds through loadLevel, which reads clickedLevelItem.
			Game.getI.currentLevel = clickedLevelItem.GetComponent<UI_ChooseLevelsItem>().levelNum;
			if(Game.getI.currentLevel == 1 ){
				Application.LoadLevelAsync("Comics");
			}else
				Invoke ("loadLevel", 0.4f);
			break; 
		default: 
			break;
		}
	}

	void loadLevel(){
		GlobalScenesManager.instance.loadLevelWithName(clickedLevelItem.GetComponent<UI_ChooseLevelsItem>().path);
	}

	void showMessageAboutLife(){
		UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedLife,2, 5);
		UI_LockedMessage.WatchADs += ShowRewardedVideoAd;
	}

	void ShowRewardedVideoAd()
	{	
		// The tap is sent to both analytics services before the video is requested.
		GoogleAnalytics.SendEventAnalytics("AddLivesButton_IsPressed", Application.loadedLevelName, "Scene");
		UnityAnalyticsIntegration.CustomEvent("AddLivesButton_IsPressed", new Dictionary<string, object>
		{
			{"Scene ", Application.loadedLevelName},
		});
		Free2PlayManager.instance.ShowRewardedVideoAd2("restore_lives");
		// HideAd is subscribed once after the video is requested; Instance_HideAd removes itself so
		// a life is restored once per video.
		Free2PlayManager.instance.HideAd -= Instance_HideAd;
		Free2PlayManager.instance.HideAd += Instance_HideAd;
	}
	private void Instance_HideAd()
	{
		Free2PlayManager.instance.HideAd -= Instance_HideAd;
		Debug.Log("Instance_HideAd");
		Free2PlayManager.instance.RestoreLife();
	}

    void showLockMessage() {
        // The button that opens this message is hidden once any bonus level is available.
        UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedLevels, 2, 5);
    }
}
