/*
 * Drives a hamster that shows a money bubble while bob stands between two triggers. Entering
 * "hamster_trigger" plays the bubble's appear animation and then loops its static one; entering
 * "hamster2_trigger" plays the disappear animation and then hides the bubble. The
 * "Open_Door_Robin" notification removes both triggers, plays the squat-shot animation and turns
 * the hamster's colliders off 6.8 s later. Spine events named "snd_1" and "snd_2" play the laugh
 * and scared sounds.
 */
using UnityEngine;

public class LevelHamsterMeeting : LevelObject
{
    SkeletonAnimation graphix;
    /// <summary>
    /// True while the bubble is shown or appearing; it stops repeated entries from restarting the
    /// same bubble animation.
    /// </summary>
    bool isShowMoney;
    LevelTrigger showTrigger;
    LevelTrigger hideTrigger;
    SkeletonAnimation babl_graphics;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        changeState("RobinHood2_holds");
        graphix.state.Event += graphicsEvent;
        
        showTrigger = GameObject.Find("hamster_trigger").GetComponent<LevelTrigger>();
        hideTrigger = GameObject.Find("hamster2_trigger").GetComponent<LevelTrigger>();
        babl_graphics = GameObject.Find("babl_money").GetComponent<SkeletonAnimation>();
        // The bubble renderer starts disabled and is turned on only when bob enters the show
        // trigger.
        babl_graphics.enabled = false;
        showTrigger.onColliderEnter_evnt += bobTouchCollider;
        hideTrigger.onColliderEnter_evnt += bobUnTouchCollider;

        NotificationCenter.getI.addCallback("Open_Door_Robin", sheriffGoOut);
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        // Removes the notification callback and the Spine event handler that configurate added.
        NotificationCenter.getI.removeCallback("Open_Door_Robin", sheriffGoOut);

        graphix.state.Event -= graphicsEvent;
    }

    void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == "snd_1")
            PlaySound("hamster_laughs");

        if (e.Data.Name == "snd_2")
            PlaySound("hamster_scared");
    }

    void bobTouchCollider(Collider2D collider_in)
    {
        // Reacts only to bob's "sensor" collider; other colliders entering the trigger are
        // ignored.
        if (collider_in.transform.parent.name == "bob" && collider_in.name == "sensor")
        {
            if (isShowMoney)
                return;
            isShowMoney = true;
            PlaySound("hamster_hello");
            babl_graphics.enabled = true;
            // The component converts to true here while it exists, so this activates the bubble
            // object.
            babl_graphics.transform.gameObject.SetActive(this);
            babl_graphics.AnimationName = "RobinHood2_babl_appears";
            babl_graphics.Reset();
            // Once the one-shot appear animation completes, appearsComplete switches the bubble to
            // its looping static animation.
            babl_graphics.state.Complete += appearsComplete;
        }
    }

    void appearsComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        babl_graphics.state.Complete -= appearsComplete;
        babl_graphics.loop = true;
        babl_graphics.AnimationName = "RobinHood2_babl_statics";
        babl_graphics.Reset();
    }

    void bobUnTouchCollider(Collider2D collider_in)
    {
        if (collider_in.transform.parent.name == "bob" && collider_in.name == "sensor")
        {
            if (!isShowMoney)
                return;
            isShowMoney = false;
            babl_graphics.AnimationName = "RobinHood2_babl_disappear";
            babl_graphics.Reset();
            // When the disappear animation ends, disappearsEnd disables both the renderer and the
            // object.
            babl_graphics.state.Complete += disappearsEnd;
        }
    }

    void disappearsEnd(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        babl_graphics.state.Complete -= disappearsEnd;
        babl_graphics.enabled = false;
        babl_graphics.transform.gameObject.SetActive(false);
    }

    void sheriffGoOut(Object arg)
    {
        changeState("RobinHood2_shot_squats", false);
        graphix.state.Event += graphicsEvent;

        // With both triggers destroyed, the bubble can no longer be shown or hidden after the
        // sheriff event.
        Destroy(showTrigger.transform.gameObject);
        Destroy(hideTrigger.transform.gameObject);

        // Turns off the "colliders" child 6.8 s after the squat-shot animation starts.
        Invoke("offcollider", 6.8f);

        graphix.state.Complete += onAnimationEnd;
    }

    void offcollider()
    {
        transform.Find("colliders").gameObject.SetActive(false);
    }

    void onAnimationEnd(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= onAnimationEnd;
    }

    /// <summary>
    /// Same restart-with-flip-kept logic as the other level objects: nothing happens when the
    /// animation is unchanged and isHard is false.
    /// </summary>
    void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);

        bool isFlipped = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();

        graphix.skeleton.flipX = isFlipped;

        graphix.gameObject.SetActive(true);
    }
}
