/*
 * Begins loading the scene GlobalScenesManager names and shows reload_layer. For Level scenes the
 * layer shows only with the reload or black flag. Then it posts will_change_scene if a
 * PlaylistController exists.
 */
using UnityEngine;

public class GamePreloader : MonoBehaviour {
    // Use this for initialization
    void Start () {
		tk2dSystem.CurrentPlatform="1x";
		if (GlobalScenesManager.instance.currentLevel.Contains ("Level")) {
			GameObject.Find ("reload_layer").SetActive(GlobalScenesManager.instance.isReloaded || GlobalScenesManager.instance.isBlack);
		}else {
			GameObject.Find ("reload_layer").SetActive(true);
		}
        Application.LoadLevelAsync(GlobalScenesManager.instance.currentLevel);
        if (GameObject.Find("PlaylistController"))
        {
            NotificationCenter.getI.postNotification("will_change_scene", null);
        }
	}
}
