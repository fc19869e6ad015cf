/*
 * Button that stays hidden unless the secret-button save flag is set; a press adds two lives and
 * opens the levels menu of currentchapter.
 */
using UnityEngine;

public class DebugCheatBob : MonoBehaviour {
	public int currentchapter = 1;

	void Awake () {
		if (!SavesManager.getI.SecretButton) gameObject.SetActive(false);
	}

	void Start () {
		GetComponent<tk2dUIItem> ().OnDown += DebugCheatBob_OnDown;
	}

	void DebugCheatBob_OnDown ()
	{
		Game.getI.currentChapter = currentchapter;
		Free2PlayManager.instance.AddLife (2);
		GlobalScenesManager.instance.toLevelsMenu (this);
	}

	void Update () {}
}
