/*
 * Drives the chapter-select screen, a horizontal strip of room panels that the player drags or
 * swipes, snapping one panel at a time into view with a small overshoot. A press on the swipe area
 * records the start x, Update follows the finger, and on release checkIsSwipe either steps
 * currentItemInRoomsContainer and starts the moveRoomsContainer coroutine, or treats a short
 * central release as a tap handled by roomClicked. currentItemInRoomsContainer is the shared
 * state: it runs from 0 down to -(childCount - 1) and sets both the strip position and the 1-based
 * room number given to the pointer. Leaving the screen, to a chapter or to the main menu, goes
 * through the restart layer, whose shown event picks the destination from isToMainMenu and
 * isLearning.
 */
using System;
using System.Collections;
using UnityEngine;
using Spine;


public class UI_ChooseRooms : MonoBehaviour
{
    public tk2dUIItem swipesDetector;
    public Transform roomsContainer;
    public UI_ChooseRooms_Unlocker unlockRoomButton;
    public UI_ChooseRooms_Pointer pointer;
    public tk2dTextMesh totalStarsTxt;
    public Transform starIconForToatal;
    public tk2dUIItem toMainMenuButton;
    public tk2dUIItem toShopButton;
    public tk2dUIItem toRouletteBtn;
    public Transform[] rooms;
	public const string APP_ID = "APP_STORE_APP_ID";
	public const string SNAIL_BOB_1_APP_ID = "SNAIL_BOB_1_APP_STORE_APP_ID";
	public const string ANDROID_VERSION = "AMAZON";
    private bool isRouletteShow = false;

    /// <summary>
    /// Negated index of the panel in view: 0 shows the first child and -(childCount - 1) the last.
    /// The room number is -value + 1, so -2 means room 3 and rooms[2].
    /// </summary>
    private int currentItemInRoomsContainer = -1;
	
	/// <summary>
	/// World x limits for dragging, set in Start. Past them a drag moves the strip at a third of
	/// the finger's travel.
	/// </summary>
	private float leftBorder;
	private float rightBorder;

    private RestartLayer restartLayer;

	private bool isLeftSwipe;
	private bool isMovingNow;
    private bool isSwipeBegin;
    private bool isMouseDown;
	
	/// <summary>
	/// Start and end x of a press in world units, read through the tk2d camera.
	/// </summary>
	private float swipeBeginX = -100;
	private float swipeEndX = -100;
	
	/// <summary>
	/// Strip position at press time. Dragging offsets from it rather than adding up per-frame
	/// moves.
	/// </summary>
	private Vector3 roomsContainerPosBeforTouch;
    private bool isToMainMenu;
    private bool isLearning;


	/// <summary>
	/// Gets the restart layer here so it exists before roomClicked or toMainMenuButtonClicked needs
	/// it.
	/// </summary>
	private void Awake()
	{
		hideRestartLayer();
	}

