/*
 * Deactivates its own object in Awake when the screen camera is less than twice as wide as tall,
 * e.g. 1920x1080 gives 1.78.
 */
using UnityEngine;

public class SideOverlay : MonoBehaviour {
    private static bool created = false;

	void Awake () {
	    
		if(!created)
		{
		}
		float currentAspect = (float)tk2dCamera.Instance.ScreenCamera.pixelWidth/(float)tk2dCamera.Instance.ScreenCamera.pixelHeight;

		if(currentAspect<2)
			gameObject.SetActive(false);
	}

	void OnLevelWasLoaded()
	{
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
