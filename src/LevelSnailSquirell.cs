/*
 * Plays a sound for each of two named Spine animation events, snd1 and snd2, after the base class
 * has handled the event.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class LevelSnailSquirell : LevelInteractiveAnimation {
	
	public override void configurate()
	{
		base.configurate();
	}

	protected override void onAnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) 
	{
		base.onAnimationEvent (state, trackIndex, e);
		if (e.Data.name == "snd1") 
		{
			SoundsManager.getI().callAction("Face_punch_01"); 
		}
		if (e.Data.name == "snd2") 
		{
			SoundsManager.getI().callAction("bob_inlove"); 
		}
	}
}
