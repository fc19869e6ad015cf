/*
 * Turns the bridge into a timed collapse. When bob's sensor enters, the graphic loops a jolting
 * animation and breakNow is scheduled after waitingTime seconds. If the sensor leaves first, the
 * bridge breaks at once. Breaking plays the break animation, disables the first child under
 * colliders, and drops both collider subscriptions; the object is destroyed when that animation
 * completes.
 */
using UnityEngine;

public class LevelBreakingBridge : LevelObject
{
	public const int EVENT_TO_BREAKE = 0;

	public const int EVENT_BROKEN = 0;

	private ColliderExtension colliderExtension;

	private SkeletonAnimation graphix;

	public float waitingTime = 5f;

	public override void configurate()
	{
		base.configurate();
		colliderExtension = GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.onColliderExit_evnt += onColliderExit;
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
	}

	private void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			Invoke("breakNow", waitingTime);
			graphix.loop = true;
			graphix.AnimationName = "jolting_bob_go";
		}
	}

	private void onColliderExit(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			// Cancelling first keeps the scheduled call from running breakNow a second time after
			// the exit has already broken the bridge.
			CancelInvoke("breakNow");
			breakNow();
		}
	}

	private void breakNow()
	{
		graphix.loop = false;
		graphix.AnimationName = "breaks";
		graphix.state.Complete += removeBridge;
		transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		colliderExtension.onColliderExit_evnt -= onColliderExit;
	}

	private void removeBridge(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Destroy(gameObject);
	}
}
