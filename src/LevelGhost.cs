/*
 * Runs a ghost enemy that stays hidden until its appearance notification, then flies to bob and
 * ends the level unless the player taps it first. configurate hides the graphics and touch zone
 * and takes the clock skeleton from a sibling Ghost Clock(Clone). appearance plays "appears" with
 * the clock's cast_off, and ghostIsVisible enables tapping, finds bob, and either turns or starts
 * the goToBob coroutine. Each animation step chains to the next through a self-removing Spine
 * Complete handler. Reaching bob eats him and posts the level failure, while a tap posts the
 * hidden event, plays disappears and destroys the ghost.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelGhost : LevelObject
{
    public float speed = 5f;
    public float delayForLevelFail = 4f;
    /// <summary>
    /// Mirrors the skeleton's flipX and is toggled by every turn.
    /// </summary>
    public bool isReversed = false;

    SkeletonAnimation graphix = null;
    SkeletonAnimation clock = null;
    Vector3 targetPoint;
    BobController bob = null;
    tk2dUIItem touchZone = null;
    /// <summary>
    /// Set by kill so a chase still in progress does not eat bob afterwards.
    /// </summary>
    bool isDead = false;

    int count = 0;

    /// <summary>
    /// EVENT_TO_APPEREANCE indexes ownEvents, while EVENT_IS_SHOWED and EVENT_IS_HIDDEN index
    /// sendEvents, so the shared value 0 refers to different arrays.
    /// </summary>
    public const int EVENT_TO_APPEREANCE = 0;
    public const int EVENT_IS_SHOWED = 0;
    public const int EVENT_IS_HIDDEN = 1;

    /// <summary>
    /// The touch zone starts inactive, so the ghost cannot be tapped before it is visible.
    /// </summary>
    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        graphix.skeleton.flipX = isReversed;
        graphix.gameObject.SetActive(false);

        touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
        touchZone.OnDown += kill;
        touchZone.gameObject.SetActive(false);

        clock = transform.parent.Find("Ghost Clock(Clone)").Find("graphics").GetComponent<SkeletonAnimation>();
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_APPEREANCE])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_APPEREANCE], appearance);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_APPEREANCE])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_APPEREANCE], appearance);
        }
    }

    void appearance(System.Object sender_in)
    {
        // Pulls the ghost to local depth -2.5 before it shows.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -2.5f);

        graphix.gameObject.SetActive(true);
        setState("appears", false, true);

        clock.loop = false;
        clock.AnimationName = "cast_off";
        clock.Reset();
        
        graphix.state.Complete += ghostIsVisible;
        PlaySound("Ghost_Incoming");
    }

    void ghostIsVisible(Spine.AnimationState state, int trackindex, int loopcount)
    {
        // The clock returns to its looping statics animation two seconds after the ghost is fully
        // visible.
        Invoke("clockToStatic", 2f);
        touchZone.gameObject.SetActive(true);
        graphix.state.Complete -= ghostIsVisible;
        // Bob is looked up by the object name "bob" only at this point, so bob is null before the
        // ghost becomes visible.
        bob = GameObject.Find("bob").GetComponent<BobController>();

        if (levelItem.sendEventsEnable[EVENT_IS_SHOWED])
        {
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_SHOWED], this);
        }

        // A turn happens only when bob is to the right and the ghost is not yet reversed; in every
        // other case it flies straight away.
        if ((transform.position.x < bob.transform.position.x) && (isReversed == false))
        {
            toReverse();
        }
        else
        {
            setState("flies", true, false);
            StartCoroutine("goToBob");
        }
    }

    void clockToStatic()
    {
        clock.loop = true;
        clock.AnimationName = "statics";
        clock.Reset();
    }

    void toReverse()
    {
        setState("turn", false, true);
        graphix.state.Complete += reverseInIsCompleted;
    }

    void reverseInIsCompleted(Spine.AnimationState state, int trackindex, int loopcount)
    {
        // The flip is applied between the turn and rightabout animations, so rightabout plays with
        // the new facing.
        isReversed = !isReversed;
        graphix.skeleton.flipX = isReversed;
        
        graphix.state.Complete -= reverseInIsCompleted;
        setState("rightabout", false, false);
        graphix.state.Complete += reverseOutIsCompleted;
    }

    void reverseOutIsCompleted(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphix.state.Complete -= reverseOutIsCompleted;
        setState("flies");
        StartCoroutine("goToBob");
    }

    /// <summary>
    /// targetPoint starts at bob's position and is updated to it after each step, so the chase
    /// trails bob by one frame. The loop runs until the ghost stands on the target in both x and y.
    /// </summary>
    IEnumerator goToBob()
    {
        targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
        while ((transform.position.x != targetPoint.x) || (transform.position.y != targetPoint.y))
        {
            float step = Time.deltaTime * speed;
            transform.position = Vector3.MoveTowards(transform.position, targetPoint, step);
            targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
            yield return Time.deltaTime;
        }
        // A tap during the chase sets isDead, and a bob already failed by something else is also
        // left alone.
        if ((bob.isFailed == false) && (isDead == false))
        {
            eatBob();
        }
    }

    void eatBob()
    {
        // Destroying the touch zone first means a ghost that has caught bob can no longer be
        // tapped away.
        Destroy(touchZone.gameObject);
        PlaySound("Ghost_Eats");
        graphix.gameObject.SetActive(false);
        // The eating animation takes bob's facing, not the ghost's.
        graphix.skeleton.flipX = bob.isFlipped;
        graphix.gameObject.SetActive(true);
        setState("grabbed_bob", false, false);
        graphix.state.Complete += eatedBob;
        removeBob();
    }

    void eatedBob(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphix.state.Complete -= eatedBob;
        setState("full_after_grabbed", true, false);
    }

    void removeBob()
    {
        // Bob schedules the level failure after delayForLevelFail seconds and is hidden at once.
        bob.GetComponent<BobController>().levelFailed(delayForLevelFail);
        bob.gameObject.SetActive(false);
    }

    private void kill()
    {
        PlaySound("Ghost_Dead");
        if (levelItem.sendEventsEnable[EVENT_IS_HIDDEN])
        {
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_HIDDEN], this);
        }
        count++;
        // count is per ghost, so only its first kill reports to the achievement counter.
        if (count == 1)
        {
            AchievementsManager.instance.CounterToAchievements("Ghosts_20_Times");
        }
        isDead = true;
        Destroy(touchZone.gameObject);
        graphix.skeleton.flipX = isReversed;
        setState("disappears", false, false);
        graphix.state.Complete += killed;
    }

    void killed(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphix.state.Complete -= killed;
        // Destroying the object also stops a goToBob coroutine still running on it.
        Destroy(this.gameObject);
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if ((graphix.AnimationName == name_in) && (isHard == false))
        {
            return;
        }
        graphix.gameObject.SetActive(false);
        checkSkin();
        // flipX is saved before Reset and restored after it, so the facing survives the animation
        // change.
        bool skin = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = skin;
        graphix.gameObject.SetActive(true);
    }

    void checkSkin()
    {
        // Same skin mapping as the frog: default clears head and uses the easy cover, easy uses a
        // _1 head, any other skin s gives head_s and cover_s.
        if (Game.getI.currentSkin == "default")
        {
            graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }
        else if (Game.getI.currentSkin == "easy")
        {
            graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin + "_1";
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
        }
        else
        {
            graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
        }
    }

    /// <summary>
    /// Exposes the delay in seconds that removeBob passes to levelFailed.
    /// </summary>
    public float getDelayForLevelFail()
    {
        return delayForLevelFail;
    }


    public void setDelayForLevelFail(float value)
    {
        delayForLevelFail = value;
    }
}
