/*
 * Runs a gun that fires fireballs either from player input or, when skeletonGun is set, from a
 * notification. With input, pressing starts an intro animation that turns into a loop when done,
 * and releasing fires once. isCanShot blocks further shots until the release animation ends, after
 * which the intro restarts if the gun is still held. The skeletonGun mode skips base configuration
 * and graphics setup and only registers the notification callback and the fire point.
 */
using UnityEngine;
using Spine.Unity;

public class LevelRotatedGun : LevelRotatatedUI {

	public const int EVENT_OWN = 0;

	private SkeletonAnimation graphix;

	private bool isInProgress = false;
	private bool isCanShot = true;

	[HideInInspector]
	public Transform fireballPoint;

	private Object fireballPrefab;
	public bool skeletonGun;

	public override void configurate (){
		// In skeleton mode graphix stays unassigned, so this mode fires only through
		// shotingSkeleton.
		if (skeletonGun){
			levelItem = GetComponent<LevelItem>();

			addEventsToNotificationCenter();

			fireballPoint = transform.Find("fireball_point");
			return;
		}
		base.configurate();

		graphix	= transform.Find("graphics").GetComponent<SkeletonAnimation>();
		fireballPoint = transform.Find("fireball_point");

	}

	public override void addEventsToNotificationCenter () {

		base.addEventsToNotificationCenter();

        if (skeletonGun && levelItem.ownEventsEnable[EVENT_OWN])
        {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_OWN], shotingSkeleton);
        }
    }
    override protected void removeEventsFromNotificationCenter ()
    {
        base.removeEventsFromNotificationCenter();

		if (skeletonGun && levelItem.ownEventsEnable[EVENT_OWN])
        {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_OWN], shotingSkeleton);
        }
    }

    private void shotingSkeleton(Object sender_in){
		PlaySound ("Gun_Shot");
        addFireball();
    }

        
	public override void onMouseDown(){
		base.onMouseDown();
		PlaySound ("Gun_Rotate");
		isInProgress = true;
		// A press while a shot is still finishing only records isInProgress, and afterShot picks
		// that up.
		if(!isCanShot) {return;}
		setState("transition_into_the_shot", false);
		graphix.state.End += onIntroComplete;
	}

	private void onIntroComplete (Spine.AnimationState state, int trackIndex) {
		graphix.state.End -= onIntroComplete;
		setState("looping_shot");
	}

	public override void onMouseUp(){
		// Unhooking first keeps a pending intro from switching to the loop after release.
		graphix.state.End -= onIntroComplete;
		base.onMouseUp();
		isInProgress = false;
		shot();
	}
	private void shot(){
		if(!isCanShot) {return;}
		isCanShot = false;

		PlaySound ("Gun_Shot");
		PlaySound ("Gun_Charge");

		setState("release_your_finger_shot", false);
		addFireball();
		graphix.state.End += afterShot;
	}

	private void afterShot(Spine.AnimationState state, int trackIndex){
		graphix.state.End -= afterShot;
		isCanShot = true;
		// Example: if the player pressed again during the release animation, the intro starts now;
		// otherwise the gun returns to statics.
		if(isInProgress) {
			setState("transition_into_the_shot", false);
			graphix.state.End += onIntroComplete;
		}else{
			setState("statics");
		}
	}

	private void addFireball () {

		// The prefab is loaded once per gun and reused for later shots.
		if(fireballPrefab == null){
			fireballPrefab = Resources.Load("prefabs/level/Fireball 2");
		}
		GameObject graph = Instantiate(fireballPrefab) as GameObject;
		graph.GetComponent<LevelGunFireBall>().go(this, true);
	}


	public void setState(string name_in, bool isLoop_in = true, bool isHard = false){
		// Works like the pangolin's setState but without applying a skin.
		if(graphix.AnimationName == name_in && !isHard) {return;}
		graphix.gameObject.SetActive(false);
		var flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
	}
}
