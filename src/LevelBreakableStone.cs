/*
 * A stone that breaks on its first tap. breakStone plays "click_1" once and at once removes the
 * touch zone and the Rigidbody2D and turns the collider off. When Spine reports the animation
 * complete, it posts its EVENT_IS_PRESSED send event if enabled and destroys the stone.
 */
using UnityEngine;
using Spine;

public class LevelBreakableStone : LevelObject
{
    public const int EVENT_IS_PRESSED = 0;

    private tk2dUIItem touchZone;
    private SkeletonAnimation skeletonGraphics;

    public override void configurate()
    {
        base.configurate();

        skeletonGraphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        // Starts on "statics"; configurate must run before any tap, since breakStone uses the
        // graphics found here.
        skeletonGraphics.AnimationName = "statics";
        skeletonGraphics.Reset();

        touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
        touchZone.OnDown += breakStone;

    }

    private void breakStone()
    {
        PlaySound("Stone_Destroy");

        skeletonGraphics.loop = false;
        skeletonGraphics.AnimationName = "click_1";
        skeletonGraphics.Reset();

        Destroy(transform.Find("touch_zone").gameObject);
        Destroy(GetComponent<Rigidbody2D>());

        // Unsubscribing makes breaking a one-time action.
        touchZone.OnDown -= breakStone;
        skeletonGraphics.state.Complete += removeStone;
        // Forces normal playback speed so the animation runs through to Complete.
        skeletonGraphics.timeScale = 1;
        transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
    }

    private void removeStone(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (levelItem.sendEventsEnable[EVENT_IS_PRESSED])
        {            
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
        }

        // Unsubscribed before Destroy, so the handler runs only once.
        skeletonGraphics.state.Complete -= removeStone;
        Destroy(gameObject);

    }
}
