using UnityEngine;

/// <summary>
/// Empty component; it only marks an object.
/// </summary>
public class LevelFakeExitPointer : MonoBehaviour {

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}
