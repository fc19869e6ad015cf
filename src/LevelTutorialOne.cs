/*
 * Scripts the first tutorial scene from Start: the TV switches to a looping "working" animation
 * after its first animation completes, bob starts in pajamas in the sink, and a hidden bird
 * appears when the plate reaches its trigger. The Open_Screen_Door notification swaps bob to the
 * "easy" skin and sends him walking.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class LevelTutorialOne : MonoBehaviour {

	private SkeletonAnimation tv;
	private SkeletonAnimation fly_bird2;
	private LevelTrigger trigger_bird;

	void Start () 
	{
		tv = GameObject.Find("tv_anim").transform.Find("graphics").GetComponent<SkeletonAnimation>();
		tv.state.Complete += completeTvOn;

		fly_bird2 = GameObject.Find("fly_bird2").transform.Find("graphics").GetComponent<SkeletonAnimation>();
		fly_bird2.transform.parent.gameObject.SetActive (false);

		GameObject.Find("bob").GetComponent<BobController> ().specialSkin = "pajamas";
		GameObject.Find("bob").GetComponent<BobController> ().changeState ("in_sink_statics", true);

		trigger_bird = GameObject.Find("bird_trigger").GetComponent<LevelTrigger>();
		trigger_bird.onColliderEnter_evnt += forbirdtrigger;

		NotificationCenter.getI.addCallback ("Open_Screen_Door", onScreenOpened);
	}

	void onScreenOpened(object sender)
	{
		SavesManager.getI.setCurrentSkin("easy");
		GameObject.Find("bob").GetComponent<BobController> ().specialSkin = string.Empty;
		GameObject.Find ("bob").GetComponent<BobController> ().changeState ("go", true);
		NotificationCenter.getI.removeCallback ("Open_Screen_Door", onScreenOpened);
	}
		
	void completeTvOn(Spine.AnimationState state, int trackIndex, int loopCoun)
	{
		tv.state.Complete -= completeTvOn;
		tv.AnimationName = "working";
		tv.loop = true;
		tv.Reset();
	}

	/// <summary>
	/// The handler removes itself before checking the collider, so only the first contact counts;
	/// if that contact is not the plate, the bird stays hidden.
	/// </summary>
	void forbirdtrigger(Collider2D collider_in)
	{
		trigger_bird.onColliderEnter_evnt -= forbirdtrigger;
		if (collider_in.transform.parent.parent.name == "plate")
		{
			fly_bird2.transform.parent.gameObject.SetActive (true);
			fly_bird2.AnimationName = "flying";
			fly_bird2.Reset ();
			SoundsManager.getI ().callAction ("bird"); 
			fly_bird2.state.Complete += birdeating;
		}
	}

	void birdeating(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		fly_bird2.state.Complete -= birdeating;
		fly_bird2.AnimationName = "sits";
		fly_bird2.loop = true;
		fly_bird2.Reset ();
	}

	/// <summary>
	/// Removes the callback again in case the door never opened while this object lived.
	/// </summary>
	void OnDestroy()
	{
		NotificationCenter.getI.removeCallback ("Open_Screen_Door", onScreenOpened);
		fly_bird2 = null;
	}
}
