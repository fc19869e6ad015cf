/*
 * Runs a gift roulette: a ribbon of randomly generated life, pumpkin and costume elements scrolls
 * left, and the element that stops at the world origin is awarded. Awake builds the ribbon under a
 * new "parent" object and shows the rewarded-ad button when no attempts remain. Each spin costs an
 * attempt, and watching the ad rebuilds the ribbon and restores the default attempt count.
 * IsMoving guards the scroll, and IsBlocked stays set until the won gift's animation finishes, so
 * spins cannot overlap. A won costume becomes the saved skin and is revealed on bob behind the
 * curtain. Closing goes through the restart layer to the scene recorded in
 * Game.lastSceneForRoulette.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Random = System.Random;
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

public class UI_Roulette : MonoBehaviour 
{

	public Transform Ribbon_t;
	public tk2dUIItem closeButton;	
	public tk2dUIItem shopButton;

	bool isOverlay;
	bool isShopShow;

	public tk2dUIItem startRoulette;
	public tk2dUIItem showAD_button;

	Random r = new Random();

	/// <summary>
	/// Number of elements generated per ribbon build.
	/// </summary>
	public int ribbon_max_elements = 100;
	/// <summary>
	/// last is the previous element kind and counter the number of repeats of it in a row;
	/// createArrayListGifts uses both to cap runs.
	/// </summary>
	int last = 0;
	int counter = 0;

	ArrayList skinSortedList;

	public tk2dTextMesh liveTxt;
	public tk2dTextMesh attemptText;

	public SkeletonAnimation bob;
	public SkeletonAnimation curtain;

	RestartLayer restartLayer;
	bool isInOverlay;

	public SkeletonAnimation PumpkinsHead;
	public SkeletonAnimation LivesAnimations;
	public Transform container;
	public GameObject life_go;
	/// <summary>
	/// Counts of 3-life and 2-life gifts placed, capped at one and two. afterShowAD does not reset
	/// them, so the caps span every build during this object's life.
	/// </summary>
	private int isThreeLife;
	private int isTwoLife;
	public GameObject pumpkin_go;
	public GameObject costume_go;
	XmlNode costumeConfig;
	bool IsMoving;
	bool IsBlocked;
	public event Action<UI_Roulette> toClose_evnt;
	GameObject goParent;
	/// <summary>
	/// Grows by one element spacing, 1.64, per spin and returns to 0 after the ad; MoveElements
	/// scales its slowdown distance by it.
	/// </summary>
	float c;
	/// <summary>
	/// Element spacings the ribbon travels per spin; 4 gives 6.56 units.
	/// </summary>
	public int CURRENT_ELEMENT = 4;
	/// <summary>
	/// Index of the next pumpkin head animation, stopping at 10.
	/// </summary>
	int i_pumpkin;

	public int max_open_costume = 10;

	List<r_element> elements_list = new List<r_element>();
	RouletteElement current_element;

	void Awake()
	{
		checkSavesManager();
		loadCostumeConfig();
		createArrayListGifts();
	}

	void checkSavesManager()
	{
		if(!SavesManager.getI.isAttemptsRoulette)
		{
			stopRouletteGame();
		}
	}

	void Start()
	{

		SoundsManager.getI().callAction("allsounds_unpause");

		setCurrentSkin();

		updateTxtOnAttempt();
		closeButton.OnUp += onBackBtnClicked;
		shopButton.OnUp += onShopBtnClicked;
		startRoulette.OnUp += onStartBtnRouletteClicked;

		restartLayer = RestartLayer.add();

	}

	void onStartBtnRouletteClicked()
	{
		// IsBlocked remains set after the ribbon stops, until the gift's animation completes.
		if(IsMoving || IsBlocked)
		{
			return;
		}

		if(!SavesManager.getI.isAttemptsRoulette)
		{
			return;
		}

		IsMoving = true;
		IsBlocked = true;

		// The attempt is spent before the ribbon moves; reaching zero shows the ad button at once
		// while this spin still runs.
		checkAttemptsRoulette();
		StartCoroutine(MoveElements());
	}

	void stopRouletteGame()
	{
		// Removing before adding keeps a single ShowAD_button_OnUp subscription however often this
		// runs.
		SavesManager.getI.isAttemptsRoulette = false;
		showAD_button.gameObject.SetActive(true);
		showAD_button.OnUp -= ShowAD_button_OnUp;
		showAD_button.OnUp += ShowAD_button_OnUp;
	}

	void checkAttemptsRoulette()
	{
		SavesManager.getI.attemptsRoulette = SavesManager.getI.attemptsRoulette-1;
		updateTxtOnAttempt();
		if(SavesManager.getI.attemptsRoulette == 0)
		{
			stopRouletteGame();
		}
	}

	/// <summary>
	/// Lays children 1.64 apart from x 0, then shifts the row to x -4.92 (three spacings), so with
	/// the ribbon at 0 the child at index 3 sits on the origin.
	/// </summary>
	void alignRibbonGifts()
	{
		Ribbon_t.position = new Vector3(0f,0f,-0.1f);
		goParent.transform.position = new Vector3 (0f, goParent.transform.position.y, goParent.transform.position.z);
		for(int i = 0; i <  goParent.transform.childCount; i++)
		{
			Transform children = goParent.transform.GetChild(i);
			children.position = new Vector3 (i*1.64f, children.position.y , children.position.z);
		}
		goParent.transform.position = 
			new Vector3(-4.92f, goParent.transform.position.y, goParent.transform.position.z);
	}

	void createArrayListGifts()
	{
		for(int i = 0; i < ribbon_max_elements; i++)
		{
			// x picks the kind: 0 life, 1 pumpkin, 2 costume.
			int x = r.Next(3);
			// Caps runs of one kind: a third life, fourth pumpkin or third costume in a row
			// becomes a pumpkin, costume or pumpkin and the count restarts. For example, life,
			// life, then a drawn life yields a pumpkin.
			if(x == last)
			{
				counter++;
				if(x == 0 && counter == 2) {x=1;counter=0;};
				if(x == 1 && counter == 3) {x=2;counter=0;};
				if(x == 2 && counter == 2) {x=1;counter=0;};
			}
			else
			{
				counter = 0;
			}
			r_element r_el;
			r_el = new r_element();
			if(x == 0)
			{
				r_el.r_type = "life";
				// A life is worth 1 unless y upgrades it to 2 or 3 while the caps allow.
				int y = r.Next(3);
				if(y == 1 && isTwoLife < 2)
				{
					isTwoLife++;
					r_el.r_arg = "2";
				}
				else if(y == 2 && isThreeLife < 1)
				{
					isThreeLife ++;
					r_el.r_arg = "3";
				}
				else
				{
					r_el.r_arg = "1";
				}
			}
			else if(x == 1)
			{
				r_el.r_type = "pumpkin";
			}
			else if(x == 2)
			{
				r_el.r_type = "costume";
			}
			elements_list.Add(r_el);
			last = x;
		}

		// createElementByParser also empties elements_list, so each build starts from a clean
		// list.
		createElementByParser();
		alignRibbonGifts();
	}

	void createElementByParser()
	{
		if(elements_list.Count < 0)
		{
			return;
		}
		if(elements_list == null)
		{
			return;
		}

		// MoveElements later finds this holder again by its name "parent" under the ribbon.
		goParent = new GameObject("parent");
		goParent.transform.parent = Ribbon_t;

		foreach(r_element el in elements_list)
		{
			switch(el.r_type)
			{
			case "life":
				GameObject go = Instantiate(life_go);
				go.name = "live";
				go.GetComponent<RouletteElement>().r_type = el.r_type;
				go.GetComponent<RouletteElement>().r_arg = el.r_arg;
				// e.g. a two-life gift starts on life_2_static.
				setState(go.transform.Find("anim").GetComponent<SkeletonAnimation>(),"life_"+el.r_arg+"_static");
				go.transform.parent = goParent.transform;
				break;

			case "pumpkin":
				GameObject pumpkin = Instantiate(pumpkin_go);
				pumpkin.name = "pumpkin";
				pumpkin.GetComponent<RouletteElement>().r_type = el.r_type;
				pumpkin.GetComponent<RouletteElement>().r_arg = el.r_arg;
				pumpkin.transform.parent = goParent.transform;
				break;

			case "costume":
				GameObject costume = Instantiate(costume_go);
				costume.transform.parent = goParent.transform;
				// setCongratGift chooses the award by this tag; the skin is a random one from
				// getSkinUsedCostume.
				costume.tag = "roulette_costume";
				costume.transform.Find("Roulette Skin").GetComponent<UI_RouletteSkin>().configurate(getSkinUsedCostume());
				break;

			}
		}


		elements_list.Clear();
	}

	/// <summary>
	/// Returns a float from 0 up to but not including iRange, since the modulo maps iRange itself
	/// to 0; a zero range returns 0.
	/// </summary>
	float iRandom(float iRange)
	{
		if(iRange == 0)
		{
			return 0.0f;
		}
		float ret = UnityEngine.Random.Range(0f, iRange);

		ret = ret % iRange;

		return ret;
	}

	void loadCostumeConfig()
	{
		costumeConfig = SavesManager.getI.getSkinsNewConfig();

		XmlNodeList xml = costumeConfig.ChildNodes;
		// The ribbon's costume gifts are drawn from these skins.
		skinSortedList = new ArrayList();
		foreach (XmlNode node in xml)
			skinSortedList.Add(node);
	}

	/// <summary>
	/// Redraws while the skin's need_chapter is "4", so the list needs at least one skin with
	/// another value for the loop to end.
	/// </summary>
	XmlNode getSkinUsedCostume()
	{
		XmlNode data;

		do
		{

			data = skinSortedList[r.Next(skinSortedList.Count)] as XmlNode;
		}while(data.Attributes["need_chapter"].Value == "4");

		return data;
	}

	IEnumerator MoveElements()
	{
		// The target is CURRENT_ELEMENT spacings left of the current x; e.g. from 0 with 4, the
		// target is -6.56.
		Vector3 finalPosition = new Vector3(Ribbon_t.position.x - 1.64f* CURRENT_ELEMENT, Ribbon_t.position.y, Ribbon_t.position.z);
		c += 1.64f;

		float speed = 40f;

		while(true)
		{
			// Speed holds while the ribbon is closer to the origin than CURRENT_ELEMENT*c - 3.28,
			// which is 3.28 on the first spin, and then steps down each frame. From 40 it drops by
			// 0.35 per frame and later by 0.15; any speed that no band covers is set to 1.2, so
			// the ribbon keeps creeping toward the target.
			if(Vector3.Distance(Ribbon_t.transform.position, Vector3.zero) <  CURRENT_ELEMENT*c - 3.28f )
			{
			}
			else
			{
				if(speed > 50)
				{
					speed -= 1.5f;
				}
				else if(speed < 50 && speed > 40)
				{
					speed -= 1f;
				}
				else if(speed <= 40 && speed > 30 )
				{
					speed -= 0.35f;
				}
				else if(speed < 30 && speed > 0.5f)
				{
					speed -= 0.15f;
				}
				else 
				{
					speed = 1.2f;
				}
			}
			// MoveTowards never overshoots, so the equality check below ends the loop on arrival.
			Ribbon_t.transform.localPosition = Vector3.MoveTowards(Ribbon_t.transform.position, finalPosition, 
				Time.deltaTime * speed);

			if(Ribbon_t.transform.position == finalPosition)
			{
				break;
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}
		IsMoving = false;

		// Any element within 1.4 of the origin is awarded; with 1.64 spacing, an aligned stop
		// leaves one such element.
		for(int i = 0; i < Ribbon_t.Find("parent").transform.childCount; i++)
		{
			if(Vector3.Distance(Ribbon_t.Find("parent").transform.GetChild(i).transform.position, Vector3.zero) < 1.4f )
			{
				setCongratGift(Ribbon_t.Find("parent").transform.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so old objects linger briefly beside the
	/// rebuilt ribbon.
	/// </summary>
	void clearOldChild()
	{
		foreach(Transform child in Ribbon_t)
		{
			Destroy(child.gameObject);
		}
		Destroy(goParent);
	}

	void onBackBtnClicked()
	{

		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show();


	}

	/// <summary>
	/// Ignored while a gift is still animating; HideAd is re-subscribed exactly once.
	/// </summary>
	void ShowAD_button_OnUp()
	{
		if(IsBlocked)
		{
			return;
		}
		Free2PlayManager.instance.ShowRewardedVideoAd("roulette");
		Free2PlayManager.instance.HideAd -= afterShowAD;
		Free2PlayManager.instance.HideAd += afterShowAD;
	}

	/// <summary>
	/// Resets c so the slowdown starts as on a first spin, rebuilds the ribbon and refills the
	/// attempts.
	/// </summary>
	void afterShowAD()
	{
		Free2PlayManager.instance.HideAd -= afterShowAD;

		showAD_button.gameObject.SetActive(false);
		c = 0;
		clearOldChild();
		createArrayListGifts();
		SavesManager.getI.attemptsRoulette = SavesManager.getI.getDefaultAttemptsRoulette();
		SavesManager.getI.isAttemptsRoulette = true;
		updateTxtOnAttempt();
	}

	void updateTxtOnAttempt()
	{
		attemptText.text = SavesManager.getI.attemptsRoulette.ToString();
		attemptText.Commit();
	}

	void restartLayerShowed (RestartLayer layer_in) 
	{
		if (toClose_evnt != null) 
		{
			toClose_evnt (this);
		}


		restartLayer.onShowed_evnt -= restartLayerShowed;


		if(isInOverlay)
		{
			layer_in.hide();
			Destroy(this.gameObject);
		}
		else
		{

			// An empty record goes to the rooms menu; an unknown value loads no scene.
			switch(Game.lastSceneForRoulette)
			{
			case "main_menu": GlobalScenesManager.instance.toMainMenu(this); break;
			case "choose_rooms": GlobalScenesManager.instance.toRoomsMenu(this); break;
			case "Shop": GlobalScenesManager.instance.toShopMenu(this); break;
			case "": GlobalScenesManager.instance.toRoomsMenu(this); break; 
			default: break;
			} 
			// Cleared so the next visit has no stale return scene.
			Game.lastSceneForRoulette = "";
		}
	}

	void setCongratGift(GameObject gift)
	{
		current_element = gift.GetComponent<RouletteElement>();
		// current_element is read later by animLifeComplete for the life count.
		switch(gift.tag)
		{
		case "roulette_costume":
			onSkinSelected(gift.transform.Find("Roulette Skin").GetComponent<UI_RouletteSkin>());
			break;

		case "roulette_life":
			SkeletonAnimation life = gift.transform.Find("anim").GetComponent<SkeletonAnimation>();
			// Moves the life animation out of the ribbon into container before it plays.
			gift.transform.Find("anim").transform.parent = container;
			setState(life, "life_"+current_element.r_arg+"_animation", false);
			life.state.Complete += animLifeComplete;
			break;

		case "roulette_pumpkin":
			SkeletonAnimation pumpkin = gift.transform.Find("anim").GetComponent<SkeletonAnimation>();
			pumpkin.gameObject.SetActive(false);
			// Plays pumpkin_animation_N for the current i_pumpkin, then advances N up to 10, so
			// the static pose in animPumpkinComplete uses the advanced index.
			setState(PumpkinsHead, "pumpkin_animation_"+i_pumpkin.ToString(),false);
			if(i_pumpkin <10)
			{
				i_pumpkin ++;
			}
			PumpkinsHead.state.Complete += animPumpkinComplete;
			break;
		default: break;
		}
	}

	void animLifeComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		IsBlocked = false;
		// r_arg holds the count as text; e.g. "3" adds three lives.
		Free2PlayManager.instance.AddLife(System.Convert.ToInt32(current_element.r_arg));
	}

	void animPumpkinComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		IsBlocked = false;
		setState(PumpkinsHead, "pumpkin_static_"+i_pumpkin.ToString(),true, false);
	}

	void onSkinSelected(UI_RouletteSkin selectedSkin)
	{
		SoundsManager.getI().callAction ("change_clothes");
		// The won skin is made current and unlocked before the curtain closes.
		SavesManager.getI.setCurrentSkin(selectedSkin.skinName);
		SavesManager.getI.unlockSkinByData(selectedSkin.data);
		selectedSkin.gameObject.SetActive(false);

		curtain.loop = false;
		curtain.AnimationName = "closed";
		curtain.state.Complete += curtainClosed;

	}

	/// <summary>
	/// While the curtain is closed, bob gets the new skin; "opens" then plays, and curtainOpened
	/// loops "open" and unblocks spins.
	/// </summary>
	void curtainClosed(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		setCurrentSkin();
		curtain.loop = false;
		curtain.AnimationName = "opens";
		curtain.state.Complete -= curtainClosed;
		curtain.state.Complete += curtainOpened;

	}

	void curtainOpened(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		curtain.state.Complete -= curtainOpened;
		curtain.loop = true;
		curtain.AnimationName = "open";
		IsBlocked = false;
	}

	/// <summary>
	/// Maps the saved name to bob's attachments: default has no head and the easy cover, easy uses
	/// head_easy_1, and any other name X uses head_X and cover_X.
	/// </summary>
	void setCurrentSkin()
	{
		string currentSkin = SavesManager.getI.getCurrentSkin();
		if(currentSkin == "default")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}else if(currentSkin == "easy")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_"+currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_"+currentSkin;
		}
		bob.Reset();
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
		}
	}

	/// <summary>
	/// Returns early when name_in is already set unless isHard; otherwise restarts the animation
	/// with the object toggled off and on, keeping flipX across the Reset.
	/// </summary>
	public void setState(SkeletonAnimation anim, string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if(anim.AnimationName == name_in && !isHard)
		{
			return;
		}
		
		anim.gameObject.SetActive(false);
		bool flip = anim.skeleton.flipX;
		
		anim.loop = isLoop_in;
		anim.AnimationName = name_in;
		anim.Reset();
		
		anim.skeleton.flipX = flip;
		anim.gameObject.SetActive(true);
	}

	void onShopBtnClicked()
	{
		isShopShow = true;
		showOverlay();
		UI_Shop.add(true,false,null,"",true);
		// The shop is found by the object name "Shop" to subscribe to its close event.
		GameObject.Find("Shop").GetComponent<UI_Shop>().toClose_evnt += onShopClosed;
	}

	void onShopClosed(UI_Shop shop)
	{
		GameObject.Find("Shop").GetComponent<UI_Shop>().toClose_evnt -= onShopClosed;

		hideOverlay();

		// Re-reads the saved skin so shop changes show on bob.
		setCurrentSkin();


		isShopShow = false;
	}


	void showOverlay()
	{
		SoundsManager.getI().callAction ("i_upper-window-appear");

		UI_Overlay.add(71);
	}

	void hideOverlay()
	{
		SoundsManager.getI().callAction ("i_upper-window-disappear");

		UI_Overlay.remove();
	}
}
