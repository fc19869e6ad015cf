/*
 * Teleports Bob, his shadow, or garlic between a linked pair of portals. When Bob's sensor enters
 * the trigger, he is blocked and the enter handler is swapped for a stay handler. Once he is
 * within 0.5 units of the portal center on both axes, hideBob passes him to the partner's showBob
 * or, with toLockAfterUsing, just turns him around. The receiving portal drops its own enter
 * handler so the arrival does not send him back, and its exit handler restores it when he leaves.
 */
using UnityEngine;

public class LevelPortal : LevelObject {
	
	private ColliderExtension colliderExtension;

	[HideInInspector]
	public LevelPortal connectedPortal;

	protected BobController bob;
	protected LevelBobShadow shadowBob;

	[SerializeField]
	public bool bobFlipOnShow;

	[SerializeField]
	public bool toLockAfterUsing;

	[SerializeField]
	public Vector2 speedForBobInBubble = new Vector2(0f, 1f);

	public override void configurate () {
		base.configurate();
		specialSetup();
		// Only the portal named first links the pair, setting connectedPortal in both directions.
		if(name == "first"){
			connectedPortal = transform.parent.Find("second").GetComponent<LevelPortal>();
			connectedPortal.connectedPortal	= this;
		}
	}
	/// <summary>
	/// Hooks only the enter handler; the stay and exit handlers are added as Bob moves through.
	/// </summary>
	protected virtual void specialSetup(){
		colliderExtension = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt +=onColliderEnter;
	}
	protected virtual void onColliderEnter(Collider2D collider_in){
		// From here until hideBob, only the stay handler checks Bob or the shadow, since the enter
		// handler is removed.
		if(collider_in.name == "sensor") {
			if(collider_in.transform.parent.name == "bob"){
				bob = collider_in.transform.parent.GetComponent<BobController>();
				bob.changeIsBlocked(true);
				colliderExtension.onColliderEnter_evnt -=onColliderEnter;
				colliderExtension.onColliderStay_evnt +=onColliderStay;
			}
			if(collider_in.transform.parent.name == "Bob Shadow"){
				shadowBob = collider_in.transform.parent.GetComponent<LevelBobShadow>();
				colliderExtension.onColliderEnter_evnt -=onColliderEnter;
				colliderExtension.onColliderStay_evnt +=onColliderStay;
			}
		}

		//если это чеснок, перемещаем его в соседний портал
		if (collider_in.transform.parent.parent.name == "Garlic") {
			
			// This removes the partner's enter handler so the arriving object does not bounce
			// back; the partner takes it back when the object leaves it.
			connectedPortal.showObject();

			// Garlic keeps its z and its vertical velocity, while its horizontal velocity is
			// zeroed at the partner portal.
			collider_in.transform.parent.parent.transform.position = new Vector3(connectedPortal.transform.position.x, connectedPortal.transform.position.y, collider_in.transform.parent.parent.transform.position.z);
			collider_in.transform.parent.parent.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, collider_in.transform.parent.parent.GetComponent<Rigidbody2D>().velocity.y);

		}
	}

	protected virtual void onColliderStay(Collider2D collider_in){

		// The shadow, when set, takes priority over Bob for the centering check.
		Transform checkedTransform = shadowBob == null ? bob.transform : shadowBob.transform;
		// Example: an object 0.3 units off horizontally and 0.2 vertically is close enough, while
		// 0.6 on either axis keeps it waiting.
		if(Mathf.Abs(checkedTransform.position.x - transform.position.x) < 0.5f){
			if(Mathf.Abs(checkedTransform.position.y - transform.position.y) < 0.5f){
				colliderExtension.onColliderStay_evnt -=onColliderStay;
				colliderExtension.onColliderExit_evnt -=onColliderExit;
				hideBob();
			}
		}
	}
	protected virtual void onColliderExit(Collider2D collider_in){
		if((collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") || collider_in.transform.parent.parent.name == "Garlic"){
				// Removing before adding leaves exactly one subscription, since removing a handler
				// that is not subscribed does nothing in C#.
				colliderExtension.onColliderEnter_evnt -=onColliderEnter;
				colliderExtension.onColliderEnter_evnt +=onColliderEnter;
			if(bob != null){
				bob.changeIsBlocked(false);
				bob.onBobFlip_evnt -= hideBob;
			}
		}
	}
	protected virtual void hideBob(BobController bob_in = null){

		if(bob != null){bob.changeIsBlocked(true);}
		
		// A locking portal keeps Bob and reverses his facing and force direction instead of
		// teleporting; this branch skips the flip when a shadow is involved.
		if(toLockAfterUsing){
			if (shadowBob == null) {
				bob.isFlipped = !bob.isFlipped;
				bob.bob.skeleton.FlipX = !bob.bob.skeleton.FlipX;
				bob.forceMode = -bob.forceMode;
			}
		}else{
			connectedPortal.showBob(bob, shadowBob);
			bob = null;
		}
		
		shadowBob = null;

		//делаем этот код только если задействованый инстанс (а не префаб)
		if(colliderExtension != null){
			colliderExtension.onColliderEnter_evnt +=onColliderEnter;
		}
		// bob is cleared in both branches, so the next pass needs a new enter event to set it
		// again.
		bob = null;

		PlaySound ("Teleporting_Tube");
	}
	protected virtual void showBob(BobController bob_in = null, LevelBobShadow shadowBob = null){
		Transform checkedTransform = shadowBob == null ? bob_in.transform : shadowBob.transform;
		bob = bob_in;
		colliderExtension.onColliderEnter_evnt -=onColliderEnter;
		checkedTransform.position = new Vector3(transform.position.x, transform.position.y, checkedTransform.position.z);
		checkedTransform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		if(bob != null){
			bob.changeIsBlocked(true);
			// Each active physics-state body is toggled kinematic and back, and every one gets
			// zero velocity, so Bob arrives at rest.
			for(int i = 0; i < bob.transform.Find("physics_states").childCount; i ++){
				var item = bob.transform.Find("physics_states").GetChild(i);
				if(item.gameObject.activeInHierarchy){
					item.GetComponent<Rigidbody2D>().isKinematic = true;
					item.GetComponent<Rigidbody2D>().isKinematic = false;
				}
				item.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				Debug.Log(item + " " + item.GetComponent<Rigidbody2D>().velocity);
			}

			if(bobFlipOnShow){
				bob.isFlipped = !bob.isFlipped;
				bob.bob.skeleton.FlipX = !bob.bob.skeleton.FlipX;
				bob.forceMode = -bob.forceMode;
			}

			// In a bubble, Bob and the bubble body are stopped and given this portal's
			// speedForBobInBubble, which is (0, 1) by default.
			if(bob.isInBubble){
				bob.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				bob.physicsStatesContainer.Find("bubble").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				bob.inBubbleSpeed = speedForBobInBubble;
			}
			// Keeps a single exit subscription with the same remove-then-add pattern.
			colliderExtension.onColliderExit_evnt -=onColliderExit;
			colliderExtension.onColliderExit_evnt +=onColliderExit;
		}
	}
	public void showObject(){
		colliderExtension.onColliderEnter_evnt -=onColliderEnter;
		colliderExtension.onColliderExit_evnt -=onColliderExit;
		colliderExtension.onColliderExit_evnt +=onColliderExit;
	}
}
