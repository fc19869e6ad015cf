using UnityEngine;

public class UI_CorrectUtil : MonoBehaviour {
	[HideInInspector][SerializeField]
	private int numOfAnchor;
    string[] anchorNames  = new string[] {"LowerCenter", "LowerLeft", "LowerRight", "MiddleCenter", "MiddleLeft", "MiddleRight", "UpperCenter", "UpperLeft", "UpperRight" };
	// Use this for initialization
	void Start () {
		// numOfAnchor indexes anchorNames, so it must be 0 to 8. Only x and y follow the anchor; z
		// stays as it was.
		Vector3 v3=tk2dCamera.Instance.transform.Find("Anchor ("+anchorNames[numOfAnchor]+")").position;
		transform.position=new Vector3(v3.x, v3.y, transform.position.z);
	}
}
