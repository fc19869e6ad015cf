/*
 * Builds the level-complete screen in Start. It reads the earned star count from LevelParams and
 * reveals that many star animations, one every half second. It also sets Bob's animation and skin
 * attachments, shows the collected puzzle fragment if any, and wires two buttons that open
 * external pages.
 */
using System;
using UnityEngine;

public class UI_LevelComplete : MonoBehaviour
{
	private SkeletonAnimation bob;
	private int numOfStars;
	private GameObject puzzle;
	private int animateStarsCounter;
	private tk2dUIItem twitterButton;
	private tk2dUIItem facebookButton;

	/// <summary>
	/// Filled in Start from the children star_1 to star_3, so index i holds star_(i+1).
	/// </summary>
	private SkeletonAnimation[] stars = new SkeletonAnimation[3];

	private void Start()
	{
		bob = transform.Find("ui_bob").GetComponent<SkeletonAnimation>();
		numOfStars = LevelParams.getInstance().getNumOfStars();
		puzzle = transform.Find("puzzle").gameObject;
		for (int i = 0; i < 3; i++)
		{
			stars[i] = transform.Find("star_" + (i + 1)).GetComponent<SkeletonAnimation>();
			stars[i].gameObject.SetActive(false);
		}
		// With zero stars animateStar never runs, and all three stars stay hidden.
		if (numOfStars != 0)
		{
			animateStar();
		}
		bobAnimation();
		checkPuzzle();
		twitterButton = transform.Find("twitter_button").GetComponent<tk2dUIItem>();
		twitterButton.OnUp += onTwitterClick;
		facebookButton = transform.Find("facebook_button").GetComponent<tk2dUIItem>();
		facebookButton.OnUp += onFacebookClick;
	}

	/// <summary>
	/// Shows the next star and schedules itself with Invoke until the counter reaches numOfStars.
	/// With 2 stars, star_1 shows now and star_2 shows 0.5 s later.
	/// </summary>
	private void animateStar()
	{
		stars[animateStarsCounter].gameObject.SetActive(true);
		animateStarsCounter++;
		if (animateStarsCounter < numOfStars)
		{
			Invoke("animateStar", 0.5f);
		}
	}

	private void bobAnimation()
	{
		// The animation index is the star count plus one, so 0 stars gives bob_for_PLC_1 and 3
		// stars gives bob_for_PLC_4.
		bob.AnimationName = "bob_for_PLC_" + (numOfStars + 1);
		// The default skin has no head attachment and uses the easy cover. Other skins map to
		// head_ and cover_ plus the skin name, and Reset applies the change.
		if (Game.getI.currentSkin == "default")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (Game.getI.currentSkin == "easy")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
		bob.Reset();
	}

	private void checkPuzzle()
	{
		// A puzzle taken on an earlier play stays hidden even if it was collected again.
		if (LevelParams.getInstance().isPuzzleWasTakedBefore)
		{
			puzzle.gameObject.SetActive(false);
			return;
		}
		bool isPuzzleCollected = LevelParams.getInstance().getIsPuzzleCollected();
		puzzle.gameObject.SetActive(isPuzzleCollected);
		if (isPuzzleCollected)
		{
			// The sprite name combines the puzzle number and chapter: puzzle 3 in chapter 2 gives
			// fragment_3_r2.
			puzzle.transform.Find("puzzle_img").GetComponent<tk2dSprite>().SetSprite("fragment_" + LevelParams.getInstance().numOfPuzzle + "_r" + Game.getI.currentChapter);
		}
	}

	private void onTwitterClick()
	{
		Application.OpenURL("http://www.twitter.com/example_game");
	}

	private void onFacebookClick()
	{
		Application.OpenURL("https://www.facebook.com/ExampleGame");
	}
}
