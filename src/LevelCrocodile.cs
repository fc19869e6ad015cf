/*
 * An enemy crocodile that Bob can walk across. While his sensor is over it, Bob plays a
 * walking-on-crocodile animation and is blocked; if he is still there after bobTime seconds, the
 * crocodile drags him to its X and fails the level. When Bob leaves, the pending catch is
 * cancelled and the crocodile clicks its teeth, then returns to its static animation.
 * bob.numOfCrocodiles is shared by every crocodile Bob touches, and Bob is released and restarted
 * only when that count drops to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class LevelCrocodile : LevelObject, ILevelEnemy
{
	/// <summary>
	/// Seconds Bob may stay on this crocodile before eatBob runs.
	/// </summary>
	public float bobTime = 5.0f;
	public float delayForLevelFail = 4.0f;

	private SkeletonAnimation graphix;
	private ColliderExtension colliderExtension;
	private bool isLocked;
	private BobController bob;

	//--------------------------------------------------------------
	public override void configurate()
	{
		base.configurate();
		
		graphix      = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		// находим коллизию датчика в дочернем объекте и назначим событие при срабатывании
		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.onColliderExit_evnt  += onColliderExit;
	}
	
	//--------------------------------------------------------------
	private void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			PlaySound("Crocodile_BobIsGoingOnHim");

			bob = collider_in.transform.parent.GetComponent<BobController>();
			// The count is kept on Bob rather than here, so overlapping crocodiles can tell when
			// he has left the last one.
			bob.numOfCrocodiles++;

			bob.bob.AnimationName = "goes_on_crocodiles";
			bob.changeIsBlocked(true);
			graphix.AnimationName = "bob_on_a_crocodile";

			Invoke("eatBob", bobTime);
		}
	}
	
	//---------------------------------------------------------------
	private void onColliderExit(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			// Tested before the decrement, so this sound plays only when Bob leaves with a count
			// of 1, that is, from his last crocodile.
			if (bob.numOfCrocodiles == 1) {
				PlaySound("Enemies");
			}

			bob.numOfCrocodiles--;

			PlaySound("WaterSplash");

			// Cancels only this crocodile's pending catch.
			CancelInvoke("eatBob");
			// The teeth click 0.2 seconds later, and idle restores the static animation one second
			// after that.
			Invoke("clickTeeth", 0.2f);

			// Bob is released only once no crocodile still holds him.
			if (bob.numOfCrocodiles == 0)
			{
				PlaySound("crocodile_stop");
				bob.go();
				bob.changeIsBlocked(false);
			}	
		}
	}
	
	//------------------------------------------------------------
	private void clickTeeth()
	{
		setState("click_teeth", false, false);
		Invoke("idle", 1f);
	}

	//-------------------------------------------------------------
	private void idle()
	{
		setState("statics");
	}
	
	//------------------------------------------------------------
	private void eatBob()
	{
		PlaySound("crocodile_stop");
		PlaySound("Crocodile_CatchingBob");
		// Stops this crocodile from starting another catch; the exit handler stays subscribed.
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		StartCoroutine("moveBob");
	}

	//------------------------------------------------------------
	private IEnumerator moveBob()
	{
		setState("grabbed_bob", false, false);

		// Moves Bob to the crocodile's X and 0.2 above his current Y, at 5 units per second.
		Vector3 targetPoint = new Vector3(
			transform.position.x,
			bob.transform.position.y + 0.2f,
			bob.transform.position.z
		);

		while(true)
		{
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime * 5);
			if (bob.transform.position == targetPoint)
			{
				break;
			}

			yield return Time.deltaTime;
		}

		// removeBob fails the level and hides Bob 0.15 seconds after he reaches the target.
		Invoke("removeBob", 0.15f);
	}
	
	//---------------------------------------------------------------
	private void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}
	
	//--------------------------------------------------------------
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard)
		{
			return;
		}

		graphix.gameObject.SetActive(false);
		checkSkin();

		bool graphixFlip = graphix.skeleton.flipX;

		graphix.loop       			= isLoop_in;
		graphix.AnimationName       = name_in;
		graphix.Reset();

		graphix.skeleton.flipX 		= graphixFlip;

		graphix.gameObject.SetActive(true);
	}

	//--------------------------------------------------------------
	private void checkSkin()
	{
		if (Game.getI.currentSkin == "default") {
			graphix.skeleton.Data.FindSlot("head").AttachmentName      = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName     = "parts/bob/skin/cover/cover_easy";
		} else if (Game.getI.currentSkin == "easy") {
			graphix.skeleton.Data.FindSlot("head").AttachmentName      = "parts/bob/skin/head/head_easy_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName     = "parts/bob/skin/cover/cover_easy";
		} else {
			graphix.skeleton.Data.FindSlot("head").AttachmentName      = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName     = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}
		
	public float getDelayForLevelFail() {
		return delayForLevelFail;
	}

	public void setDelayForLevelFail(float value) {
		delayForLevelFail = value;
	}
} // end LevelCrocodile