	void hideRestartLayer()
	{
		restartLayer = RestartLayer.add(true);
	}
	void Start () 
	{
		// Refreshes the room panels when all chapters are bought. It is removed again in OnDestroy
		// so the callback doesn't outlive this object.
		NotificationCenter.getI.addCallback("unlock_all_chapters_bought", unlockChapter);

		leftBorder = roomsContainer.transform.position.x;
		// Panels sit 5 units apart, so with 7 children the strip may slide 30 units left of its
		// start x.
		rightBorder = leftBorder - (roomsContainer.childCount - 1) * 5;
		
		swipesDetector.OnDown += onSwipeAreaDown;
		
		toMainMenuButton.OnUp += toMainMenuButtonClicked;


        pointer.configurate(roomsContainer.childCount, false);

        refreshRoomsInfo();
        // Room numbers are offset by 2 from chapters: chapter 0 opens at room 2, which sets
        // currentItemInRoomsContainer to -1.
        int currentPointerPos = Game.getI.currentChapter + 2;
        showRoomSliderOnNumber(currentPointerPos);

        toShopButton.OnUp += toShop;
        toRouletteBtn.OnUp += toRoulette;
    }
    private void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("unlock_all_chapters_bought", unlockChapter);
    }

    private void unlockChapter(UnityEngine.Object arg)
    {
        // An exception from one panel is logged and stops the loop, so later panels are not
        // refreshed.
        try
        {
            for (int i = 0; i < rooms.Length; i++)
            {
                UI_ChooseRooms_Room room = rooms[i].GetComponent<UI_ChooseRooms_Room>();

                if (room != null)
                {
                    // Only panels marked as rooms reload their saves; other items in rooms are
                    // skipped.
                    if (room.isRoom)
                    {
                        room.refresh();
                    }
                }
            }
        }
        catch (Exception e) { Debug.Log(e); }
    }

    private void refreshRoomsInfo()
	{
		int totalStars = 0;
        int collectedStars = 0;
        for (int i = 0; i < rooms.Length; i++)
        {
            Transform room = rooms[i];
            if (room.GetComponent<UI_ChooseRooms_Room>() != null)
            {
                if (room.name == "room_0_learning")
                {
                    totalStars += 3;
                }
                else
                {
                    totalStars += 90;
                }
				
                collectedStars += room.GetComponent<UI_ChooseRooms_Room>().roomCollectedStars();
            }
        }

        // The label shows the collected and total star counts kept by SavesManager.
        totalStarsTxt.text = SavesManager.getI.getNumOfCollectedStars() + "/" + SavesManager.getI.getNumOfTotalStars();
        totalStarsTxt.Commit();
        // After Commit, the star icon is placed left of the label by character count: for "12/273"
        // (6 characters), x = -6*0.36/2 + 2*0.02 = -1.04.
        starIconForToatal.localPosition = new Vector3(- totalStarsTxt.NumTotalCharacters() * 0.36f / 2f + (totalStarsTxt.NumTotalCharacters() - 4) * 0.02f, 0.044f, 0);
    }



    private void onSwipeAreaDown ()
	{
		// A press during a snap stops the coroutine and leaves the strip where it is, so the drag
		// continues from that point.
		StopCoroutine("moveRoomsContainer");
		isMovingNow = false;

		roomsContainerPosBeforTouch = roomsContainer.position;

        isMouseDown = true;
        // Each touch waits again for the 0.11 drag threshold.
        isSwipeBegin = false;
		Vector3 mousePosition = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        swipeBeginX = mousePosition.x;
	}

    private void Update()
    {
        //back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while the shop is open or a GameObject named Locked Message
            // Container exists, so the screen isn't left from under those windows.
            if (isShopShow)
                return;
            GameObject forceField = GameObject.Find("Locked Message Container");
            if (forceField)
            {
                return;
            }
            toMainMenuButtonClicked();
        }
		
        // Release is polled here rather than taken from the tk2d item, so a finger lifted outside
        // the swipe area still ends the drag. isMouseDown limits this to presses that started
        // there.
        if (Input.GetMouseButtonUp(0))
        {
            if (isMouseDown)
                onSwipeAreaUp();
        }

        followFinger();
    }

    private void followFinger()
    {
        if (!isMouseDown)
            return;
		
        if (isMovingNow)
            return;
		
        Vector3 mousePosition = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);


        // Dragging starts only after the finger moves more than 0.11 units, so small jitter during
        // a tap doesn't move the strip.
        if(!isSwipeBegin)
        if (Mathf.Abs(mousePosition.x - swipeBeginX) > 0.11f)
        {
				isSwipeBegin = true;
        }

        if (isSwipeBegin)
        {
            

            roomsContainer.position = roomsContainerPosBeforTouch + new Vector3(mousePosition.x - swipeBeginX, 0);
			// Past either border the offset is divided by 3 to give resistance: a 3-unit drag
			// moves the strip 1 unit.
			if(roomsContainer.position.x > leftBorder || roomsContainer.position.x < rightBorder)
			{
				roomsContainer.position = roomsContainerPosBeforTouch + new Vector3(mousePosition.x - swipeBeginX, 0) / 3;

			}

        }
    }
	
	private void onSwipeAreaUp ()
	{
        isMouseDown = false;

        Vector3 mousePosition = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
		swipeEndX = mousePosition.x;
		checkIsSwipe();
	}
	
	
	private void checkIsSwipe()
	{

		// Travel over 0.1 units counts as a swipe, and a leftward finger (smaller end x) advances
		// to the next panel. Shorter travel is a tap, accepted only when the release x lies
		// between -2 and 2.
		if(Mathf.Abs(swipeEndX - swipeBeginX) > 0.1f)
		{
			isLeftSwipe = swipeEndX > swipeBeginX ? false : true;
			startToMoveRoomsContainer();

		}
        else 
        {
			if(tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).x < 2)
			{
				if(tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).x > -2)
				{
					roomClicked();
				}
			}
        }
	}
	
	private void startToMoveRoomsContainer()
	{
		if(isMovingNow)
			return;
		
		if (isLeftSwipe)
		{
			currentItemInRoomsContainer--;
			// Clamped to the strip ends, so swiping past the first or last panel snaps back to it
			// with the same overshoot.
			if(currentItemInRoomsContainer < -(roomsContainer.childCount - 1))
			{
				currentItemInRoomsContainer = -(roomsContainer.childCount - 1);
			}
		}
		else
		{
			currentItemInRoomsContainer++;
			if(currentItemInRoomsContainer > 0)
			{
				currentItemInRoomsContainer = 0;
			}
		}

        isMovingNow = true;
        
		StartCoroutine("moveRoomsContainer");
	}
	
	private IEnumerator moveRoomsContainer()
	{
		// Panels rest 5 units apart from the first panel's x: item -2 gives -2.529724 - 10 =
		// -12.529724.
		Vector3 targetPosition = new Vector3(-2.529724f + 5 * currentItemInRoomsContainer, 0, 0);

        // Overshoots by 0.5 units in the direction of travel. On reaching the target, the factor
        // flips sign and shifts the target past it, then flips again to come back. Once the target
        // equals the resting x, the factor becomes 0 and the next arrival ends the loop.
        float inertionFactor = isLeftSwipe ? 0.5f : -0.5f;
        float speed = 10f;
		while(true)
		{
			roomsContainer.localPosition = Vector3.MoveTowards(roomsContainer.localPosition, targetPosition, Time.deltaTime * speed);


			// Waits one frame between steps.
			yield return Time.deltaTime;

			if (roomsContainer.localPosition == targetPosition)
            {
                if (inertionFactor != 0)
                {
                    inertionFactor = -inertionFactor;
                    targetPosition += new Vector3(inertionFactor, 0);

                    if (targetPosition == new Vector3(-2.529724f + 5 * currentItemInRoomsContainer, 0, 0))
                    {
                        inertionFactor = 0;
                    }
                    // The overshoot and the return run at half speed.
                    speed = 5f;
                }
                else 
                {
					break;
                }
            }
        }

        isMovingNow = false;
        // The pointer and the unlock prompt update only once the snap has settled.
        checkCurrentRoom();
    }

    private void checkCurrentRoom()
    {
        // Same mapping as roomClicked: room number 1 is the first panel.
        int number = -currentItemInRoomsContainer + 1;
        pointer.changeCurrentRoom(number);

        if (SavesManager.getI.unlockAllChapters)
        {
            return;
        }

        // Chapters 0 to 4 sit at room numbers 2 to 6; any other panel hides the prompt.
        int gameObjectNum = number - 2;

		if(gameObjectNum <= -1 || gameObjectNum >= 5)
		{
			GameObject.Find("UnlockAllChapters").GetComponent<Animator>().ResetTrigger("show");
			GameObject.Find("UnlockAllChapters").GetComponent<Animator>().SetTrigger("hide");
			return;
		}
        //if chapter locked, we need to show ask message
        if (!SavesManager.getI.getAvailableChapter(gameObjectNum))
        {

            // Each trigger is reset before its opposite is set, so a pending trigger left from an
            // earlier change can't replay the wrong state.
            GameObject.Find("UnlockAllChapters").GetComponent<Animator>().ResetTrigger("hide");
            GameObject.Find("UnlockAllChapters").GetComponent<Animator>().SetTrigger("show");
            return;
        }
    
        //hide message to unlock a chapter, because we open this chapter
        GameObject.Find("UnlockAllChapters").GetComponent<Animator>().ResetTrigger("show");
        GameObject.Find("UnlockAllChapters").GetComponent<Animator>().SetTrigger("hide");


    }
	
	private void roomClicked()
	{
        if (isMovingNow)
            return;
		
		// rooms is indexed by number - 1, so it must be ordered like the children of
		// roomsContainer.
		int number = - currentItemInRoomsContainer + 1;
        // Non-chapter panels are recognised by GameObject name. They log an analytics event and
        // then open an external store page or a rating request.
        if (rooms[number - 1].name == "gift")
        {
            UnityAnalyticsIntegration.CustomStringEvent("SnailBob1_CrossPromo", "Scene", "SelectChapter");
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.raldatra.snail_bob");
        }
        if (rooms[number - 1].name == "banner_sb3")
        {
            UnityAnalyticsIntegration.CustomStringEvent("SnailBob3_CrossPromo", "Scene", "SelectChapter");
            Application.OpenURL("http://crosspromo.example/rdrct/googlePlay/sb2/rd_from_sb2.php?utm_source=google_play&utm_medium=snail-bob-2_gp&utm_term=select_chapter_screen&utm_campaign=crosspromo-sb-3_1-0-0");
        }
        if (rooms[number - 1].name == "rate")
        {
            UnityAnalyticsIntegration.CustomStringEvent("RateThisGame", "Scene", "SelectChapter");
            #region AppRater
            EasyMobile.StoreReview.RequestRating();
            #endregion

        }

		// Opening a chapter stores its number in Game and then leaves through the restart layer.
		// restartLayerShowed then starts either the first level (tutorial room) or the levels
		// menu.
		if(rooms[number - 1].GetComponent<UI_ChooseRooms_Room>() != null && rooms[number - 1].GetComponent<UI_ChooseRooms_Room>().isAvailable)
		{
			Game.getI.currentChapter = rooms[number - 1].GetComponent<UI_ChooseRooms_Room>().chapterNum;

            


			if (rooms[number - 1].name == "room_0_learning")
            {
                isLearning = true;
                // Find is checked first, so a scene without a playlist controller skips the music
                // fade.
                if (GameObject.Find("PlaylistController"))
                    GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>().ReceiveEvent("fadein", Vector3.zero);
            }
            isToMainMenu = false;
			// The handler is removed in restartLayerShowed, so it runs once for each show.
			restartLayer.onShowed_evnt += restartLayerShowed;
			restartLayer.show();
		}else
		{
			//locked room
			if(rooms[number - 1].GetComponent<UI_ChooseRooms_Room>() != null && rooms[number - 1].GetComponent<UI_ChooseRooms_Room>().isRoom)
			{
				// A locked chapter shows the star count from the panel's saves, written into the
				// message's nested num_text label, above an overlay.
				int needStars = rooms[number - 1].GetComponent<UI_ChooseRooms_Room>().needStarsToUnlock;
				UI_LockedMessage msg = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedChapter, needStars);
				msg.transform.Find("locked_chapter").Find("first_need").Find("num_text").GetComponent<tk2dTextMesh>().text = needStars.ToString();
				msg.transform.Find("locked_chapter").Find("first_need").Find("num_text").GetComponent<tk2dTextMesh>().Commit();
                UI_Overlay.add(71f);
			}
		}
		
	}
	
	
	private void toMainMenuButtonClicked()
	{
		isToMainMenu = true;
		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show();
	}
	
	void restartLayerShowed (RestartLayer layer_in)
	{
		Debug.Log(GlobalScenesManager.instance.currentLevel);
		// Unsubscribed at once so a later show doesn't rerun this transition.
		restartLayer.onShowed_evnt -= restartLayerShowed;
		
		if(isToMainMenu)
		{
			GlobalScenesManager.instance.toMainMenu(this);
		}else
		{
            // The tutorial room skips the levels menu: the level is set to 0 and a to_next_level
            // notification starts it.
            if (isLearning)
            {
                Game.getI.currentLevel = 0;
                NotificationCenter.getI.postNotification("to_next_level", this);
            }
            else
            {
                GlobalScenesManager.instance.toLevelsMenu(this);
            }
		}
	}
	
	private void showRoomSliderOnNumber(int roomNumber)
	{	
		// Inverse of the room-number mapping: roomNumber 3 gives -2 and x = -12.529724. The
		// position is set instantly, without the snap coroutine.
		currentItemInRoomsContainer = -roomNumber + 1;
		Vector3 pos = new Vector3(-2.529724f + 5 * currentItemInRoomsContainer, 0, 0);
		roomsContainer.localPosition = pos;
		
		pointer.changeCurrentRoom(roomNumber);
	}

    /// <summary>
    /// True while the shop is open so Escape doesn't leave the screen. It is cleared when the shop
    /// reports closing.
    /// </summary>
    bool isShopShow = false;
    private void toShop()
    {
        isShopShow = true;
        UI_Overlay.add(71f);
        UI_Shop shop = UI_Shop.add(true);
        // When the shop closes, closedShop removes the overlay and unsubscribes itself.
        shop.toClose_evnt += closedShop;
    }

    private void closedShop(UI_Shop shop)
    {
        UI_Overlay.remove();
        shop.toClose_evnt -= closedShop;
        isShopShow = false;
    }

    private void toRoulette()
    {
        UnityAnalyticsIntegration.CustomStringEvent("Roulette_Button", "Scene", "Choose_Rooms");
        isRouletteShow = true;
        SoundsManager.getI().callAction("i_upper-window-appear");
        UI_Overlay.add(71f);
        UI_NewRoulette.add(true);
        // The roulette is found by name after add, so it must exist as a GameObject named
        // Roulette. OnRouletteClosed finds it the same way to unsubscribe.
        GameObject.Find("Roulette").GetComponent<UI_NewRoulette>().toClose_evnt += OnRouletteClosed;
    }
    
    private void OnRouletteClosed(UI_NewRoulette roulette)
    {
        GameObject.Find("Roulette").GetComponent<UI_NewRoulette>().toClose_evnt -= OnRouletteClosed;
        SoundsManager.getI().callAction("i_upper-window-disappear");
        UI_Overlay.remove();
        isRouletteShow = false;
    }
}
