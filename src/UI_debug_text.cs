using UnityEngine;

public class UI_debug_text : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Shows the super_premium flag as text.
		GetComponent<tk2dTextMesh>().text = "S_P " + SavesManager.getI.super_premium.ToString();
	}

	// Update is called once per frame
	void Update () {
	
	}
}
