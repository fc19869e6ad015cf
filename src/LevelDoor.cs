/*
 * Slides the child named door between a stored open and closed local position when the level's
 * open or close notifications fire. configurate builds both positions and finds the child.
 * openDoor and closeDoor set the target and a speed that covers the distance in completeTime
 * seconds, and moveDoor steps toward that target each frame until it arrives. isOpened holds the
 * requested state, so repeating the same request does nothing.
 */
using System.Collections;
using UnityEngine;

public class LevelDoor : LevelObject
{
	[HideInInspector]
	[SerializeField]
	public bool isOpened = true;

	[SerializeField]
	[HideInInspector]
	public float openPositionX;

	[SerializeField]
	[HideInInspector]
	public float openPositionY;

	[HideInInspector]
	[SerializeField]
	public float closePositionX;

	[SerializeField]
	[HideInInspector]
	public float closePositionY;

	[SerializeField]
	[HideInInspector]
	public float completeTime = 1f;

	[SerializeField]
	[HideInInspector]
	public string openVector = "left";

	public const int EVENT_OPEN_DOOR = 0;

	public const int EVENT_CLOSE_DOOR = 1;

	protected Vector2 openPosition;

	protected Vector2 closePosition;

	private Vector3 targetPosition;

	private GameObject door;

	private float speed;

	public override void configurate()
	{
		base.configurate();
		openPosition = new Vector2(openPositionX, openPositionY);
		closePosition = new Vector2(closePositionX, closePositionY);
		door = transform.Find("door").gameObject;
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_OPEN_DOOR])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_OPEN_DOOR], openDoor);
		}
		if (levelItem.ownEventsEnable[EVENT_CLOSE_DOOR])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_CLOSE_DOOR], closeDoor);
		}
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_OPEN_DOOR])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_OPEN_DOOR], openDoor);
		}
		if (levelItem.ownEventsEnable[EVENT_CLOSE_DOOR])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_CLOSE_DOOR], closeDoor);
		}
	}

	protected void openDoor(Object sender_in)
	{
		if (!isOpened)
		{
			isOpened = true;
			// The target keeps this object's own local z, not the door child's.
			targetPosition = new Vector3(openPosition.x, openPosition.y, transform.localPosition.z);
			// Speed is measured from the door's current spot, so a reversed move still lasts
			// completeTime: 3 units at completeTime 1 gives 3 units per second. A completeTime of
			// 0 makes the speed infinite, and the door jumps in one frame.
			speed = Vector3.Distance(door.transform.localPosition, targetPosition) / completeTime;
			// A move the other way still running is stopped, so one coroutine moves the door.
			StopAllCoroutines();
			StartCoroutine(moveDoor());
		}
	}

	protected void closeDoor(Object sender_in)
	{
		if (isOpened)
		{
			isOpened = false;
			targetPosition = new Vector3(closePosition.x, closePosition.y, transform.localPosition.z);
			speed = Vector3.Distance(door.transform.localPosition, targetPosition) / completeTime;
			// A move the other way still running is stopped, so one coroutine moves the door.
			StopAllCoroutines();
			StartCoroutine(moveDoor());
		}
	}

	private IEnumerator moveDoor()
	{
		while (true)
		{
			// Exact equality is reached because MoveTowards returns the target itself once the
			// remaining distance fits in one step; the yielded float just waits one frame.
			if (Vector3.Distance(door.transform.localPosition, targetPosition) == 0f)
			{
				break;
			}
			door.transform.localPosition = Vector3.MoveTowards(door.transform.localPosition, targetPosition, speed * Time.deltaTime);
			yield return Time.deltaTime;
		}
	}
}
