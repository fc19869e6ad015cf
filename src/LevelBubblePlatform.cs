/*
 * Catches bob in a bubble when his sensor touches the platform's first child collider. If he is
 * not already in a bubble, he is made kinematic and slid horizontally to the platform's x. On
 * arrival the platform posts its bob-here event when enabled, plays a sound, tells bob the bubble
 * began and plays the bursting animation once. It then returns to the looping static animation.
 * The bob found on enter is kept in a field for the coroutine and enableBubble.
 */
using System.Collections;
using UnityEngine;

public class LevelBubblePlatform : LevelObject
{
	public const int EVENT_TO_ACTIVE = 0;

	public const int EVENT_BOB_HERE = 0;

	private ColliderExtension colliderExtension;

	private SkeletonAnimation graphix;

	private BobController bob;

	public override void configurate()
	{
		base.configurate();
		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
	}

	private void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			bob = collider_in.transform.parent.GetComponent<BobController>();
			if (!bob.isInBubble)
			{
				bob.IsKinematic = true;
				StartCoroutine("moveBobToBubblePlatform");
			}
		}
	}

	private IEnumerator moveBobToBubblePlatform()
	{
		// Only x changes; bob keeps his own height and depth.
		Vector3 targetPoint = new Vector3(transform.position.x, bob.transform.position.y, bob.transform.position.z);
		while (true)
		{
			// A step of Time.deltaTime means one world unit per second. MoveTowards lands exactly
			// on the target, which the equality test below needs.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			if (bob.transform.position == targetPoint)
			{
				break;
			}
			yield return Time.deltaTime;
		}
		enableBubble();
	}

	private void enableBubble()
	{
		if (levelItem.sendEventsEnable[EVENT_BOB_HERE])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BOB_HERE], this);
		}
		PlaySound("Bubble_CatchingBob");
		bob.onBubbleBegin();
		graphix.loop = false;
		graphix.AnimationName = "bursting_bubble";
		graphix.state.Complete += staticAgain;
	}

	private void onColliderStay(Collider2D collider_in)
	{
		if (!(collider_in.name == "sensor") || !(collider_in.transform.parent.name == "bob"))
		{
			return;
		}
		// Both vectors keep only x, so the check measures horizontal offset: bob at x 3.05 and the
		// platform at 3.0 gives 0.05, within the 0.1 limit.
		Vector3 platformPosition = new Vector3(transform.position.x, 0f);
		Vector3 bobPosition = new Vector3(collider_in.transform.parent.position.x, 0f);
		if (!(Vector3.Distance(platformPosition, bobPosition) <= 0.1f))
		{
			return;
		}
		if (levelItem.sendEventsEnable[EVENT_BOB_HERE])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BOB_HERE], this);
		}
		collider_in.transform.parent.GetComponent<BobController>().onBubbleBegin();
		graphix.loop = false;
		graphix.AnimationName = "bursting_bubble";
		graphix.state.Complete += staticAgain;
	}

	private void staticAgain(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribing first stops this handler from firing on every later completion of the
		// looping static animation.
		graphix.state.Complete -= staticAgain;
		graphix.loop = true;
		graphix.AnimationName = "statics";
		graphix.Reset();
	}

	private void onColliderExit(Collider2D collider_in)
	{
	}
}
