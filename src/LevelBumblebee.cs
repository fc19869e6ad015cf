/*
 * Drives a bumblebee that flies a LevelMovablePlatform path with a Spine skeleton, faces the way
 * it travels and attacks bob when his sensor enters the detector. configurate either plays an
 * entrance animation and starts moving when it completes, or starts moving at once. Before each
 * point, checkForEveryPoint plays a two-step turn if the next point lies behind the bee. At the
 * ends of the path, checkAfterTheEndOfMove removes the bee, wraps to fly the loop again, or pauses
 * and runs back. Both the attack and fire stop movement and unhook the detector.
 */
using UnityEngine;

public class LevelBumblebee : LevelMovablePlatform
{
	public event System.Action<LevelBumblebee> onRemoveOnEndPath;

	[HideInInspector]
	public SkeletonAnimation graphix;

	public bool isReversed;

	public bool isMoveOnCircle;

	public bool toRemoveOnEndPath;

	public bool isEnterLikeCloud;

	public float pointPause = 1f;

	private ColliderExtension bobDetector;

	private BobController bob;

	public override void configurate()
	{
		isDetectObjects = false;
		base.configurate();
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		bobDetector = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		bobDetector.onColliderEnter_evnt += onColliderEnter;
		if (isReversed)
		{
			graphix.skeleton.flipX = true;
			// A reversed bee that starts past the first point, or that loops its path, begins with
			// ray set to "front".
			if (currentPoint != 0 || isMoveOnCircle)
			{
				ray = "front";
			}
		}
		graphix.skeleton.flipX = isReversed;
		if (isEnterLikeCloud)
		{
			setState("appearance_in_final", isLoop_in: false);
			graphix.state.Complete += onEnteredAsCloud;
		}
		else
		{
			toMove();
		}
	}

	private void onEnteredAsCloud(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= onEnteredAsCloud;
		setState("fly");
		toMove();
	}

	private void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// A bob already eaten by a bumblebee is ignored, and this bee keeps flying.
			if (bob.isEatedByBumblbee)
			{
				return;
			}
			bobDetector.onColliderEnter_evnt -= onColliderEnter;
			StopCoroutine("movePlatform");
			CancelInvoke("startMove");
			// Zeroing the body's velocity stops the bee at once, after its movement coroutine and
			// any pending restart are cancelled.
			transform.Find("colliders").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			bob = collider_in.transform.parent.GetComponent<BobController>();
			bob.IsKinematic = true;
			setState("attack", isLoop_in: false);
			// flipX toggles when the bee's side of bob disagrees with isReversed. With isReversed
			// false and the bee left of bob, false != true, so it flips; right of bob, true !=
			// true, so it does not.
			if (transform.position.x > bob.transform.position.x != !isReversed)
			{
				graphix.skeleton.flipX = !graphix.skeleton.flipX;
			}
			// eatBob runs 0.3 s into the attack. The bee's z is set 0.01 below bob's.
			Invoke("eatBob", 0.3f);
			transform.position = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z - 0.01f);
		}
	}

	private void eatBob()
	{
		// The bee's graphic stays hidden for the 2 seconds before afterAttack. Then after_attack
		// plays, followed by the looping final animation.
		graphix.gameObject.SetActive(false);
		bob.eatedByWasp();
		bob.isEatedByBumblbee = true;
		Invoke("afterAttack", 2f);
	}

	private void afterAttack()
	{
		graphix.gameObject.SetActive(true);
		setState("after_attack", isLoop_in: false);
		graphix.state.Complete += final;
	}

	private void final(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= final;
		setState("final");
	}

	/// <summary>
	/// These empty overrides leave out the base class's notification registration and trigger
	/// handling for the bee.
	/// </summary>
	public override void addEventsToNotificationCenter()
	{
	}

	protected override void onTriggerEnter2D(Collider2D collider)
	{
	}

	protected override void onTriggerExit2D(Collider2D collider)
	{
	}

	protected override void checkForEveryPoint()
	{
		// && binds tighter than ||, so the bee turns when the next point is to the right while it
		// is unreversed, or to the left while it is reversed. For example, an unreversed bee at x
		// 2 with the next point at x 5 starts a turn.
		if (((Vector3)nextPoint["point"]).x > transform.position.x && !isReversed || ((Vector3)nextPoint["point"]).x < transform.position.x && isReversed)
		{
			toReverse();
		}
	}

	protected override void checkAfterTheEndOfMove()
	{
		// Listeners are told before the parent object is destroyed. Destroy takes effect at the
		// end of the frame, so the logic below still runs.
		if (toRemoveOnEndPath)
		{
			if (onRemoveOnEndPath != null)
			{
				onRemoveOnEndPath(this);
			}
			Destroy(transform.parent.gameObject);
		}
		if (currentPoint == points.Count - 1 || currentPoint == 0)
		{
			if (isMoveOnCircle)
			{
				if (ray == "front")
				{
					// When the bee loops its path, currentPoint goes one step outside the list: -1
					// when ray was "front", points.Count otherwise. Then ray flips and the bee
					// moves on without pausing.
					currentPoint = -1;
					ray = "back";
				}
				else
				{
					currentPoint = points.Count;
					ray = "front";
				}
				toMove();
			}
			else
			{
				Invoke("startMove", pointPause);
			}
		}
	}

	private void startMove()
	{
		toMove();
	}

	private void toReverse()
	{
		// isHard restarts turn even if it is already playing. On completion the facing flips and
		// rightabout plays, then fly resumes.
		setState("turn", isLoop_in: false, isHard: true);
		graphix.state.Complete += reverseInIsCompleted;
	}

	private void reverseInIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		isReversed = !isReversed;
		graphix.skeleton.flipX = isReversed;
		graphix.state.Complete -= reverseInIsCompleted;
		setState("rightabout", isLoop_in: false);
		graphix.state.Complete += reverseOutIsCompleted;
	}

	private void reverseOutIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= reverseOutIsCompleted;
		setState("fly");
	}

	public void fire()
	{
		// Fire halts movement and disables the detector in the same way as an attack, so a burning
		// bee cannot catch bob. The object is destroyed when the fire animation's track ends.
		bobDetector.onColliderEnter_evnt -= onColliderEnter;
		StopCoroutine("movePlatform");
		CancelInvoke("startMove");
		transform.Find("colliders").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		PlaySound("Bumblebee_Burn");
		setState("fire", isLoop_in: false);
		bobDetector.gameObject.SetActive(false);
		graphix.state.End += remove;
	}

	private void remove(Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= remove;
		Destroy(gameObject);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// A change is skipped when the animation is already set, unless isHard. The graphic is
		// hidden while the skin is applied and Reset runs, and flipX is saved around Reset so the
		// facing survives.
		if (!(graphix.AnimationName == name_in) || isHard)
		{
			graphix.gameObject.SetActive(false);
			checkSkin();
			bool flipX = graphix.skeleton.flipX;
			graphix.loop = isLoop_in;
			graphix.AnimationName = name_in;
			graphix.Reset();
			graphix.skeleton.flipX = flipX;
			graphix.gameObject.SetActive(true);
		}
	}

	private void checkSkin()
	{
		// Attachments are written on the skeleton data before setState calls Reset. The default
		// skin has no head attachment. Skins other than default and easy build their paths from
		// the skin name, so a skin named red uses head_red and cover_red.
		if (Game.getI.currentSkin == "default")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (Game.getI.currentSkin == "easy")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}
}
