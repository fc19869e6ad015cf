/*
 * Lets notifications switch a level object's rigidbody between kinematic and dynamic. Callbacks
 * for the two own events are registered with the notification center and later removed, each only
 * when it is enabled in levelItem.ownEventsEnable.
 */
using UnityEngine;

public class LevelPhysicsObject : LevelObject {

	/// <summary>
	/// Indexes into levelItem.ownEvents; EVENT_ON_DINAMIC instead indexes the separate sendEvents
	/// table.
	/// </summary>
	public const int EVENT_TO_DINAMIC = 0;
	public const int EVENT_TO_KINEMATIC = 1;

	public const int EVENT_ON_DINAMIC = 0;

	public override void configurate () {

		base.configurate();
	
	}

	public override void addEventsToNotificationCenter () {

		base.addEventsToNotificationCenter();

		if (levelItem.ownEventsEnable[EVENT_TO_DINAMIC])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_DINAMIC], toDinamic);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_KINEMATIC])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_KINEMATIC], toKinematic);
		}

	}

	override protected void removeEventsFromNotificationCenter () {

		// Calls base.configurate while levelItem is still null, before the levelItem event tables
		// below are read.
		if(levelItem == null) {base.configurate();}

		base.removeEventsFromNotificationCenter();

		if (levelItem.ownEventsEnable[EVENT_TO_DINAMIC])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_DINAMIC], toDinamic);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_KINEMATIC])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_KINEMATIC], toKinematic);
		}
	}

	protected void toKinematic(System.Object sender_in)
	{
		// Zeroing the velocity along with going kinematic leaves the body standing still.
		levelItem.rigidbodyObject.GetComponent<Rigidbody2D>().isKinematic = true;
		levelItem.rigidbodyObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	protected void toDinamic(System.Object sender_in)
	{
		// Only the switch to dynamic is announced.
		levelItem.rigidbodyObject.GetComponent<Rigidbody2D>().isKinematic = false;

		if (levelItem.sendEventsEnable[EVENT_ON_DINAMIC])
        {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_DINAMIC], this);
        }
	}
}
