/*
 * Component whose Start and Update have empty bodies, so it adds no behaviour.
 */
using UnityEngine;

public class LevelFirstScript : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	
	}
}
