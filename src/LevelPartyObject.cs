/*
 * Three snails at a party, each removed by its own physics button. A press plays that snail's
 * sounds and starts its non-looping leaving animation. It also disables the first collider under
 * the snail's "colliders" child and unsubscribes the button, so each button acts once. The second
 * snail additionally waits for its animation to finish, then loops a final pose.
 */
using System;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = System.Object;

public class LevelPartyObject : LevelObject
{
	private GameObject snailFirst;
	private GameObject snailSecond;
	private GameObject snailThird;
	private LevelPhysicsButton buttonFirst;
	private LevelPhysicsButton buttonSecond;
	private LevelPhysicsButton buttonThird;

	public override void configurate()
	{
		base.configurate();
		
		snailFirst = transform.Find("snail_1").gameObject;
		buttonFirst = transform.Find("snail_1_button").GetComponent<LevelPhysicsButton>();
		// One handler serves all three buttons and tells them apart by reference.
		buttonFirst.onPressed_evnt += onButtonPressed;
		snailSecond = transform.Find("snail_2").gameObject;
		buttonSecond = transform.Find("snail_2_button").GetComponent<LevelPhysicsButton>();
		buttonSecond.onPressed_evnt += onButtonPressed;
		snailThird = transform.Find("snail_punk").gameObject;
		buttonThird = transform.Find("snail_punk_button").GetComponent<LevelPhysicsButton>();
		buttonThird.onPressed_evnt += onButtonPressed;
	}

	private void onButtonPressed(LevelPhysicsButton button_in)
	{
		if (button_in == buttonFirst)
		{
			var snailFirstGraphix = snailFirst.transform.Find("graphics").GetComponent<SkeletonAnimation>();
            // Loop is set before the name so the new animation plays once.
            snailFirstGraphix.loop = false;
			snailFirstGraphix.AnimationName = "club_statics_disappears";

            buttonFirst.onPressed_evnt -= onButtonPressed;
            snailFirst.transform.Find("colliders").GetChild(0).gameObject.SetActive(false);

            PlaySound("Door_Right");
            PlaySound("Snail_Fail2");
			return;
		}

		if (button_in == buttonSecond)
		{
			PlaySound("Spring_Activate");
			PlaySound("BoxDropped");

			var snailSecondGraphix = snailSecond.transform.Find("graphics").GetComponent<SkeletonAnimation>();
            snailSecondGraphix.loop = false;
			snailSecondGraphix.AnimationName = "club_disappears";
			// Only this snail moves on to a final pose when its animation completes.
			snailSecondGraphix.state.Complete += secondSnailIsCrashed;

            buttonSecond.onPressed_evnt -= onButtonPressed;
            snailSecond.transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
			return;
		}

		if (button_in == buttonThird)
		{
			PlaySound("LightFalling");
			PlaySound("Snail_Fail1");

			var snailThirdGraphix = snailThird.transform.Find("graphics").GetComponent<SkeletonAnimation>();
			snailThirdGraphix.loop = false;
			snailThirdGraphix.AnimationName = "club_disappears";

			buttonThird.onPressed_evnt -= onButtonPressed;
			snailThird.transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
			return;
		}
	}

	/// <summary>
	/// Removes itself first so the new looping animation's completions don't call it again.
	/// </summary>
	private void secondSnailIsCrashed(AnimationState state, int trackIndex, int loopCount)
	{
		var graphix = snailSecond.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		graphix.state.Complete -= secondSnailIsCrashed;
		graphix.loop = true;
		graphix.AnimationName = "club_fixated finally";
	}
}
