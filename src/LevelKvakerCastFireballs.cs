/*
 * Plays a fireball-casting animation each time one of up to three level-configured notifications
 * arrives, then hides the skeleton when the animation completes. levelItem.ownEventsEnable,
 * indexed by the three wave constants, decides which events are listened to. Removal checks the
 * same flags, so it undoes exactly the subscriptions that were made.
 */
using System;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = System.Object;
using Object = UnityEngine.Object;

public class LevelKvakerCastFireballs : LevelObject
{
    /// <summary>
    /// Indexes into levelItem.ownEvents and ownEventsEnable; each enabled slot names a notification
    /// that triggers the cast.
    /// </summary>
    public const int EVENT_TO_ACTIVE_WAVE1 = 0;
    public const int EVENT_TO_ACTIVE_WAVE2 = 1;
    public const int EVENT_TO_ACTIVE_WAVE3 = 2;
	
    private SkeletonAnimation graphix;

    public override void configurate()
    {
        base.configurate();
        
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        graphix.enabled = false;
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE1])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE1], active);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE2])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE2], active);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE3])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE3], active);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();
        
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE1])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE1], active);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE2])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE2], active);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE3])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE3], active);
        }
    }

    private void active(Object arg)
    {
        graphix.enabled = true;
        PlaySound("Kvaker_Coming");

        // isHard forces a restart even when cast_fireball is already current, so every wave
        // replays it from the start.
        setState("cast_fireball", false, true);

        // The attack sound is requested with a 1 s delay after the arrival sound.
        DelayPlaySound("Kvaker_Attacking", 1f);

        graphix.state.Complete += completeAnim;
    }

    /// <summary>
    /// Unsubscribes itself so later casts don't stack handlers, then turns the skeleton off until
    /// the next wave.
    /// </summary>
    private void completeAnim(AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= completeAnim;

        graphix.enabled = false;
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
	    if (graphix.AnimationName == name_in && !isHard)
		    return;

	    graphix.gameObject.SetActive(false);
	    var useFlipX = graphix.skeleton.flipX;
	    graphix.loop = isLoop_in;
	    graphix.AnimationName = name_in;
	    graphix.Reset();
	    graphix.skeleton.flipX = useFlipX;
	    graphix.gameObject.SetActive(true);
    }
}
