/*
 * Plays a comic's intro or outro music once at scene start by sending an event to the
 * PlaylistController's EventSounds, but only if music is enabled in saves.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ComicsMusicController : MonoBehaviour
{
		private PlaylistController plc;
	
		private void Start ()
		{
				//check, is music needed in options
				if (!SavesManager.getI.getMusic ())
						return;
		
				if (GameObject.Find ("PlaylistController")) {
						plc = (GameObject.Find ("PlaylistController") as GameObject).GetComponent<PlaylistController> ();
						if (plc) {
								//intro and outro comic music
								if (Game.getI.currentLevel == 1) {
										// In chapter 2, level 1 sends "intro2" and level 25 sends
										// "outro2"; other levels send nothing.
										plc.gameObject.GetComponent<EventSounds> ().ReceiveEvent ("intro" + Game.getI.currentChapter, Vector3.zero);
								} else if (Game.getI.currentLevel == 25) {
										plc.gameObject.GetComponent<EventSounds> ().ReceiveEvent ("outro" + Game.getI.currentChapter, Vector3.zero);
								}
						}
				}		
		
		}
	
}
