/*
 * Relays enters on its first collider. Every enter is forwarded to onColliderEnter_evnt, and a
 * hero sensor enter also posts the configured send event and raises onBobEnter_evnt. Its own
 * notifications switch this listening off and back on.
 */
using UnityEngine;
using Com.Garlarix.Autogeneration;

public class LevelTrigger : LevelObject
{
    /// <summary>
    /// The TO constants index levelItem.ownEvents and the ON constants index levelItem.sendEvents,
    /// so equal values do not clash.
    /// </summary>
    public const int EVENT_TO_ACTIVE = 0;

    public const int EVENT_TO_NOT_ACTIVE = 1;

    public const int EVENT_ON_BOB_ENTER = 0;

    public const int EVENT_ON_BOB_EXIT = 1;

    public event System.Action<Collider2D> onColliderEnter_evnt;

    public event System.Action<Collider2D> onBobEnter_evnt;

    private ColliderExtension colliderExtension;

    public override void configurate()
    {
        base.configurate();

        colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();

        colliderExtension.onColliderEnter_evnt += onColliderEnter;
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], active);
        }
        
        if (levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], nonActive);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], active);
        }
        
        if (levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], nonActive);
        }
    }

    /// <summary>
    /// The generic event fires before the hero check, so its listeners see every collider, the
    /// hero's included.
    /// </summary>
    protected virtual void onColliderEnter(Collider2D collider_in)
    {
        if (onColliderEnter_evnt != null)
        {
            onColliderEnter_evnt(collider_in);
        }

        if (collider_in.name == "sensor")
        {
            if (collider_in.transform.parent.name == "bob")
            {
                // The notification is posted before onBobEnter_evnt is raised.
                if (levelItem.sendEventsEnable[EVENT_ON_BOB_ENTER])
                {
                    NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_BOB_ENTER], this);
                }

                if (onBobEnter_evnt != null)
                {
                    onBobEnter_evnt(collider_in);
                }
            }
        }
    }

    /// <summary>
    /// While unsubscribed, the trigger ignores all enters, including the generic relay.
    /// </summary>
    private void nonActive(object sender)
    {
        colliderExtension.onColliderEnter_evnt -= onColliderEnter;
    }

    private void active(object sender)
    {
        // Removing before adding keeps a single subscription when active arrives twice or while
        // the trigger is already listening.
        colliderExtension.onColliderEnter_evnt -= onColliderEnter;
        colliderExtension.onColliderEnter_evnt += onColliderEnter;
    }
}
