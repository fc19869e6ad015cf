/*
 * On the notification named by eventName, flips the sign of the frog mask's local z, plays three
 * sounds through the sibling LevelFrog and waits for the current Spine animation to complete
 * before looping "pressed_idle". Registration uses eventName as it is at Awake.
 */
using UnityEngine;
using System.Timers;
using Spine;

public class LevelFrogGiftForFrog : MonoBehaviour
{
	private SkeletonAnimation graphix;
	private Transform MaskToUp;
	private Timer timer;
	private bool changeAnim;
	public string eventName = string.Empty;
	
	void Awake ()
	{
		NotificationCenter.getI.addCallback (eventName, method_in);
		MaskToUp = GameObject.Find ("Mask_For_Frog").transform;
		graphix = transform.Find ("graphics").GetComponent<SkeletonAnimation> ();
	}

	void OnDestroy ()
	{
		NotificationCenter.getI.removeCallback (eventName, method_in);
	}

	private void method_in (Object arg)
	{
		// Vector3.forward.z is 1, so z is only negated, for example 5 becomes -5. A second
		// notification would flip it back.
		MaskToUp.localPosition = new Vector3 (MaskToUp.localPosition.x,
		                                      MaskToUp.localPosition.y,
		                                      MaskToUp.localPosition.z * -Vector3.forward.z);
		var frog = GetComponent <LevelFrog> ();
		frog.PlaySound ("GroundIsBroken");
		frog.PlaySound ("FrogIsShouting");
		frog.PlaySound ("BoxDropped");

		// Complete fires at the end of whatever animation is playing, not a specific one.
		graphix.state.Complete += State_Complete;
	}

	private void State_Complete (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= State_Complete;
		changeState ("pressed_idle");
	}
	
	/// <summary>
	/// Same swap as elsewhere: no-op on the same name unless isHard, and flipX is kept across
	/// Reset.
	/// </summary>
	private void changeState (string name_in, bool isLoop_in = true, bool isHard = false)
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
