/*
 * Drives the tiled door from one toggle notification and, when isNeedDoorOnOffBtn is set, from a
 * scene button named DoorOnOffBtn: pressing it closes the door, and releasing it halts the move.
 */
using UnityEngine;

public class LevelTiledDoorSwitch : LevelTiledDoor
{
	public const int EVENT_SWITCH_DOOR = 0;

	public bool isNeedDoorOnOffBtn;

	private LevelPhysicsButton buttonStopContinue;

	public override void configurate()
	{
		base.configurate();
		if (isNeedDoorOnOffBtn)
		{
			buttonStopContinue = GameObject.Find("DoorOnOffBtn").GetComponent<LevelPhysicsButton>();
			buttonStopContinue.onPressed_evnt += customContinueClosing;
			buttonStopContinue.onUnpressed_evnt += customStopClosing;
		}
	}

	/// <summary>
	/// Replaces the base registration without calling it, so only ownEvents[0] is listened to and
	/// ownEventsEnable is not checked.
	/// </summary>
	public override void addEventsToNotificationCenter()
	{
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_SWITCH_DOOR], switchDoor);
	}

	protected override void removeEventsFromNotificationCenter()
	{
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_SWITCH_DOOR], switchDoor);
	}

	public void switchDoor(Object sender_in)
	{
		if (!isOpened)
		{
			openDoor(this);
		}
		else
		{
			closeDoor(this);
		}
	}

	private void customStopClosing(LevelPhysicsButton button_in)
	{
		stopDoorMoving();
		// Marked open so that the next press passes closeDoor's isOpened check and resumes from
		// the current size.
		isOpened = true;
	}

	private void customContinueClosing(LevelPhysicsButton button_in)
	{
		closeDoor(this);
	}
}
