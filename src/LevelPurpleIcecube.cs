/*
 * Handles an ice block that breaks when tapped and then respawns in place. configurate holds its
 * Spine animation still by setting timeScale to 0, and breakIcecube removes the touch zone and
 * collider and lets the animation play. When the animation completes, a fresh copy is instantiated
 * from Resources at the stored start position and this one is destroyed.
 */
using UnityEngine;
using Spine.Unity;
public class LevelPurpleIcecube : LevelObject {

	private tk2dUIItem touchZone;

	private SkeletonAnimation skeletonGraphics;

	private Vector3 startpos;

	public override void configurate () {
		base.configurate();
		// The world position is saved now because the respawned copy is placed here.
		startpos = transform.position;
		skeletonGraphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		skeletonGraphics.timeScale = 0f;
		skeletonGraphics.Reset();
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += breakIcecube;
	}
	public void breakIcecube(){
		Destroy(transform.Find("touch_zone").gameObject);
		if(touchZone != null){
			touchZone.OnDown -= breakIcecube;	
		}
		skeletonGraphics.state.Complete += removeIcecube;
		skeletonGraphics.timeScale = 1f;
		transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
		IsKinematic = true;
	}

	void removeIcecube (Spine.AnimationState state, int trackIndex, int loopCount) {
		skeletonGraphics.state.Complete -= removeIcecube;
       	GameObject iceEAddItem = Resources.Load("prefabs/level/purpleicecube") as GameObject;
		GameObject iceItem = Instantiate(iceEAddItem, Vector3.zero, Quaternion.identity);
        iceItem.transform.parent = transform.parent;
        // The local position set here is overwritten by the world start position on the next line.
        iceItem.transform.localPosition = new Vector3(0f, 0f, 0f);
		iceItem.transform.position = new Vector3(startpos.x, startpos.y, startpos.z);
        Destroy(this.gameObject);
    }
}
