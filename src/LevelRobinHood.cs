/*
 * Moves a Robin Hood body and plays its shot. Once the level item's own activation event arrives,
 * Update drives the circle body sideways at a constant speed. When a collider parented to
 * robin_hood3(Clone) enters robin_hood_trigger, the trigger object is destroyed, the shot
 * animation is forced to play once, and bow_and_arrow is destroyed. When the shot finishes, a
 * looping final idle follows.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class LevelRobinHood : LevelObject {
	/// <summary>
	/// Index into levelItem.ownEvents and ownEventsEnable; the activation event is the item's first
	/// own event.
	/// </summary>
	public const int EVENT_TO_ACTIVATE = 0;
	public const int EVENT_ON_CRASHED = 0;

	//parameters
	public float speed;

	//public variables
	public bool isMoving; 

	//private variebles
	private SkeletonAnimation graphix;

	
	private int forceMode = 1; // 1 - move to left; -1 - move to right
	private int stopModificator = 1; //1 - move ; 0 - moveless

	[HideInInspector]
	public Rigidbody2D circle;

	private LevelTrigger trigger;
	
	public override void configurate() {
		base.configurate();

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		
		circle = transform.Find("circle").GetComponent<Rigidbody2D>();

		trigger = GameObject.Find("robin_hood_trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTrigger;
		
		
	}

	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();

		// The callback is registered only when the item enables that event, and removal checks the
		// same flag so both calls stay paired.
		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVATE] == true) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}

	}

	protected override void removeEventsFromNotificationCenter () {
		base.removeEventsFromNotificationCenter();

		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVATE] == true) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
	}

	private void onActivate(object sender) {

		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVATE] == true) {
			// Unsubscribing here means only the first notification starts the movement.
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}

		PlaySound("animal2_freedom");

		isMoving = true;
	}

	private void Update() {
		if(isMoving == true) {
			updateJointVelocity();
		}
	}


	private void updateJointVelocity() {
		if(circle != null) {
			// Only the x velocity is set and y is kept, so gravity still acts; e.g. speed 2,
			// forceMode 1, stopModificator 1 gives x = -2, moving left.
			circle.velocity = new Vector2(-speed * forceMode * stopModificator,circle.velocity.y);
		}
	}


	private void onTrigger(UnityEngine.Collider2D collider_in) {
		

		if(collider_in.transform.parent.name == "robin_hood3(Clone)") {
			trigger.onColliderEnter_evnt -= onTrigger;

			Destroy(trigger.gameObject);

			// isHard forces the shot to restart even if that animation name is already set.
			changeState("Robinhood3_shot", false, true);
			graphix.state.Event += graphicsEvent;
			graphix.state.Complete += aftershot;

			Destroy(GameObject.Find("bow_and_arrow"));

		}
	}

	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		Debug.Log(e.Data.Name);

		if(e.Data.Name == "snd_6") {
			PlaySound("RH_shoots");
		}
	}

	private void aftershot(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= aftershot;

		changeState("Robinhood3_final_statics");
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
