/*
 * An enemy crab that catches Bob when his sensor enters the crab's trigger, and that the player
 * can send underground by tapping it. A catch drags Bob horizontally to the crab and plays the
 * grab animation; removeBob then reports a level failure and hides him. A tap buries the crab and
 * unhooks both the tap and the trigger; after delayAfterTouch, showCrab and then idle restore
 * them. isLocked stops a tap and a catch from both going ahead. The back skeleton changes
 * animation through setState, which re-applies the skin attachments, while the front overlay is
 * set directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class LevelCrab : LevelObject, ILevelEnemy
{
	/// <summary>
	/// Indices into levelItem.sendEvents and sendEventsEnable.
	/// </summary>
	public const int EVENT_IS_PRESSED				= 0;
	public const int EVENT_TO_EAT					= 1;
	
	[HideInInspector] public SkeletonAnimation frontGraphix;
	[HideInInspector] public tk2dSprite frontGround;
	[HideInInspector] public UI_TouchClickZone touchItemUtil;

	private ColliderExtension colliderExtension;

	/// <summary>
	/// Seconds the crab stays buried after a tap before showCrab runs.
	/// </summary>
	public float delayAfterTouch = 5.0f;
	/// <summary>
	/// Passed to BobController.levelFailed when Bob is removed, and exposed through the ILevelEnemy
	/// getter and setter.
	/// </summary>
	public float delayForLevelFail = 4.0f;

	private SkeletonAnimation graphix;
	private tk2dUIItem touchZone;
	private BobController bob;
	/// <summary>
	/// True while the crab is buried, re-emerging or holding Bob. hideCrab ignores taps while it is
	/// set.
	/// </summary>
	private bool isLocked;

	/// <summary>
	/// Number of catches made by this crab. The achievement counter and removeBob are triggered
	/// only when it equals 1.
	/// </summary>
	private int count;
	//---------------------------------------------------------------
	public override void configurate()
	{
		base.configurate();

		// находим скелетанимацию в дочернем объекте
		touchItemUtil = transform.Find("touch_zone").GetComponent<UI_TouchClickZone>();
		frontGraphix = transform.Find("graphics_front").GetComponent<SkeletonAnimation>();
		frontGround  = transform.Find("front_ground").GetComponent<tk2dSprite>();

		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;

		graphix      = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		touchZone    = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		// hideCrab removes this handler and idle adds it back, so each bury cycle leaves exactly
		// one subscription.
		touchZone.OnDown += hideCrab;

		isLocked     = false;
	}
	
	//---------------------------------------------------------------
	private void onColliderEnter(Collider2D collider_in)
	{
		// Only a child named sensor whose parent is named bob triggers a catch.
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			// Locks out hideCrab, so a tap after the catch cannot bury the crab.
			isLocked = true;
			touchItemUtil.cursorState = "arrow";

			bob      = collider_in.transform.parent.GetComponent<BobController>();

			// Removing Bob's Rigidbody2D stops physics from moving him while the coroutine drags
			// him.
			Destroy(bob.GetComponent<Rigidbody2D>());

			StartCoroutine("moveBobToCrab");
		}
	}

	//--------------------------------------------------------------
	private void onColliderExit(Collider2D collider_in)
	{
	}

	//--------------------------------------------------------------
	private IEnumerator moveBobToCrab()
	{
		// Only X changes: Bob slides to the crab's X at 1 unit per second and keeps his own Y and
		// Z. A gap of 0.5 units takes about half a second.
		Vector3 targetPoint = new Vector3(
			transform.position.x,
			bob.transform.position.y,
			bob.transform.position.z
		);

		if (levelItem.sendEventsEnable[EVENT_TO_EAT])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_TO_EAT], this);
		}

		while(true)
		{
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			// The arrival check comes before the yield, so eatBob runs in the same frame Bob
			// reaches the target.
			if (bob.transform.position == targetPoint)
			{
				break;
			}

			yield return Time.deltaTime;
		}

		eatBob();
	}

	//---------------------------------------------------------------
	private void eatBob()
	{
		// Flips the crab's skeleton to match a flipped Bob, toggling the object off and on around
		// the change.
		if (bob.isFlipped)
		{
			graphix.gameObject.SetActive(false);
			graphix.skeleton.flipX = true;
			graphix.gameObject.SetActive(true);
		}

		PlaySound("Crab_CatchBob");

		// Non-looping, and skipped if grabbed_bob is already the current animation.
		setState("grabbed_bob", false, false);

		count++;

		if  (count == 1)
		{
			AchievementsManager.instance.CounterToAchievements("Crab_10_Times");
			// The short delay lets the grab animation start before Bob is failed and hidden.
			Invoke("removeBob", 0.01f);
		}

		frontGraphix.loop = false;
		frontGraphix.AnimationName = "grabbed_bob_topsheet";
	}

	//---------------------------------------------------------------
	private void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}

	//--------------------------------------------------------------
	private void hideCrab()
	{
		if (isLocked) {
			return;
		}

		PlaySound("Crab_Hide");

		isLocked = true;
		touchItemUtil.cursorState = "arrow";

		touchZone.OnDown -= hideCrab;
		// The trigger is both unhooked and deactivated, so Bob cannot be caught while the crab is
		// buried.
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		colliderExtension.gameObject.SetActive(false);

		setState("buries", false, false);

		frontGraphix.loop = false;
		frontGraphix.AnimationName = "buries_topsheet";

		Invoke("showCrab", delayAfterTouch);

		if (levelItem.sendEventsEnable[EVENT_IS_PRESSED])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
		}
	}
	
	//--------------------------------------------------------------
	private void showCrab()
	{
		PlaySound("Crab_Show");

		setState("torn", false, false);
		frontGraphix.AnimationName = "torn_topsheet";

		// isLocked stays true until idle runs 0.5 seconds later and re-arms the tap and the
		// trigger.
		Invoke("idle", 0.5f);

		touchItemUtil.cursorState = "hand";
	}

	//-------------------------------------------------------------
	private void idle()
	{
		isLocked = false;

		touchZone.OnDown += hideCrab;
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.gameObject.SetActive(true);

		setState("statics", true, false);

		frontGraphix.loop = true;
		frontGraphix.AnimationName = "acti_is_som_stat_topsheet";
	}
	
	//--------------------------------------------------------------
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// Does nothing when the same animation is already set, unless isHard forces a restart.
		if (graphix.AnimationName == name_in && !isHard)
		{
			return;
		}

		// The object is disabled while the skin, loop flag and animation change. flipX is saved
		// before Reset and restored after it, so the facing survives the reset.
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
		// Writes attachment names into the skeleton data's slots. default clears the head and uses
		// the easy cover, easy uses the easy head and cover, and any other skin S maps to head_S
		// and cover_S.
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

} // end LevelCrab
