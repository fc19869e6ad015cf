/*
 * A flower that eats the hero on contact unless the player taps it away first. On contact it locks
 * out taps, removes the hero's Rigidbody2D and slides the hero horizontally to the flower. It then
 * plays the grab animation, may post a notification and fails the level. A tap while unlocked
 * buries the flower, turns off its collider and posts a notification. After delayAfterTouch the
 * flower reopens, and 0.5 s later idle restores its handlers. isEnterLikeCloud plays an entrance
 * animation once before the idle loop.
 */
using UnityEngine;
using System.Collections;
	
	
	
public class LevelFlowerKiller : LevelObject {
	
	/// <summary>
	/// END and EVENT_TO_SEND both select slot 0 of sendEvents. Hiding always posts it, but eating
	/// posts it only when that slot is enabled.
	/// </summary>
	static int END = 0;
	
	public const int EVENT_TO_SEND = 0;

	public float delayAfterTouch = 5;
	public float delayForLevelFail = 4;
	public bool isEnterLikeCloud;

	
	/// <summary>
	/// True while the hero is being pulled in or while the flower is hidden; hideFlower ignores
	/// taps while it is set.
	/// </summary>
	bool isLocked;

	[HideInInspector]
	public UI_TouchClickZone touchItemUtil;

	ColliderExtension colliderExtension;
	SkeletonAnimation graphix;
	tk2dUIItem touchZone;
	
	BobController bob;
	
	
	
	//LIFECYCLE
	//=========
	
	
	
	public override void configurate() {
		base.configurate();

		touchItemUtil = transform.Find("touch_zone").GetComponent<UI_TouchClickZone>();

		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += hideFlower;
		
		isLocked = false;

		if (isEnterLikeCloud) {
			setState("appearance_in_final", false, true);
			graphix.state.Complete += onEnteredAsCloud;
		}
	}
	
	
	
	//CALLBACKS
	//=========
	
	
	
	private void onColliderEnter(Collider2D collider_in) {
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			isLocked = true;
			touchItemUtil.cursorState = "arrow";
			
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// Without the body, physics no longer moves the hero, so the coroutine alone sets its
			// position.
			Destroy(bob.GetComponent<Rigidbody2D>());
			StartCoroutine("moveBobToFlower");
		}
	}
	
	private IEnumerator moveBobToFlower() {
		// Only x changes; the hero keeps its own y and z.
		Vector3 targetPoint = new Vector3(transform.position.x, bob.transform.position.y, bob.transform.position.z);
		while (true) {
			// The step is Time.deltaTime units, so the speed is 1 unit per second: a hero 2 units
			// away arrives after about 2 s. MoveTowards returns the target exactly once it is
			// within one step, so the equality check ends the loop.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			if (bob.transform.position == targetPoint) {
				break;
			}
			// Any yielded value other than a wait instruction resumes on the next frame.
			yield return Time.deltaTime;
		}
		eatBob();
	}
	
	private void eatBob() {
		if (bob.isFlipped) {
			// Deactivating around the flip change follows the same pattern as setState.
			graphix.gameObject.SetActive(false);
			graphix.skeleton.flipX = true;
			graphix.gameObject.SetActive(true);
		}
        PlaySound("Flower_Eat");
		setState("grabbed_bob", false);

        if (levelItem.sendEventsEnable[EVENT_TO_SEND]) {
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_TO_SEND], this);
        }

		Invoke("removeBob", 0.01f);
	}
	
	private void removeBob() {
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}
	
	private void hideFlower() {
		// A flower that is pulling the hero in takes no tap.
		if (isLocked) return;
		isLocked = true;
		touchItemUtil.cursorState = "arrow";
		
		// Both handlers stay detached while the flower is hidden, and idle attaches them again, so
		// each subscription is added once per cycle.
		touchZone.OnDown -= hideFlower;
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		
		colliderExtension.gameObject.SetActive(false);

		NotificationCenter.getI.postNotification(levelItem.sendEvents[END], this);
        PlaySound("Flower_Hide");
        setState("buries", false);
		
		// A tap at t reopens the flower at t+delayAfterTouch (t+5 by default), and it accepts taps
		// again at t+5.5.
		Invoke("showFlower", delayAfterTouch);
	}
	
	private void showFlower() {
		PlaySound("Flower_Open");
		setState("torn", false);
		
		Invoke("idle", 0.5f);
		
		// The hand cursor shows during "torn", although taps stay locked until idle runs.
		touchItemUtil.cursorState = "hand";
	}
	
	private void idle() {
		isLocked = false;
		
		touchZone.OnDown += hideFlower;
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.gameObject.SetActive(true);
		
		setState("statics", true);
	}
	
	//ANIM
	//====

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		// Same restart logic as the fish: it skips an unchanged name unless isHard, and keeps
		// flipX across Reset.
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		graphix.gameObject.SetActive(false);
		checkSkin();
		bool lastFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = lastFlip;
		graphix.gameObject.SetActive(true);
	}

	private void checkSkin() {
		if (Game.getI.currentSkin == "default") {
			graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		} else if (Game.getI.currentSkin == "easy") {
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		} else {
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}
	
	

	/// <summary>
	/// Detaches itself so the entrance runs once, then loops the idle animation.
	/// </summary>
	private void onEnteredAsCloud(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= onEnteredAsCloud;
		setState("statics", true);
	}





	//EDITOR INTERFACE
	//================


	public float getDelayForLevelFail() {
		return delayForLevelFail;
	}
	
	public void setDelayForLevelFail(float value) {
		delayForLevelFail = value;
	}
}
