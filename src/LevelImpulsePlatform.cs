/*
 * Tracks one body resting on a spring platform. When the configured notification arrives, it plays
 * the spring sound, gives that body an impulse of impulseX, impulseY and restarts the spring
 * animation. configurate must run first: it hooks the enter and exit events of the first collider
 * under "colliders" and freezes the skeleton. The two collider handlers write isAnyObjectHere and
 * objectOnPlatform, and action reads them to choose its target.
 */
using UnityEngine;

public class LevelImpulsePlatform : LevelObject
{
	#region EVENT_ACTION
	/// <summary>
	/// Index into levelItem.ownEvents and ownEventsEnable for the notification that fires the
	/// spring.
	/// </summary>
	public const int EVENT_ACTION = 0;
	#endregion

	#region EVENT_ACTION_IS_COMPLETE
	public const int EVENT_ACTION_IS_COMPLETE = 0;
	#endregion

	private SkeletonAnimation graphix;
	private bool isAnyObjectHere;
	private ColliderExtension colliderExtension;
	private Collider2D objectOnPlatform;

	[HideInInspector][SerializeField]public float impulseX = 1f;
	[SerializeField][HideInInspector]public float impulseY = 1f;

	public override void configurate() {
		base.configurate();

		// The first child under "colliders" is the sensing collider; if either lookup finds
		// nothing, this line throws.
		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onAnyObjectEnter;
		colliderExtension.onColliderExit_evnt += onAnyObjectExit;

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		// Time scale zero after Reset holds the spring on its first frame until action sets it
		// back to 1.
		graphix.timeScale = 0f;
		graphix.Reset();
	}

	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();

		if(levelItem.ownEventsEnable[EVENT_ACTION]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}

	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();

		if(levelItem.ownEventsEnable[EVENT_ACTION]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}

	private void onAnyObjectEnter(Collider2D collider_in) {
		// Only the first qualifying body is tracked; later entries are ignored until an exit
		// clears the slot.
		if(isAnyObjectHere){ return; }

		if(collider_in.isTrigger){ return; }
		// Bodies whose parent or grandparent has a kinematic Rigidbody2D are not launched.
		if(collider_in.transform.parent.GetComponent<Rigidbody2D>() != null && collider_in.transform.parent.GetComponent<Rigidbody2D>().isKinematic){ return; }
		if(collider_in.transform.parent.parent.GetComponent<Rigidbody2D>() != null && collider_in.transform.parent.parent.GetComponent<Rigidbody2D>().isKinematic){ return; }

		isAnyObjectHere = true;
		// A collider named "main" stands for its grandparent's collider, so the impulse goes to
		// the whole object.
		if(collider_in.name == "main"){
			objectOnPlatform = collider_in.transform.parent.parent.GetComponent<Collider2D>();
		}else{
			objectOnPlatform = collider_in;
		}
	}

	private void onAnyObjectExit(Collider2D collider_in) {
		// Any exit clears the tracked body, whichever collider left.
		isAnyObjectHere = false;
		objectOnPlatform = null;
	}

	private void action(Object sender_in) {
		PlaySound("Spring_Activate");

		if(isAnyObjectHere){
			// For bob, every active child under "physics_states" has its velocity zeroed and its
			// isKinematic flag toggled, so the impulse starts from rest instead of adding to
			// current motion.
			if(objectOnPlatform.name == "bob") {
				for (int i = 0; i < objectOnPlatform.transform.Find("physics_states").childCount; i++)
				{
					Transform child = objectOnPlatform.transform.Find("physics_states").GetChild(i);
                    if (child.gameObject.activeInHierarchy)
                    {
                        child.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                        child.GetComponent<Rigidbody2D>().isKinematic = true;
                        child.GetComponent<Rigidbody2D>().isKinematic = false;
                    }
				}
			}

			// The collider's own Rigidbody2D takes the impulse if it has one; otherwise the
			// grandparent's Rigidbody2D does.
			if(objectOnPlatform.GetComponent<Rigidbody2D>() != null){
				objectOnPlatform.GetComponent<Rigidbody2D>().addForce(impulseX, impulseY, ForceMode.Impulse);
			}else if(objectOnPlatform.transform.parent.parent.GetComponent<Rigidbody2D>() != null){
				objectOnPlatform.transform.parent.parent.GetComponent<Rigidbody2D>().addForce(impulseX, impulseY, ForceMode.Impulse);
			}
		}

		// The spring animation plays even when nothing is on the platform.
		graphix.timeScale = 1f;
		graphix.Reset();
	}

}
