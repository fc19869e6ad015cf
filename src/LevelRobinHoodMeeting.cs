/*
 * Runs a Robin Hood character that idles until the "Open_Door_Robin" notification. It then plays
 * the drop-and-shoot animation, says its line half a second later and, when the animation
 * completes, switches to a looping final idle. Spine events from the skeleton play arrow and
 * weapon sounds.
 */
using UnityEngine;
using Spine.Unity;
using System;
using Spine;

public class LevelRobinHoodMeeting : LevelObject {

	private SkeletonAnimation graphix;

	private bool loopstop;
	
	private LevelTrigger trigger;

	public override void configurate() {
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		changeState("Robinhood2_statics");
		graphix.state.Event += graphicsEvent;
		// The callback is added during configuration and removed in
		// removeEventsFromNotificationCenter.
		NotificationCenter.getI.addCallback("Open_Door_Robin", fallDownRobin);

	}

	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if(e.Data.Name == "snd_1") {
			PlaySound("arrow_straw");
		} else if(e.Data.Name == "snd_2") {
			PlaySound("arrow_door");
		} else if(e.Data.Name == "snd_3") {
			PlaySound("RH_weapon");
		} else if(e.Data.Name == "snd_6") {
			PlaySound("RH_shoots");
		}
	}

	public override void addEventsToNotificationCenter () {
		base.addEventsToNotificationCenter ();
	}
	
	protected override void removeEventsFromNotificationCenter () {

		
		base.removeEventsFromNotificationCenter();
		
		NotificationCenter.getI.removeCallback("Open_Door_Robin", fallDownRobin);

		// This detaches the handler only from the animation state that is current at removal time.
		graphix.state.Event -= graphicsEvent;
	}

	private void fallDownRobin(UnityEngine.Object arg) {
		// The drop shot loops by default, but completeDropShot detaches and replaces it at the end
		// of the first pass.
		changeState("Robinhood2_drop_shot");
		// The handler is attached again because changeState's Reset builds a new animation state.
		graphix.state.Event += graphicsEvent;
		Invoke ("playHoHo", 0.5f);

		graphix.state.Complete += completeDropShot;
	}

	private void playHoHo() {
		PlaySound("RH_talks");
	}

	private void completeDropShot(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= completeDropShot;
		
		changeState("Robinhood2_final_statics");
		graphix.state.Event += graphicsEvent;
	}

	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false) {
		
		if(graphix.AnimationName == name_in && !isHard)
			return;
		
		
		
		graphix.gameObject.SetActive(false);
		
		
		bool prevFlip = graphix.skeleton.flipX;
		
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		
		graphix.skeleton.flipX = prevFlip;
		
		graphix.gameObject.SetActive(true);
		
	}
	
}
