using UnityEngine;

public class CustomURLButton : MonoBehaviour {
    public string customUrl;
	// Use this for initialization
	void Start () {
		// Opens customUrl on press down, not on release.
		GetComponent<tk2dUIItem>().OnDown+=gotoUrl;
	}
	
	void gotoUrl () {
		Application.OpenURL(customUrl);
	}
}
