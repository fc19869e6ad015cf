/*
 * Keeps Dracula hidden until bob's sensor enters appears_trigger. He then plays "appears", settles
 * into a looping "static", and begins listening on the main trigger, while the appear trigger is
 * destroyed. From then on, bob's sensor entering the main trigger plays "do_not_let" and pushes
 * bob away with an impulse 0.3 s later. A collider whose grandparent is named "Garlic" makes
 * Dracula play "disappears" and shift 10 units on z. He stops listening, the garlic is held
 * kinematic for 2 s, and an achievement is unlocked.
 */
using UnityEngine;

public class LevelDracula : LevelObject {
	public LevelDracula() {}
	private SkeletonAnimation graphix;
	private ColliderExtension trigger;
	private ColliderExtension appearsTrigger;
	private GameObject bob;
	
	public override void configurate() {
		base.configurate();
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		appearsTrigger = transform.Find("colliders").Find("appears_trigger").GetComponent<ColliderExtension>();
		
		// The main trigger is bound only inside appears, so bob cannot be pushed before Dracula
		// shows.
		appearsTrigger.onColliderEnter_evnt += appears;
		graphix.gameObject.SetActive(false);
		
	}
	
	private void onTriggerEnter(Collider2D collider_in) {
		if(collider_in.name == "sensor") {
			if(collider_in.transform.parent.name == "bob") {
				// Stores bob so that setBobImpulse, which runs 0.3 s later, can reach bob's body.
				bob = collider_in.transform.parent.gameObject;
				pushBob();
			}
		} else if(collider_in.transform.parent.parent.name == "Garlic") {
			letEnter();
		}
	}
	
	private void appears(Collider2D collider_in) {
		if( (collider_in.name == "sensor") && (collider_in.transform.parent.name == "bob") ) {
			appearsTrigger.onColliderEnter_evnt -= appears;
			trigger.onColliderEnter_evnt += onTriggerEnter;
			graphix.gameObject.SetActive(true);
			setState("appears", false, false);
			graphix.state.Complete += onAppeared;
			// The handler is removed and the trigger object is destroyed, so the appearance
			// happens once.
			Destroy(appearsTrigger.gameObject);
		}
	}
	
	private void onAppeared( Spine.AnimationState state, int trackIndex, int loopCount ) {
		graphix.state.Complete -= onAppeared;
		setState("static", true, false);	
	}
	
	private void pushBob() {
		PlaySound("Dracula_Kick");
		Invoke("setBobImpulse", 0.3f);
		setState("do_not_let", false, false);
		// idle waits for the End of "do_not_let" and removes itself before returning to "static".
		graphix.state.End += idle;
	}
	
	private void setBobImpulse() {
		// The (-5, 3) impulse pushes bob left and upward, away from Dracula.
		bob.GetComponent<Rigidbody2D>().addForce(new Vector2(-5, 3), ForceMode.Impulse);
	}
	
	private void idle(Spine.AnimationState state, int trackIndex) {
		graphix.state.End -= idle;
		setState("static", true, false);	
	}
	
	private void letEnter() {
		PlaySound("Dracula_Away");
		// Unbinding the main trigger ends both the pushing and any repeat of this exit.
		trigger.onColliderEnter_evnt -= onTriggerEnter;
		transform.localPosition += new Vector3(0, 0, -10);	
		setState("disappears", false, false);	
		bob = GameObject.Find("bob");
		// The garlic is frozen while Dracula leaves, and removeCollider returns it to physics 2 s
		// later.
		SetKinematic(GameObject.Find("Garlic").GetComponent<Rigidbody2D>());
		
		AchievementsManager.instance.achievementUnlocked("ACHIEVEMENT_ID_DRACULA", 100f);
		Invoke("removeCollider", 2f);
		
	}
	
	private void removeCollider() {
		GameObject.Find("Garlic").GetComponent<Rigidbody2D>().isKinematic = false;
	}
	
	private void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		if (graphix.AnimationName == name_in && !isHard)
			return;
		
		graphix.gameObject.SetActive(false);
		bool isFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = isFlip;
		graphix.gameObject.SetActive(true);
	}
}
