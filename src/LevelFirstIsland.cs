/*
 * Scripts the first island's ending. An ice sound plays 3 s after configurate. If bob enters the
 * trigger while the door button by the exit is pressed, the frog wakes up and the arrows fly, with
 * an impact sound 0.8 s later. Update polls bob reaching the exit and makes the frog cry once.
 */
using UnityEngine;
using Spine;

public class LevelFirstIsland : LevelObject
{
	private SkeletonAnimation graphix;
	private LevelTrigger trigger;
	private LevelFrog frog;
	private SkeletonAnimation arrows;
	private BobController bob;
	private bool showCry;

	public LevelFirstIsland ()
	{
	}

	public override void configurate ()
	{
		base.configurate ();
		graphix = transform.Find ("graphics").GetComponent<SkeletonAnimation> ();
		frog = GameObject.Find ("frog").GetComponent<LevelFrog> ();
		arrows = GameObject.Find ("arrows").gameObject.transform.Find ("graphics").GetComponent<SkeletonAnimation> ();
		bob = GameObject.Find ("bob").GetComponent<BobController> ();
		trigger = GameObject.Find ("Trigger").GetComponent<LevelTrigger> ();
		trigger.onColliderEnter_evnt += onEnterTrigger;

		Invoke ("PlaySoundsInLevel", 3f);
	}

	private void PlaySoundsInLevel ()
	{
		PlaySound ("Ice_Melts");
	}

	private void onEnterTrigger (Collider2D obj)
	{
		// The handler stays subscribed, so every entry by an object named bob while the button
		// reports pressed replays the sequence.
		if (obj.name == "bob") {
			if (GameObject.Find ("Button Door Next To Exit").GetComponent<LevelPhysicsButton> ().pressed ()) {
				frog.AfterSleepToGo ();
				arrows.AnimationName = "fly";
				arrows.Reset ();
				Invoke ("arrowsound", 0.8f);
			}
		}
	}

	private void arrowsound ()
	{
		PlaySound ("Spear_Impact");
	}
	
	private void Update ()
	{
		// showCry latches after the first time, so Crying is called only once even though Update
		// keeps polling.
		if (bob.isBobInExit && !showCry) {
			showCry = true;
			frog.Crying ();
		}
	}

	private void endAnimation (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= endAnimation;
		graphix.gameObject.SetActive (false);
	}

	/// <summary>
	/// Skips a repeat unless isHard is set, and keeps flipX across Reset.
	/// </summary>
	public void setState (string name_in, bool isLoop_in = true, bool isHard = false)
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
