/*
 * Posts Activate_Gear_Door2 once stars named Star2 and Star3 have both been collected, listening
 * for star_collected from Start until the object is destroyed.
 */
using UnityEngine;

public class LevelTutorialFour : MonoBehaviour {

    bool starOneIsCollected = false,
         starTwoIsCollected = false;


	
	void Start () {
        NotificationCenter.getI.addCallback("star_collected", onStarCollected); 
	}


    void onStarCollected(Object sender_in)
    {
        // Star1 is ignored; because the flags are never cleared, every later collection of a star
        // not named Star1 posts the door notification again.
        if ((sender_in as LevelCollectableStar).name == "Star1") return;
        if ((sender_in as LevelCollectableStar).name == "Star2") starOneIsCollected = true;
        if ((sender_in as LevelCollectableStar).name == "Star3") starTwoIsCollected = true;
        if (starOneIsCollected && starTwoIsCollected) NotificationCenter.getI.postNotification("Activate_Gear_Door2", this);
    }


    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("star_collected", onStarCollected); 
    }
}
