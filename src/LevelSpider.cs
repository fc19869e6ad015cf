/*
 * Runs a spider that catches the hero when he touches it, unless it is toxic or has already caught
 * him. A coroutine slides him sideways under the spider, then the grab animation plays, the hero
 * is removed 0.2 seconds later and the level fails. When the grab finishes, afterEatingBob loops
 * the bobs animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class LevelSpider : LevelObject, ILevelEnemy
{
	[HideInInspector]
	public SkeletonAnimation graphix;

	[HideInInspector]
	public SkeletonAnimation frontGraphix;

	/// <summary>
	/// A toxic spider never catches the hero.
	/// </summary>
	public bool isToxic;

	private ColliderExtension colliderExtension;
	
	private BobController bob;

	/// <summary>
	/// Set on the first catch; later contacts are ignored while it stays true.
	/// </summary>
	[HideInInspector]
	public bool isLocked;

	public float delayForLevelFail = 4f;
	
	//------------------------------------------------
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		frontGraphix = transform.Find("front_graphics").GetComponent<SkeletonAnimation>();

		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
	}
	
	//------------------------------------------------
	private void onColliderEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" && !isLocked && !isToxic)
		{
			isLocked = true;
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// The hero's body is removed so physics does not act on him while he is moved.
			Destroy(bob.GetComponent<Rigidbody2D>());
			StartCoroutine("moveBob");
		}
	}
	
	private IEnumerator moveBob()
	{
		// Only x changes: the hero keeps his own y and z and slides level to the spider.
		var targetPoint = new Vector3(transform.position.x, bob.transform.position.y, bob.transform.position.z);
		
		while(true)
		{
			// Moves at most Time.deltaTime units a frame, about one unit a second; MoveTowards
			// lands exactly on the target, ending the loop.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			
			if(bob.transform.position == targetPoint)
				break;
			
			yield return Time.deltaTime;
		}

		PlaySound("Spider_EatingBob");

		// The spider takes the facing of the hero's animation before grabbing.
		graphix.skeleton.flipX = bob.bob.skeleton.flipX;

		// isHard restarts the grab even if grabbed_bob is already the current animation.
		setState("grabbed_bob", false, true);

		graphix.state.Complete += afterEatingBob;

		Invoke("removeBob", 0.2f);
	}

	private void removeBob()
	{
		PlaySound("Spider_GettingBobDownInWeb");
		
		bob.levelFailed(delayForLevelFail);
		
		bob.gameObject.SetActive(false);
	}

	private void afterEatingBob(AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribed first so the looping bobs animation does not call this again.
		graphix.state.Complete -= afterEatingBob;

		setState("bobs");
	}

	//------------------------------------------------
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if(graphix.AnimationName == name_in && !isHard)
			return;
		
		graphix.gameObject.SetActive(false);
		
		checkSkin();
		
		bool flipx = graphix.skeleton.flipX;
		
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		
		graphix.skeleton.flipX = flipx;
		
		graphix.gameObject.SetActive(true);
	}
	
	private void checkSkin()
	{
		if(Game.getI.currentSkin == "default")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		if(Game.getI.currentSkin == "easy")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}
	
	//============================================================================
	public float getDelayForLevelFail()
	{
		return delayForLevelFail;
	}
	
	//------------------------------------------------
	public void setDelayForLevelFail(float value)
	{
		delayForLevelFail = value;
	}
}
