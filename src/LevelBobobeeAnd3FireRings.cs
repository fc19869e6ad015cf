/*
 * Keeps a set of objects hidden from Start until the notification named by event_name arrives,
 * then shows them all.
 */
using UnityEngine;

public class LevelBobobeeAnd3FireRings : MonoBehaviour {
	public GameObject[] activateObjects;
	public string event_name;

	// Use this for initialization

	void Awake()
	{
		NotificationCenter.getI.addCallback(event_name, EventActivateObjects);
	}

	void Start () {
		// An event that arrives after Awake but before Start is undone here.
		foreach(var obj in activateObjects)
			obj.SetActive(false);
	}

	void OnDestroy()
	{
		NotificationCenter.getI.removeCallback(event_name, EventActivateObjects);
	}

	void EventActivateObjects(Object arg)
	{
		foreach(var obj in activateObjects)
			obj.SetActive(true);
	}
}
