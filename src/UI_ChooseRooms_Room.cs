/*
 * Shows one chapter panel from its save node. Opened panels get their picture and their star and
 * puzzle counts; locked ones get a closed picture and the number of stars needed to open them.
 * refresh rereads the saves each time. The first refresh after a chapter becomes available plays
 * the Spine unlock animation once and marks the save so it isn't repeated, and unlockAnimShowed
 * restores the panel when the animation ends.
 */
using System;
using UnityEngine;
using Spine;

public class UI_ChooseRooms_Room : MonoBehaviour
{
	public bool isAvailable;
	public bool isRoom;
	public bool ComingSoon = false;
    public int chapterNum;
	
	/// <summary>
	/// Filled by refresh from the saves; UI_ChooseRooms reads it for the locked-chapter message.
	/// </summary>
	[HideInInspector]
	public int needStarsToUnlock;
	
	private tk2dTextMesh chapterNameTxt;
	private tk2dTextMesh starsTxt;
    private tk2dTextMesh puzzlesTxt;

    private tk2dSprite back;

	private GameObject lockedStars;
	
	//saves
	private int roomLevelStarsSaves;
    private System.Xml.XmlNode roomSaves;

    public SkeletonAnimation unlockAnim;
	
	private void Start () 
	{
		chapterNameTxt = transform.Find("name_txt").GetComponent<tk2dTextMesh>();
		starsTxt = transform.Find("stars_txt").GetComponent<tk2dTextMesh>();
        puzzlesTxt = transform.Find("puzzles_txt").GetComponent<tk2dTextMesh>();

        back = transform.Find("back").GetComponent<tk2dSprite>();

		lockedStars = transform.Find("stars_locked").gameObject;

		// A panel counts as a room by its name. The chapter number is the single digit at index 5,
		// so "room_3" gives 3 and "room_0_learning" gives 0. A name shorter than 6 characters, or
		// without a digit there, makes Start throw.
		if(name.Contains("room"))
		{
			isRoom = true;
		}
		chapterNum = Convert.ToInt32(name.Substring(5, 1));

		refresh();
	}
	
	private void loadRoomSaves()
	{
		roomSaves = SavesManager.getI.getRoomSaves(chapterNum);
		roomLevelStarsSaves = SavesManager.getI.getRoomsFree2PlaySaves(chapterNum);
        // Availability is parsed from the is_available attribute string of the room's save node.
        isAvailable = Convert.ToBoolean(roomSaves.Attributes["is_available"].Value);
	}

	public void refresh()
	{
		loadRoomSaves();
		
		if(isAvailable)
		{
			// The flag is saved before the animation plays, so the animation runs only once even
			// if the scene closes partway through.
			if(roomSaves.Attributes["unlock_anim_showed"].Value == "false")
			{
                SoundsManager.getI().callAction("chapter_unlock");
                transform.Find("back").gameObject.SetActive(false);
                roomSaves.Attributes["unlock_anim_showed"].Value = "true";
				SavesManager.getI.save();
                starsTxt.gameObject.SetActive(false);
                puzzlesTxt.gameObject.SetActive(false);
				unlockAnim.gameObject.SetActive(true);
                unlockAnim.state.End += unlockAnimShowed;				
			}

			back.SetSprite("plashka_room_" + chapterNum);
			// Chapter 0 has 3 stars and no puzzle count; the other chapters have 90 stars and 12
			// puzzles.
			if(chapterNum == 0)
			{
				starsTxt.text = roomCollectedStars() + "/" + 3;
			}
			else
			{
				starsTxt.text = roomCollectedStars() + "/" + (90);
                puzzlesTxt.text = roomCollectedPuzzles() + "/" + (12);
                puzzlesTxt.Commit();
            }
            starsTxt.Commit();
           lockedStars.SetActive(false);
		}
		else
		{
			// For a locked room, the value from getRoomsFree2PlaySaves is shown as the number of
			// stars needed to open it.
			needStarsToUnlock = roomLevelStarsSaves;

			lockedStars.GetComponent<tk2dTextMesh>().text = roomLevelStarsSaves.ToString();
			lockedStars.GetComponent<tk2dTextMesh>().Commit();
			
			starsTxt.gameObject.SetActive(false);
            puzzlesTxt.gameObject.SetActive(false);

			back.SetSprite("plashka_room_" + chapterNum + "_close");
		}
	}
	private void unlockAnimShowed(Spine.AnimationState ReadState, int trackIndex)
	{
        transform.Find("back").gameObject.SetActive(true);

		unlockAnim.state.End -= unlockAnimShowed;
		unlockAnim.gameObject.SetActive(false);

		starsTxt.gameObject.SetActive(true);
        puzzlesTxt.gameObject.SetActive(true);
    }
	
	public int roomCollectedStars()
	{
        // Reloads the saves so the sum is current when UI_ChooseRooms calls this. It adds the
        // stars attribute of each child node, so a node with no children gives 0.
        loadRoomSaves();

        int collectedStars = 0;
		
		for (int i = 0; i < roomSaves.ChildNodes.Count; i++)
		{
			collectedStars += Convert.ToInt32(roomSaves.ChildNodes[i].Attributes["stars"].Value);
		}

        return collectedStars;
	}

    private int roomCollectedPuzzles()
    {
        int countPuzzlesTaked = 0;

        for (int i = 0; i < roomSaves.ChildNodes.Count; i++)
        {
            // A puzzle counts when puzzle_taked is "true" or "new". This reads the node loaded by
            // the latest loadRoomSaves.
            countPuzzlesTaked += roomSaves.ChildNodes[i].Attributes["puzzle_taked"].Value == "true" || roomSaves.ChildNodes[i].Attributes["puzzle_taked"].Value == "new" ? 1 : 0;
        }

        return countPuzzlesTaked;
    }
}
