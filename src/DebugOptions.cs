using UnityEngine;

public class DebugOptions : MonoBehaviour {


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OpenAllLevels(){

        // Covers worlds 1 to 4 and levels 1 to 30, saving 3 as each level's result.
        for (int i = 1; i < 5; i++)
        {
            for (int j = 1; j <= 30; j++)
            {
                SavesManager.getI.saveLevelResults(i, j, 3, true, false);
            }
        }
    }
}
