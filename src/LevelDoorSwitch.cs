/*
 * This door toggles on a single event: the first name in the level item's ownEvents is bound to
 * switchDoor, which closes an open door and opens a closed one.
 */
using UnityEngine;

public class LevelDoorSwitch : LevelDoor
{
	public const int EVENT_SWITCH_DOOR = 0;

	public override void addEventsToNotificationCenter ()
	{
		NotificationCenter.getI.addCallback (levelItem.ownEvents [0], switchDoor);
	}
	
	protected override void removeEventsFromNotificationCenter ()
	{
		NotificationCenter.getI.removeCallback (levelItem.ownEvents [0], switchDoor);
	}
	
	#region EVENT IN ITEM LEVEL
	private void switchDoor (Object sender_in)
	{
		if (isOpened)
			closeDoor (this);
		else 
			openDoor (this);
	}
	#endregion
}
