/*
 * A hidden fish that catches the hero the first time the hero's sensor enters its trigger. It
 * moves under the hero, matches the hero's facing and plays its current animation once from the
 * start. After 0.1 s it fails the level with delayForLevelFail and deactivates the hero; at 1.4 s
 * it plays a second sound. setState restarts the Spine animation with skin attachments chosen from
 * the game's current skin.
 */
using UnityEngine;

public class LevelFish : LevelObject, ILevelEnemy {
	
	public float delayForLevelFail = 4;
	
	SkeletonAnimation graphix;
	ColliderExtension trigger;
	BobController bob;
	


	//LIFECYCLE
	//=========
	
	
	
	
	
	public override void configurate() {
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		graphix.enabled = false;

		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
	}




	//CALLBACKS
	//=========



	void onTriggerEnter(Collider2D collider_in) {
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			// Unsubscribing on the first hit makes the catch happen once.
			trigger.onColliderEnter_evnt -= onTriggerEnter;
			
			bob = collider_in.transform.parent.GetComponent<BobController>();
			
			// Keeps the fish's own z. A hero at (3, 2) puts the fish at (3, 0.5).
			transform.position = new Vector3(bob.transform.position.x, bob.transform.position.y-1.5f, transform.position.z);

            PlaySound("Fish_CoughtBob");

			if (bob.isFlipped) {
				graphix.skeleton.flipX = true;
			}
			Invoke("removeBob", 0.1f);
			Invoke("Fish_Appears", 1.4f);
			graphix.enabled = true;
			
			// isHard is needed because the name equals the current animation, which would
			// otherwise be skipped.
			setState(graphix.AnimationName, false, true);
		}
	}
		
	void removeBob() {
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}


    void Fish_Appears() {
        PlaySound("Fish_Appears");
    }


	
	//HELPERS
	//=======
	
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		// Repeated requests for the playing animation are ignored unless isHard forces a restart.
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		graphix.gameObject.SetActive(false);
		checkSkin();
		// flipX is saved before Reset and written back after it, so the facing survives the
		// restart.
		bool lastFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = lastFlip;
		graphix.gameObject.SetActive(true);
	}

	private void checkSkin() {
		// "default" clears the head and uses the easy cover, "easy" adds a "_1" head suffix, and
		// any other skin name is appended as it is.
		if (Game.getI.currentSkin == "default") {
			graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		} else if (Game.getI.currentSkin == "easy") {
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin + "_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		} else {
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}


	public float getDelayForLevelFail() {
		return delayForLevelFail;
	}
	
	public void setDelayForLevelFail(float value) {
		delayForLevelFail = value;
	}

}
