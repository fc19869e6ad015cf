/*
 * Gathers the LevelIcecube components beneath this object when it wakes and exposes timing ranges
 * and durations as Inspector settings.
 */
using UnityEngine;

public class LevelIcecubeManager : MonoBehaviour {

    private LevelIcecube[] cubes;
    //Settings
    public Vector2 FirstShowRandomRange = new Vector2(0.0f, 3.0f);
    public Vector2 IncreaseShowTime = new Vector2(0.0f, 0.0f);
    public Vector2 IncreaseHideTime = new Vector2(0.0f, 0.0f);
    public float FirstShowTimeToHide = 2.0f;
    public float ShowTime = 2.0f;
    public float HideTime = 1.0f; 

	// Use this for initialization
	void Awake () {
	    // The search includes this object itself but, by default, skips inactive children.
	    cubes = GetComponentsInChildren<LevelIcecube>();
	}
}
