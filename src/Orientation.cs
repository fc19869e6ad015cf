using UnityEngine;

public class Orientation : MonoBehaviour {

	// Use this for initialization

    void Awake()
    {
        // Forcing LandscapeLeft first gives Start a fixed landscape state to switch from to
        // auto-rotation.
        Screen.orientation = ScreenOrientation.LandscapeLeft; // fix bug unity with landscapeLeft on some iOS
    }

	void Start ()
    {
        // Auto-rotation is limited to the two landscape sides.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
