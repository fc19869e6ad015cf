/*
 * Runs a pit that catches the hero: on his first contact it drags him to the pit's centre, plays
 * him falling in and fails the level. When the fall animation completes, eatBob switches to the
 * grab animation, with a front layer drawn over it. setState and checkSkin swap animations and
 * skins as in the skeleton enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class LevelSnake : LevelObject, ILevelEnemy
{
	[HideInInspector]
	public SkeletonAnimation graphix;

	[HideInInspector]
	private SkeletonAnimation frontGraphix;

	private ColliderExtension colliderExtension;
	
	private BobController bob;

	public float delayForLevelFail = 4f;
	
	//------------------------------------------------
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		frontGraphix = transform.Find("front").GetComponent<SkeletonAnimation>();

		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
	}

	//------------------------------------------------
	private void onColliderEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			// The pit takes the hero once: a second contact starts no second pull.
			colliderExtension.onColliderEnter_evnt -= onColliderEnter;
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// The hero's body is removed so physics does not act on him while the coroutine moves
			// him.
			Destroy(bob.GetComponent<Rigidbody2D>());
			StartCoroutine("moveBob");
		}
	}

	private IEnumerator moveBob()
	{
		// The target is the pit's x and y, with the hero's own z kept so his draw depth does not
		// change.
		var targetPoint = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
		
		while(true)
		{
			// The step is Time.deltaTime units per frame, about one unit a second, so a hero 3
			// units away arrives in about 3 seconds.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			
			if(bob.transform.position == targetPoint)
				break;
			
			// Resumes next frame; MoveTowards lands exactly on the target, so the equality check
			// ends the loop.
			yield return Time.deltaTime;
		}

		bobFalls();
	}

	private void bobFalls()
	{
		// The pit faces the same way as the hero's own animation.
		if(bob.transform.Find("bob_skeleton_animation").GetComponent<SkeletonAnimation>().skeleton.flipX)
			graphix.skeleton.flipX = true;

		PlaySound("Snake_InThePit");

		setState("Bobo_falls_into_a_pit", false);

		// The hero is hidden and the fail started at once, while the pit animation plays.
		removeBob();

		graphix.state.Complete += eatBob;
	}

	private void eatBob(AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribed first so the grab animation's own completion does not restart this.
		graphix.state.Complete -= eatBob;

		setState("grabbed_bob", false);

		frontGraphix.AnimationName = "grabbed_bob_topsheet";
	}

	private void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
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
