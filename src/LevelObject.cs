/*
 * Base for level objects. Start calls configurate, which fetches the LevelItem and subscribes to
 * notifications only for events objects. OnDestroy always calls the removal hook, fetching the
 * LevelItem first if configurate never ran. Sounds go through SoundsManager unless EnableSounds is
 * off.
 */
using UnityEngine;
using System.Collections;

public class LevelObject : MonoBehaviour {
	[SerializeField] public string objectPrefabPath;
	[HideInInspector] public LevelItem levelItem;

	bool isKinematic = false;

	public bool isRefreshAll = true;
	public bool EnableSounds = true; 
	
	/// <summary>
	/// Setting it also zeroes the Rigidbody2D's velocity.
	/// </summary>
	public bool IsKinematic {
		get {
			return isKinematic;
		} set {
			isKinematic = value;
			GetComponent<Rigidbody2D>().isKinematic = isKinematic;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}


	private void Start() {
		configurate();
	}

	public virtual void configurate() {
		levelItem = GetComponent<LevelItem>();
		if (levelItem.isEventsObject) {
			addEventsToNotificationCenter();
		}
	}

	public virtual void addEventsToNotificationCenter() {
		return;
	}

	private void OnDestroy() {
		if (levelItem == null) {
			levelItem = GetComponent<LevelItem>();
		}
		removeEventsFromNotificationCenter();
	}

	protected virtual void removeEventsFromNotificationCenter() {
		return;
	}

	public virtual void PlaySound(string _name) {
		if(!EnableSounds) {
			return;
		}
		SoundsManager.getI().callAction(_name);
	}

	public virtual void DelayPlaySound(string _name, float delay) 
	{
		if(!EnableSounds) 
		{
			return;
		}
		// EnableSounds is checked at call time, not when the delayed sound plays.
		StartCoroutine(delaysound(_name, delay));
	}

	IEnumerator delaysound(string _name, float delay)
	{
		yield return new WaitForSeconds(delay);
		SoundsManager.getI().callAction(_name);
	}

	public static void SetKinematic(Rigidbody2D body)
	{
		body.isKinematic = true;
		body.velocity = Vector2.zero;
	}
}
