/*
 * Keeps a jailed Robin Hood body moving and swaps it into a car scene. Update drives the circle
 * body every frame with no activation step. The trigger is looked up among this object's siblings,
 * and a collider parented to robin_hood entering it starts the disappear animation, which then
 * gives way to a looping car animation. A separate callback unlocks an achievement when a physics
 * button is pressed while the current skin is "batman".
 */
using UnityEngine;
using Spine.Unity;
using System;
using Spine;

public class LevelRobinHoodInJail : LevelObject {

	//parameters
	public float speed;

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
		
		// The trigger is searched under this object's parent, not across the whole scene.
		trigger = transform.parent.Find("robin_hood_trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTrigger;

		// The callback is added during configuration, unlike the other classes here, and is
		// removed in removeEventsFromNotificationCenter.
		NotificationCenter.getI.addCallback("physics_button_26_pressed", achievements);
		
	}
	
	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
	}
	
	protected override void removeEventsFromNotificationCenter () {
		base.removeEventsFromNotificationCenter();


		NotificationCenter.getI.removeCallback("physics_button_26_pressed", achievements);
	}
	
	private void Update() {
		updateJointVelocity();
		
	}

	private void achievements(UnityEngine.Object arg) {
		Debug.Log(SavesManager.getI.getCurrentSkin());
		if(SavesManager.getI.getCurrentSkin() == "batman") {
			AchievementsManager.instance.achievementUnlocked("PLACEHOLDER_ACHIEVEMENT_ID_2", 100);
		}
	}
	
	private void updateJointVelocity() {
		if(circle != null) {
			// Only x is driven and y is kept; for example, speed 1.5 gives an x velocity of -1.5,
			// moving left.
			circle.velocity = new Vector2(-speed * forceMode * stopModificator,circle.velocity.y);
		}
	}
	
	
	private void onTrigger(UnityEngine.Collider2D collider_in) {

		if(collider_in.transform.parent.name == "robin_hood") {
			trigger.onColliderEnter_evnt -= onTrigger;
			
			Destroy(trigger.gameObject);
			
			changeState("Robinhood_disappears", false, true);
			graphix.state.Event += graphicsEvent;
			graphix.state.Complete += StaticAnimInCar;

			// The body snaps to a fixed local position with z kept, so the car animation lines up
			// regardless of where physics left it.
			transform.localPosition = new Vector3(-1.9729f,-0.005232334f,transform.localPosition.z);
			Destroy(GameObject.Find("bag"));
			// Removing the hinge and this object's Rigidbody2D detaches it from the physics
			// motion, and hiding the circle's renderer leaves only the Spine graphics visible.
			Destroy(circle.GetComponent<HingeJoint2D>());
			Destroy(GetComponent<Rigidbody2D>());
			circle.GetComponent<Renderer>().enabled = false;
		}
	}
	
	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if(e.Data.Name == "snd_4") {
			PlaySound("RH_car");
		}
	}
	
	private void StaticAnimInCar(Spine.AnimationState state, int trackIndex, int loopCount) {

		graphix.state.Complete -= StaticAnimInCar;
		changeState("Robinhood_car");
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
