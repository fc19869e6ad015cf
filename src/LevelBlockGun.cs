/*
 * Destroys a block on its first crash call: it plays the one-shot "destroyed" animation and turns
 * its collider off at once. When the animation's End event fires, it posts its EVENT_IS_PRESSED
 * send event if enabled and destroys the object. isCrashed turns later crash calls into no-ops,
 * and configurate must run first to find the graphics.
 */
using UnityEngine;
using Spine;


public class LevelBlockGun : LevelObject
{
    public const int EVENT_IS_PRESSED = 0;

    private SkeletonAnimation graphix;

    private bool isCrashed;

   

    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();        
    }

    public void crash()
    {
        if (isCrashed)
        {
            return;
        }

        isCrashed = true;

        PlaySound("GunBlock_Crash");

        setState("destroyed", false);
        transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
        // The handler is attached only on the first crash, so the event and Destroy happen once.
        graphix.state.End += onCrashed;
    }

    private void onCrashed(Spine.AnimationState state, int trackIndex)
    {
        if (levelItem.sendEventsEnable[EVENT_IS_PRESSED])
        {            
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
        }


        // Unsubscribed before Destroy so the animation state no longer calls back into this
        // object.
        graphix.state.End -= onCrashed;
        Destroy(gameObject);
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Setting the current animation again does nothing unless isHard forces a restart.
        if (graphix.AnimationName == name_in && !isHard)
        {
            return;
        }

        graphix.gameObject.SetActive(false);

        bool isFlip = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlip;

        graphix.gameObject.SetActive(true);
    }
}
