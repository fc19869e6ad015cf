/*
 * Drives a pirate character in one of two set-ups chosen by Type. As pirate_level it greets Bob
 * when he enters the scene's Trigger. It then answers the "falling_shovel" and "digging_hole2"
 * notifications with two one-shot dig animations, each ending in a looping idle and each removing
 * one blocking collider. As pirate_on_boat it pushes itself left every frame until its own boat
 * reaches end_trigger, then plays the ashore animation. Spine events from the skeleton play
 * sounds, post "pirateOnButton" and unlock an achievement.
 */
using UnityEngine;
using Spine.Unity;
using System;
using Spine;

public class LevelPirate : LevelObject{

	public enum TypePirate {
		pirate_level,
		pirate_on_boat
	}
	public TypePirate Type;
	private SkeletonAnimation graphix;
	private SkeletonAnimation babl;
	private GameObject collider1;
	private GameObject collider2;
	private bool isShowel;
	private LevelTrigger trigger;
	private bool showbabl;
	private bool isMoving = true;
	public override void configurate() {
		base.configurate();
		


		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		// Only pirate_level looks up the colliders, the speech bubble and Trigger; for
		// pirate_on_boat these fields stay null, and the level-only handlers depend on them.
		if(Type == TypePirate.pirate_level) {
			collider1 = transform.Find("colliders").transform.Find("collider1").gameObject;
			collider2 = transform.Find("colliders").transform.Find("collider2").gameObject;
			babl = transform.Find("babl").GetComponent<SkeletonAnimation>();
			trigger = GameObject.Find("Trigger").GetComponent<LevelTrigger>();
			trigger.onColliderEnter_evnt += onTrigger;

			graphix.state.Event += onEventPirate;
		} else if(this.Type == TypePirate.pirate_on_boat) {
			trigger = GameObject.Find("end_trigger").GetComponent<LevelTrigger>();
			trigger.onColliderEnter_evnt += onEndTrigger;
			isMoving = true;
		}
	}

	public override void addEventsToNotificationCenter () {
		base.addEventsToNotificationCenter ();

		if(Type == TypePirate.pirate_level) {
			NotificationCenter.getI.addCallback("falling_shovel", falling_shovel);
			NotificationCenter.getI.addCallback("digging_hole2", digging_hole2);
		} else if(this.Type == TypePirate.pirate_on_boat) {

		}
	}

	protected override void removeEventsFromNotificationCenter () {
		base.removeEventsFromNotificationCenter ();

		if(Type == TypePirate.pirate_level) {
			NotificationCenter.getI.removeCallback("falling_shovel", falling_shovel);
			NotificationCenter.getI.removeCallback("digging_hole2", digging_hole2);
		} else if(this.Type == TypePirate.pirate_on_boat) {

		}
	}

	private void Update() {
		if(isMoving == true && Type == TypePirate.pirate_on_boat) {
			// The velocity is overwritten each frame, so the boat keeps a steady 0.8 units per
			// second to the left with no vertical motion until isMoving turns false.
			transform.GetComponent<Rigidbody2D>().velocity = new Vector2(-0.8f,0);
		}
	}

	private void falling_shovel(UnityEngine.Object sender_in) {
		Destroy(GameObject.Find("snail_shovel"));
		// Once this is set, onTrigger ignores Bob, so the greeting bubble cannot appear after
		// digging has begun.
		this.isShowel = true;
		changeState("pirate_1_digs_a_hole", false);
		graphix.state.Event += onEventPirate;
		graphix.state.Complete += completeDigs1;
	}

	private void completeDigs1(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= completeDigs1;
		changeState("pirate_1_statics2");
		graphix.state.Event += onEventPirate;
		// The path blocked by collider1 opens only after the first dig animation has finished, not
		// when the shovel falls.
		Destroy(collider1);
		this.collider1 = null;
	}

	private void digging_hole2(UnityEngine.Object sender_in) {
		Destroy(this.collider2);
		this.collider2 = null;
		// collider2 is removed at once, while the second dig animation starts 0.3 seconds later
		// through delayAnim.
		Invoke("delayAnim", 0.3f);
	}

	private void delayAnim() {
		changeState("pirate_1_digs_a_hole2", false);
		graphix.state.Event += onEventPirate;
		graphix.state.Complete += completeDigs2;
	}
	
	private void completeDigs2(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= completeDigs2;
		changeState("pirate_final_statics");
		graphix.state.Event += onEventPirate;
	}

	private void onEventPirate(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		 if(e.Data.Name == "on_btn") {
			// The handler detaches on on_btn, so later events from this animation state are
			// ignored until it is attached again.
			graphix.state.Event -= onEventPirate;

			NotificationCenter.getI.postNotification("pirateOnButton", this);
			PlaySound("ButtonGround_On");
		}

		if(e.Data.Name == "snd_1") {
			PlaySound("shovel_drop");
		}

		if(e.Data.Name == "snd_2") {
			PlaySound("pirate_dig");
		}

		if(e.Data.Name == "snd_3") {
			PlaySound("pirate_chest");

			AchievementsManager.instance.achievementUnlocked("PLACEHOLDER_ACHIEVEMENT_ID_1", 100.0f);
		}	
	}

	private void onTrigger(Collider2D collider_in) {
		if(isShowel)
			return;

		if(collider_in.transform.parent.name == "bob") {
			PlaySound("pirate_hi");
			trigger.onColliderEnter_evnt -= onTrigger;
			babl.gameObject.SetActive(true);
		}
	}


	private void onEndTrigger(Collider2D collider_in) {

		// The entering collider's grandparent must have this object's name, so only this pirate's
		// own boat stops it at end_trigger.
		if(collider_in.transform.parent.gameObject.transform.parent.gameObject.name == gameObject.name) {
			trigger.onColliderEnter_evnt -= onEndTrigger;
			isMoving = false;
			changeState("pirate_boat_ashore", false);
		
			PlaySound("pirate_boat");
			PlaySound("pirate_hi");
			graphix.state.Event += onEventPirate;
			graphix.state.Complete += endAshore;
		}
	}

	private void endAshore(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= endAshore;
		changeState("pirate_boat_final_statics");
	}

	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false) {

		// A restart is skipped when the requested animation is already playing, unless isHard
		// forces it. For example, calling changeState("pirate_1_statics2") while it loops does
		// nothing.
		if(graphix.AnimationName == name_in && !isHard)
			return;

		graphix.gameObject.SetActive(false);
		
		
		// Reset rebuilds the skeleton and its animation state, so the horizontal flip is saved
		// here and written back afterwards; Spine handlers must be attached again after each call.
		bool prevFlip = graphix.skeleton.flipX;
		
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		
		graphix.skeleton.flipX = prevFlip;
		
		graphix.gameObject.SetActive(true);
		
	}
}
