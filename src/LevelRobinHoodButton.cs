/*
 * Plays a Robin Hood character that starts in a looping idle. Pressing the ButtonBag physics
 * button destroys the bag and plays a one-shot catching animation, which is followed by a second
 * looping idle. A collider parented to robin_hood3(Clone) entering robin_hood_trigger starts the
 * shot animation. Spine events from these animations post "open_under_bob_door" and play sounds.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class LevelRobinHoodButton : LevelObject {
	private SkeletonAnimation graphix;

	private LevelPhysicsButton button;
	private LevelTrigger trigger;


	public override void configurate() {
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();


		button = GameObject.Find("ButtonBag").GetComponent<LevelPhysicsButton>();
		button.onPressed_evnt += onPressedButtonBag;

		trigger = GameObject.Find("robin_hood_trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTrigger;

		

		changeState("RobinHood3_statics");

	}

	private void onPressedButtonBag(LevelPhysicsButton button_in) {
		// Unsubscribing at once limits the catch sequence to the first press.
		button.onPressed_evnt -= onPressedButtonBag;

		Destroy(GameObject.Find("bag"));

		changeState("RobinHood3_catching_bag", false);
		// The handlers are attached after changeState because its Reset builds a new animation
		// state.
		graphix.state.Event += graphicsEvent;
		graphix.state.Complete += completeCatched;
		
	}

	private void completeCatched(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= completeCatched;

		changeState("RobinHood3_statics2");

	}

	private void onTrigger(UnityEngine.Collider2D collider_in) {

		if(collider_in.transform.parent.name == "robin_hood3(Clone)") {
			trigger.onColliderEnter_evnt -= onTrigger;

			changeState("RobinHood3_shot", false);
			graphix.state.Event += graphicsEvent;
		}
	}


	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		Debug.Log(e.Data.Name);

		if(e.Data.Name == "button_is_turned_on") {
			// The door-opening notification is tied to the button_is_turned_on event of the
			// animation, not to when the shot animation starts.
			NotificationCenter.getI.postNotification("open_under_bob_door", this);
		} else if(e.Data.Name == "snd_4") {
			PlaySound("money_drop");
			PlaySound("hamster_laughs");
		} else if(e.Data.Name == "snd_3") {
			PlaySound("hamster_hurt-2");
		}
	}

	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false) {
		
		if(graphix.AnimationName == name_in && !isHard)
			return;
		
		
		
		graphix.gameObject.SetActive(false);
		
		
		bool prevFlip = graphix.skeleton.flipX;
		
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		
		graphix.skeleton.flipX = prevFlip;
		
		graphix.gameObject.SetActive(true);
		
	}
}
