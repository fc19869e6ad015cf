/*
 * A one-use switch: when bob's sensor enters while it is on, it turns bob into a fly or back into
 * a snail, then plays "off" once and ignores later entries.
 */
using UnityEngine;

public class LevelMagicFly : LevelObject {

	private ColliderExtension colliderExtension;
	private SkeletonAnimation graphix;
	private BobController bob;
	private bool isOn = true;
		
	public override void configurate() {
		base.configurate();

		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		setState("work");
	}

	protected void onColliderEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" && isOn){
			bob = collider_in.transform.parent.GetComponent<BobController>();
			onBobEnter();
		}
	}

	private void onBobEnter() 
	{
		// The direction depends on bob.isFly: a snail becomes a fly and a fly becomes a snail.
		if(!bob.isFly){
			PlaySound("Bob_TransformToFly");
			bob.toBobofly(null);
		}else{
			PlaySound("Bob_TransformToSnail");
			bob.fromBobofly(null);
		}

		turnOff();
	}

	private void turnOff()
	{
		isOn = false;
		// Plays "off" without looping; isOn stays false, so bob can trigger this only once.
		setState("off", false);
	}
	
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		// Asking for the current animation does nothing unless isHard forces a restart.
		if(graphix.AnimationName == name_in && !isHard){
			return;
		}
		
		graphix.gameObject.SetActive(false);
		// flipX is saved and then restored after Reset, so the facing survives the restart.
		bool flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
	}
}
