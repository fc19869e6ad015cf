/*
 * A level object that, on willson_above_frog, resets its rotation, plays a sound, notifies the
 * frog, then unsubscribes and destroys itself.
 */
using UnityEngine;

public class LevelWillson : LevelObject
{

    LevelFrog frog;

    override public void configurate()
    {
        base.configurate();
        // Needs a scene object named frog with a LevelFrog component, otherwise this throws.
        frog = GameObject.Find("frog").GetComponent<LevelFrog>();
    }

    override public void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();
        NotificationCenter.getI.addCallback("willson_above_frog", fall_willson);
    }

    override protected void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();
        NotificationCenter.getI.removeCallback("willson_above_frog", fall_willson);
    }

    void fall_willson(Object arg)
    {
        gameObject.transform.Rotate(Vector3.zero);
        gameObject.transform.localRotation = Quaternion.identity;
        PlaySound("animal3_freedom");
        frog.fall_willson();
        // The callback is removed before Destroy so later willson_above_frog notifications do not
        // reach this object.
        removeEventsFromNotificationCenter();
        Destroy(gameObject);
    }
}
