/*
 * Shows the current chapter's puzzle picture, with one sprite per collected fragment, and fades in
 * fragments found since the last visit. Start gathers the child sprites fr_1 to fr_N under
 * "puzzle". checkCurrentPuzzles then reads the chapter's save node, turns every "new" fragment
 * into "true", saves, and passes both lists to showCurrentPuzzles. One second later
 * animateNewPieces fades the new sprites in one by one; when twelve fragments are known, it plays
 * the chapter's Spine picture animation. Back, by button or Escape, shows the restart layer; once
 * that layer reports shown, listeners are told and the view is destroyed or the scene changes to
 * the levels menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class UI_Puzzle : MonoBehaviour 
{
	public SkeletonAnimation [] puzzleAnimations;
	public tk2dUIItem backBtn;
	public tk2dUIItem shopBtn;
	public GameObject skinPanel;
	public tk2dSprite dollHeadSkin;
	public tk2dSprite dollBodySkin;

	/// <summary>
	/// Index k holds child fr_(k+1); fragment numbers from the level config are one-based, hence
	/// the -1 wherever this list is indexed.
	/// </summary>
	private ArrayList puzzlePieces;
	private int currentChapter;
	/// <summary>
	/// Counts taken plus newly found fragments; the find-pieces hint hides at 4 or more and the
	/// picture animation plays at exactly 12.
	/// </summary>
	private int numOfKnown;
	/// <summary>
	/// Set when a level_template object exists at back time; it decides whether closing destroys
	/// only this view or switches scene.
	/// </summary>
	private bool isInOverlay;
	private GameObject FindPieces_text;

	/// <summary>
	/// Filled by showCurrentPuzzles and consumed by animateNewPieces through showAfterDelay.
	/// </summary>
	private ArrayList newPieces = new ArrayList();
	private RestartLayer restartLayer;

	public event Action<UI_Puzzle> onClose_evnt;

	void Awake()
	{
		hideRestartLayer();
	}


	void hideRestartLayer()
	{
		// The layer is created up front so onBackBtnClicked can show it later.
		this.restartLayer = RestartLayer.add();
	}

	void Start()
	{
		puzzlePieces = new ArrayList();
		Transform main = transform.Find("puzzle");
		// Expects children named fr_1 to fr_childCount with no gaps, since each is looked up by
		// number.
		for(int i = 1; i <= main.childCount; i++)
		{
			puzzlePieces.Add(main.Find("fr_"+i).GetComponent<tk2dSprite>());	
		}
		currentChapter = Game.getI.currentChapter; // get from saves

		checkCurrentPuzzles();

		if(transform.Find("FindPieces_text"))
		{
			FindPieces_text = transform.Find("FindPieces_text").gameObject;
			if(numOfKnown >= 4)
			{
				FindPieces_text.SetActive(false);
			}
		}


		// By the time showAfterDelay runs, checkCurrentPuzzles has already filled newPieces.
		Invoke("showAfterDelay",1f);
		backBtn.OnUp += onBackBtnClicked;
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			onBackBtnClicked();
		}
	}

	private void checkCurrentPuzzles()
	{
		XmlNode currentChapterCfg = SavesManager.getI.getRoomSaves(currentChapter);

		ArrayList takedPuzzles = new ArrayList();
		ArrayList newPuzzles = new ArrayList();

		// Child node i of the chapter save belongs to level i+1, whose puzzle_part_num names the
		// fragment it awards. For example, if the third node is "new" and level 3 awards part 7,
		// fragment 7 is queued for fade-in and the node becomes "true".
		for(int i = 0; i < currentChapterCfg.ChildNodes.Count; i++)
		{
			if(currentChapterCfg.ChildNodes[i].Attributes["puzzle_taked"].Value == "true")
			{
				takedPuzzles.Add(LevelsConfigManager.getI.getLevelConfig(currentChapter,i+1).Attributes["puzzle_part_num"].Value); 
				numOfKnown++;
			}

			if(currentChapterCfg.ChildNodes[i].Attributes["puzzle_taked"].Value == "new")
			{
				newPuzzles.Add(LevelsConfigManager.getI.getLevelConfig(currentChapter,i+1).Attributes["puzzle_part_num"].Value); 
				// Because the node is rewritten and saved below, each fragment fades in only on
				// the first visit after it was found.
				currentChapterCfg.ChildNodes[i].Attributes["puzzle_taked"].Value = "true";
				numOfKnown++;
			}

		}
		SavesManager.getI.save();
		showCurrentPuzzles(takedPuzzles,newPuzzles);
	}

	private void showAfterDelay()
	{
		StartCoroutine("animateNewPieces",newPieces);
	}


	void hideAllPieces()
	{
		foreach(tk2dSprite sprite in puzzlePieces)
		{
			sprite.gameObject.SetActive(false);
		}
	}

	private void showCurrentPuzzles(ArrayList takedPuzzles, ArrayList newPuzzles)
	{
		hideAllPieces();
		newPieces = new ArrayList();

		// Taken fragments appear at once with their chapter sprite, e.g. fragment 5 in chapter 2
		// uses fragment_5_r2.
		for(int i = 0; i < takedPuzzles.Count; i++)
		{
			((tk2dSprite)puzzlePieces[Convert.ToInt32(takedPuzzles[i].ToString())-1]).gameObject.SetActive(true);
			((tk2dSprite)puzzlePieces[Convert.ToInt32(takedPuzzles[i].ToString())-1]).SetSprite("fragment_" + Convert.ToInt32(takedPuzzles[i].ToString())+"_r"+currentChapter); 
		}

		// New fragments get their sprite and zero alpha but stay inactive until animateNewPieces
		// activates and fades them.
		for(int i = 0; i < newPuzzles.Count; i++)
		{
			((tk2dSprite)puzzlePieces[Convert.ToInt32(newPuzzles[i].ToString())-1]).color = new Color(255,255,255,0);
			((tk2dSprite)puzzlePieces[Convert.ToInt32(newPuzzles[i].ToString())-1]).SetSprite("fragment_" + Convert.ToInt32(newPuzzles[i].ToString())+"_r"+currentChapter); 
			newPieces.Add((tk2dSprite)puzzlePieces[Convert.ToInt32(newPuzzles[i].ToString())-1]);
			// The appear sound fires once per new fragment, all in this same frame.
			SoundsManager.getI().callAction("puzzle_appear");
		}
		
	}

	IEnumerator animateNewPieces(object value)
	{

		ArrayList newPieces = value as ArrayList;

		// i advances only once the current sprite's alpha reaches 1, so pieces fade strictly one
		// after another, each taking about 0.2 seconds at 5 alpha per second. Yielding a float
		// waits one frame.
		for(int i = 0; i < newPieces.Count;)
		{
			((tk2dSprite)newPieces[i]).gameObject.SetActive(true);
			((tk2dSprite)newPieces[i]).color += new Color (0,0,0,5 * Time.deltaTime);
			yield return Time.deltaTime;
			if(((tk2dSprite)newPieces[i]).color.a >= 1)
			{
				i++;
			}
		}

		// No new pieces leaves the loop empty, so a picture with twelve known fragments plays its
		// transition on every visit.
		if(numOfKnown == 12)
		{
			showPuzzleAnimation(true);
		}
	}


	private void showPuzzleAnimation(bool isNew)
	{
		// currentChapter-1 maps chapter 1 to puzzleAnimations[0].
		if(isNew)
		{
			puzzleAnimations[currentChapter-1].gameObject.SetActive(true);
			puzzleAnimations[currentChapter-1].loop = false;
			puzzleAnimations[currentChapter-1].AnimationName = "transition_in_the_picture";
			puzzleAnimations[currentChapter-1].Reset();
			// When the one-shot transition ends, onPuzzleAnimationShowed swaps in the looping
			// "obsession" animation.
			puzzleAnimations[currentChapter-1].state.End += onPuzzleAnimationShowed;
		}
		else
		{
			onPuzzleAnimationShowed(null, 0);
		}
	}

	void onPuzzleAnimationShowed(Spine.AnimationState state = null, int trackIndex = 0)
	{
		puzzleAnimations[currentChapter-1].gameObject.SetActive(true);
		// Removes the End handler that showPuzzleAnimation added, so it runs once per transition.
		puzzleAnimations[currentChapter-1].state.End -= onPuzzleAnimationShowed;
		puzzleAnimations[currentChapter-1].loop = true;
		puzzleAnimations[currentChapter-1].AnimationName = "obsession";
		puzzleAnimations[currentChapter-1].Reset();
	}

	void showSkin()
	{
		Debug.Log("showSkin");
		SoundsManager.getI().callAction ("puzzle_complete");
		skinPanel.SetActive(true);
		dollBodySkin.SetSprite("cover_puzzle"+currentChapter);
		dollHeadSkin.SetSprite("head_puzzle"+currentChapter);
	}

	void onShopBtnClicked()
	{
		UI_Overlay.add(71);
		// Opens the shop filtered by "puzzle" plus the chapter number, then sets its parent's z to
		// -85.
		UI_Shop shop = UI_Shop.add(true,false,null,"puzzle"+currentChapter);
		shop.transform.parent.position += new Vector3(0,0,-55);
		shop.transform.parent.position = new Vector3(shop.transform.parent.position.x,shop.transform.parent.position.y,-85);
		shop.toClose_evnt += closedShop;
		transform.Find("shop_overlay").gameObject.SetActive(true);
	}
	/// <summary>
	/// Undoes onShopBtnClicked by hiding shop_overlay, removing the overlay and unsubscribing.
	/// </summary>
	void closedShop(UI_Shop shop)
	{
		transform.Find("shop_overlay").gameObject.SetActive(false);
		UI_Overlay.remove();
		shop.toClose_evnt -= closedShop;
	}

	/// <summary>
	/// The actual close waits for the restart layer's shown event, which restartLayerShowed
	/// handles.
	/// </summary>
	void onBackBtnClicked()
	{


		if(GameObject.Find("level_template") != null)
		{
			isInOverlay = true;
		}

		restartLayer.onShowed_evnt += this.restartLayerShowed;
		restartLayer.show();

	}

	void restartLayerShowed (RestartLayer layer_in) 
	{
		if (onClose_evnt != null) 
		{
			onClose_evnt (this);
		}

		restartLayer.onShowed_evnt -= this.restartLayerShowed;

		// Inside a level this view is only an overlay, so the layer is hidden and this object
		// destroyed; otherwise the levels menu is loaded.
		if(isInOverlay)
		{
			layer_in.hide();
			Destroy(this.gameObject);
		}
		else
		{
			GlobalScenesManager.instance.toLevelsMenu(this);
		}
	}

}
