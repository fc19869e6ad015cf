/*
 * A hidden mouse king appears when "Mouse King Button" is pressed and makes bob kinematic 0.1 s
 * later. It switches to a looping hold once its entry animation completes. death plays the leaving
 * animation and, half a second later, returns bob's body to physics.
 */
using System;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = System.Object;

public class LevelMouseKing : LevelObject
{
	private SkeletonAnimation graphix;
	private LevelPhysicsButton button;
	private BobController bob;

	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		graphix.gameObject.SetActive(false);
		// Found by scene name, so that object must exist when configurate runs.
		button = GameObject.Find("Mouse King Button").GetComponent<LevelPhysicsButton>();
		button.onPressed_evnt += appears;
	}
	
	private void appears(LevelPhysicsButton button_in)
	{
		graphix.gameObject.SetActive(true);
		bob = GameObject.Find("bob").GetComponent<BobController>();
		Invoke(nameof(stopBob), 0.1f);
		// The handler is removed so the king appears only once.
		button.onPressed_evnt -= appears;
		graphix.state.Complete += hold;
	}
	
	private void stopBob()
	{
		bob.IsKinematic = true;
	}

	private void hold(AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= hold;
		changeState("king_rat_holds");
	}

	public void death()
	{
		changeState("king_rat_disappears", false);
		Invoke(nameof(bobIsFree), 0.5f);
	}

	private void bobIsFree()
	{
		// bob is assigned in appears, so death must follow an appearance.
		bob.GetComponent<Rigidbody2D>().isKinematic = false;
	}
	
	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard)
			return;

		graphix.gameObject.SetActive(false);
		var useFlipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = useFlipX;
		graphix.gameObject.SetActive(true);
	}
}
