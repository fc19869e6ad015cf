/*
 * Shows the current chapter and level; chapter 2, level 5 reads "2 - 5".
 */
using UnityEngine;
using Spine; 

public class UI_LevelNumAnim : MonoBehaviour {

	
	void Start () {
				GetComponent<tk2dTextMesh> ().text = Game.getI.currentChapter + " - " + Game.getI.currentLevel;
				GetComponent<tk2dTextMesh> ().Commit ();
		}

}
