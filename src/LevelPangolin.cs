/*
 * Runs one of a pair of bush lizards that take turns: tapping the visible one makes it hide and, a
 * second later, its partner emerge, while Bob touching a visible one is pulled in and eaten, which
 * fails the level. The object named pangolin_first links itself and pangolin_second to each other
 * in configurate and passes its fail delay on. Touch and collider handlers are attached in idle
 * and detached in hide, so only the showing lizard reacts. Animation changes go through setState,
 * which also applies the current game skin to the skeleton slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class LevelPangolin : LevelObject, ILevelEnemy{

	/// <summary>
	/// Indexes into levelItem.sendEvents and sendEventsEnable for the notifications this object
	/// posts.
	/// </summary>
	public const int EVENT_IS_PRESSED = 0;
	public const int EVENT_IS_BOB_DEAD = 1;

	[HideInInspector]
	public LevelPangolin connectedPlace;
	[HideInInspector]
	public UI_TouchClickZone touchItemUtil;

	private ColliderExtension colliderExtension;

	private SkeletonAnimation graphix;
	private tk2dUIItem touchZone;

	private BobController bob;

	private bool isLocked = false;
	public bool isActive = true;
	private int count=0;

	public bool IsEventActive = false;

	public float delayForLevelFail = 4f;

	public override void configurate () {
		base.configurate (); 
		count = 0;

		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();

		graphix 				= transform.Find("graphics").GetComponent<SkeletonAnimation>();

		touchZone				= transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchItemUtil 			= touchZone.GetComponent<UI_TouchClickZone>();

		// Only the first of the pair does the linking, setting connectedPlace in both directions,
		// and the second's delayForLevelFail is overwritten with the first's.
		if(name == "pangolin_first"){
			connectedPlace		= transform.parent.Find("pangolin_second").GetComponent<LevelPangolin>();
			connectedPlace.connectedPlace	= this;
			connectedPlace.delayForLevelFail	= delayForLevelFail;
		}

		// A lizard configured inactive starts hidden in the bushes with its touch handler removed
		// and its collider handler not attached, waiting for its partner's hide to call show.
		if(isActive) {
			idle();
		}else{
			isLocked = true;
			touchItemUtil.cursorState = "arrow";
			touchZone.OnDown -= hide;
			setState("in_the_bushes", false, false);
			isActive = false;
		}
	}

	private void onColliderEnter(Collider2D collider_in){
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob"){
			isLocked = true;
			touchItemUtil.cursorState = "arrow";
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// Removing Bob's Rigidbody2D keeps physics from moving him while the coroutine sets
			// his transform directly.
			Destroy(bob.GetComponent<Rigidbody2D>());
			StartCoroutine("moveBob");
		}
	}
	private IEnumerator moveBob(){
		var targetPoint = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
		while(true){
			// Moves 1.5 units per second toward the lizard's x and y while keeping Bob's z. From 3
			// units away he arrives after 2 seconds, and the check below fires about 0.67 seconds
			// earlier, once he is within 1 unit.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime*150/100);
			float distance = Vector2.Distance(targetPoint, bob.transform.position);
			// IsEventActive makes the BOB_DEAD notification go out once, and nothing here clears
			// it.
			if(!IsEventActive && distance < 1){
				IsEventActive = true;
				if (levelItem.sendEventsEnable[EVENT_IS_BOB_DEAD]){
					NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_BOB_DEAD], this);
				}
			}
			// MoveTowards lands exactly on the target once the remaining distance fits in one
			// step, so this equality ends the loop.
			if(bob.transform.position == targetPoint) {break;}
			yield return Time.deltaTime;
		}
		PlaySound("Lizard_CatchingBob");
		eatBob();
	}
	private void eatBob(){
		// Mirrors the lizard to match a flipped Bob, using the same off, flip, on sequence that
		// setState uses.
		if(bob.isFlipped){
			graphix.gameObject.SetActive(false);
			graphix.skeleton.flipX = true;
			graphix.gameObject.SetActive(true);
		}
		setState("grabbed_bob", false, false);
		count ++;
		// Only the first catch since configurate counts toward the achievement and fails the
		// level; later catches only play the grab animation.
		if(count == 1){
            AchievementsManager.instance.CounterToAchievements("Lizzard_10_Times");
			Invoke("removeBob", 0.01f);
		}
	}
	private void removeBob(){
		// Passes the fail delay to Bob before he is deactivated.
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}
	private void hide(){
		isLocked = true;
		touchItemUtil.cursorState = "arrow";
		touchZone.OnDown -= hide;
		colliderExtension.onColliderEnter_evnt -=onColliderEnter;
		colliderExtension.gameObject.SetActive(false);
		setState("disappears_into_the_bushes", false, false);
		isActive = false;
		PlaySound("Lizard_Hiding");
		// The partner emerges one second after this one starts hiding.
		Invoke("showConnected", 1f);
		if (levelItem.sendEventsEnable[EVENT_IS_PRESSED]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
		}
	}
	private void show(){
		isActive = true;
		touchItemUtil.cursorState = "hand";
		setState("emerges_from_the_bushes", false, false);
		PlaySound("Lizard_Appearing_Voice");
		PlaySound("Lizard_Appearing_Bush");
		// Handlers are reattached only after the half-second emerge delay, so touches and Bob
		// contact during that time are ignored.
		Invoke("idle", 0.5f);
	}
	private void showConnected(){
		connectedPlace.show();
	}
	private void idle(){
		isLocked = false;
		touchZone.OnDown += hide;
		colliderExtension.onColliderEnter_evnt +=onColliderEnter;
		colliderExtension.gameObject.SetActive(true);
		setState("statics");
	}
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false){
		// Skips restarting an animation that is already set unless isHard is true. The object is
		// disabled during the change, and the current flipX is carried across Reset.
		if(graphix.AnimationName == name_in && !isHard) {return;}
		graphix.gameObject.SetActive(false);
		checkSkin();
		var flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
	}

	private void checkSkin(){
		// The default and easy skins share the easy cover. Any other skin name is appended to the
		// head and cover paths, so a skin named red selects head_red and cover_red.
		if (Game.getI.currentSkin == "default") {
			graphix.skeleton.Data.FindSlot ("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot ("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			return;
		} 

		if (Game.getI.currentSkin == "easy") {
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			return;
		}
		graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
		graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
	}

	public float getDelayForLevelFail(){
		return delayForLevelFail;
	}
	public void setDelayForLevelFail(float value){
		delayForLevelFail = value;
	}
}
