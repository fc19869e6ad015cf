/*
 * Sets one level button's look and tap state from saved data: a per-chapter open or closed
 * background, a puzzle icon, a star sprite and a number label. It also stores levelNum, which the
 * chooser reads when the item is tapped.
 */
using UnityEngine;

public class UI_ChooseLevelsItem : MonoBehaviour {

	public string path;

	public tk2dTextMesh levelNumTxt;
	public tk2dSprite stars;
	public tk2dSprite puzzle;

	public int levelNum;
	
    public void configurate(bool isLocked_in, int starsState_in, int puzzleNum_in, string puzzleState_in, int levelNum_in, int chapterNum_in) {
        // Both "true" and "new" count as a collected puzzle piece.
        bool taked = puzzleState_in == "true" || puzzleState_in == "new" ? true : false;

        // The chapter number is appended, so a locked item in chapter 2 uses "pl_lev_close_r2".
        string spriteName = isLocked_in ? "pl_lev_close_r" : "pl_lev_open_r";
        spriteName += chapterNum_in;
        GetComponent<tk2dSprite>().SetSprite(spriteName);

        // -1 means the level has no puzzle piece; otherwise the icon is shown only on unlocked
        // items.
        if (puzzleNum_in == -1) {
            puzzle.gameObject.SetActive(false);
        } else {
            puzzle.gameObject.SetActive(!isLocked_in);
            string puzzleStateImageName = "puzzle_fo_pl_lev_";
            puzzleStateImageName += taked ? "yes" : "no";
            puzzle.SetSprite(puzzleStateImageName);
        }

        stars.SetSprite("star_fo_pl_lev_" + starsState_in);

        levelNumTxt.text = "" + levelNum_in;
        levelNumTxt.Commit();

        levelNum = levelNum_in;


        stars.gameObject.SetActive(!isLocked_in);
        // Locked items lose their collider, so they cannot be tapped, and their stars and number
        // are hidden.
        GetComponent<BoxCollider>().enabled = !isLocked_in;
        levelNumTxt.gameObject.SetActive(!isLocked_in);
    }

	
	
}
