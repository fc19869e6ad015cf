using UnityEngine;

/// <summary>
/// Base for level objects; the flags and arrays are filled in the Editor and read by subclasses.
/// </summary>
public class LevelItem : MonoBehaviour
{
	public GameObject itemContent;
	public GameObject rigidbodyObject;

	[SerializeField,HideInInspector] public bool isGraphixObject = false;
	[SerializeField,HideInInspector] public bool isHideGraphix = false;
	[SerializeField, HideInInspector] public int graphixType;
	
	[SerializeField,HideInInspector] public bool isPhysicsObject = false;
	[SerializeField,HideInInspector] public bool isHidePhysix = false;
	[SerializeField, HideInInspector] public int objectType;
	
	[SerializeField,HideInInspector] public bool isEventsObject = false;
	[SerializeField,HideInInspector] public bool isHideEvents = false;
	[SerializeField,HideInInspector] public string[] sendEvents = new string[0]; // list of events, that itemLevel will send
	[SerializeField,HideInInspector] public string[] ownEvents = new string[0]; // list of events that exist in each itemLevel
	[SerializeField,HideInInspector] public bool[] sendEventsEnable = new bool[0]; // not need in level it need for Editor
	[SerializeField,HideInInspector] public bool[] ownEventsEnable = new bool[0]; // not need in level but it need for Editor
	[SerializeField,HideInInspector] public bool isDebugUp = true;

	void Start ()
	{
		// Called in Start, so event subscriptions happen only after every Awake has run.
		configurate ();
	}

	public virtual void configurate ()
	{
		if (isEventsObject) {
			addEventsToNotificationCenter ();
		}
	}

	#region EVENT METHODS
	/// <summary>
	/// Does nothing here; subclasses override it to subscribe to their ownEvents through
	/// NotificationCenter.
	/// </summary>
	public virtual void addEventsToNotificationCenter ()
	{
	}
	#endregion

}
