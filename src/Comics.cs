using UnityEngine;
using Spine;

public class Comics : MonoBehaviour {
	public tk2dUIItem skipButton;
	public SkeletonAnimation anim;
	private bool isFirstLevelOfRoom;
	public RestartLayer restartLayer;
	
	public Comics () {}
	void Start () {
		// Level 1 of a room plays the room's opening cutscene, any other level its closing one;
		// the chapter number completes the name, e.g. chapter 2 gives "start_room_2".
		string animNameStart = Game.getI.currentLevel == 1 ? "start_room_" : "finish_room_";
		animNameStart += Game.getI.currentChapter;

		isFirstLevelOfRoom = Game.getI.currentLevel == 1;

		anim.AnimationName = animNameStart;
		// Applying the name and resetting right away makes the first frame show the chosen
		// cutscene instead of whatever the skeleton held.
		anim.LateUpdate();
		anim.Reset();

		// saundtrack hook
		if (GameObject.Find("PlaylistController")) {
			GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>().ReceiveEvent("fadeout", Vector3.zero);
		}
		
		
		// Handlers are attached only after the reset, so the reset cannot raise End and finish
		// early.
		anim.state.End += onAnimationEnd;
		skipButton.OnUp += onSkip;
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			onSkip();
		}
	}

	void onSkip() {
		// Unhooking first keeps a later End from calling finish a second time after a skip.
		anim.state.End -= onAnimationEnd;
		if (GameObject.Find("PlaylistController")) {
			GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>().ReceiveEvent("fadein", Vector3.zero);
		}
		finish();
	}

	void onAnimationEnd (Spine.AnimationState state, int trackIndex) {
		finish();
		anim.state.End -= onAnimationEnd;
		if (GameObject.Find("PlaylistController")) {
			GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>().ReceiveEvent("fadein", Vector3.zero);
		}
	}

	void finish () {
		// The scene change waits for the restart layer to finish showing, so the switch happens
		// behind it; a second skip binds it no second time.
		restartLayer.onShowed_evnt -= restartLayerShowed;
		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show();
	}

	void restartLayerShowed (RestartLayer layer_in) {
		// Once: a second show of the layer finds it unbound.
		restartLayer.onShowed_evnt -= restartLayerShowed;
		if (isFirstLevelOfRoom) {
			GlobalScenesManager.instance.loadLevel(true);
		} else {
			// The chapter is capped at 4, the last one, so the closing cutscene of the last chapter
			// keeps the player on it at level 1.
			Game.getI.currentChapter ++;
			if (Game.getI.currentChapter > 4) {
				Game.getI.currentChapter = 4;
			}
			Game.getI.currentLevel = 1;
			if (GameObject.Find("PlaylistController")) {
				GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>().ReceiveEvent("fadeout", Vector3.zero);
			}
			GlobalScenesManager.instance.toRoomsMenu(this);
		}	
	}
}
