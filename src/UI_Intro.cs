/*
 * Plays the intro skeleton animation, then leaves for the main menu after HideIntro seconds or at
 * the first key press, whichever comes first. startLoadMainMenu shows a RestartLayer and loads the
 * menu one second later.
 */
using UnityEngine;
using Spine;

public class UI_Intro : MonoBehaviour {
	bool isWillOutNow = false;

	public float HideIntro = 1;


	void Start () {
		SkeletonAnimation a = GetComponent<SkeletonAnimation> ();

		a.state.ClearTracks ();
		TrackEntry t = a.state.AddAnimation (0, "animation", false, 0);

		// The track starts 4 seconds in and plays at four times normal speed.
		t.Time = 4f;
		t.TimeScale = 4f;


		a.skeleton.Update (Time.deltaTime);
		a.skeleton.UpdateWorldTransform ();
		Invoke("SetHideIntro",HideIntro);
	}
	
	void Update () {
	
		// isWillOutNow keeps later key presses from starting the exit again.
		if (Input.anyKeyDown && !isWillOutNow) {
						startLoadMainMenu (null, -1);
				}
	}



	void SetHideIntro () {
		startLoadMainMenu (null, -1);
	}

	void startLoadMainMenu (Spine.AnimationState state, int trackIndex) {

		GetComponent<SkeletonAnimation>().state.End -= startLoadMainMenu;
		// A key press before the timer leaves the menu to load once.
		CancelInvoke("SetHideIntro");
		isWillOutNow = true;
		RestartLayer.add (false, true);
		Invoke("loadMainMenu",1f);
	}
	


	void loadMainMenu () {
		GlobalScenesManager.instance.toMainMenu(this);
	}
	
}
