/*
 * Drives the eagle boss's Spine animation from two level objects. Pressing the rock button shoots
 * the eagle down: "shot_down" plays once, then "after_shot_down" loops. Bob's sensor entering the
 * drop trigger plays "throws_a_stone", and a Spine event then reveals the hidden rock. Every
 * handler unsubscribes itself, so each reaction happens at most once. On level completion or
 * failure the component destroys itself.
 */
using UnityEngine;
using Spine;

public class LevelEagleBoss : LevelObject
{
	private SkeletonAnimation graphix;
	private LevelPhysicsButton buttonOne;
	private LevelTrigger stoneTrigger;
	private GameObject rockForBird;

	public LevelEagleBoss ()
	{
	}

	public override void configurate ()
	{
		base.configurate ();
		graphix = transform.Find ("graphics").GetComponent<SkeletonAnimation> ();
		buttonOne = GameObject.Find ("Physics Button For Rock").GetComponent<LevelPhysicsButton> ();
		buttonOne.onPressed_evnt += onButtonPressed;
		stoneTrigger = GameObject.Find ("Trigger Drop Rock").GetComponent<LevelTrigger> ();
		stoneTrigger.onColliderEnter_evnt += onTriggerEnter;
		rockForBird = GameObject.Find ("Rock for Bird");
		// The rock stays hidden until the throw animation raises its event.
		rockForBird.SetActive (false);
	}

	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter ();
		NotificationCenter.getI.addCallback ("level_completed", onLevelEnded);
		NotificationCenter.getI.addCallback ("levelFailed", onLevelEnded);
	}

	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter ();
		buttonOne.onPressed_evnt -= onButtonPressed;
		stoneTrigger.onColliderEnter_evnt -= onTriggerEnter;
		graphix.state.Event -= graphicsEvent;
		NotificationCenter.getI.removeCallback ("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback ("levelFailed", onLevelEnded);
	}

	private void onButtonPressed (LevelPhysicsButton button)
	{
		// The handler detaches from whichever button raised it before acting, so a repeated press
		// does nothing.
		button.onPressed_evnt -= onButtonPressed;
		shootEagle ();
	}

	private void graphicsEvent (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// The handler unsubscribes on the first event of any name, so only the first event of the
		// throw animation can reveal the rock.
		graphix.state.Event -= graphicsEvent;

		if (e.Data.Name == "replacement_stones") {
			rockForBird.SetActive (true);
		}
	}

	private void shootEagle ()
	{
		PlaySound ("giant_bird_punch");
		setState ("shot_down", false);
		// Complete fires when the non-looping "shot_down" finishes, and the handler then switches
		// to the looping idle.
		graphix.state.Complete += staticAfterShoot;
	}

	private void staticAfterShoot (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= staticAfterShoot;
		setState ("after_shot_down");
	}

	private void onTriggerEnter (Collider2D collider_in)
	{
		if (collider_in.name == "sensor"
		    && collider_in.transform.parent.name == "bob") {
			stoneTrigger.onColliderEnter_evnt -= onTriggerEnter;
			setState ("throws_a_stone", false);
			graphix.state.Event += graphicsEvent;
		}
	}

	protected void onLevelEnded (object sender_in)
	{
		// This destroys only this component, not the eagle's GameObject.
		Destroy (this);
	}

	/// <summary>
	/// Returns early if the animation is already set, unless isHard is true. The object is
	/// deactivated around the swap, and flipX is read before Reset and written back after so the
	/// facing survives.
	/// </summary>
	public void setState (string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard)
			return;
		
		graphix.gameObject.SetActive (false);
		var state = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset ();
		graphix.skeleton.flipX = state;
		graphix.gameObject.SetActive (true);
	}
}
