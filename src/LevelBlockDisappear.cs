/*
 * Runs a pair of tappable blocks named "first" and "second" under one parent: tapping the visible
 * block hides it and brings in its partner. configurate on "first" links the two both ways and
 * starts it on "unit_has", while "second" starts on "no_unit" with its collider and touch zone
 * off. hide posts the END send event, plays "disappears" and calls connectedBlock.show, which
 * plays "appears" and locks taps until it ends. A block with isBLock set keeps its touch zone off
 * until the ACTIVE_BLOCK notification turns it on.
 */
using UnityEngine;
using Spine;
using tk2dUI;

public class LevelBlockDisappear : LevelObject
{
    /// <summary>
    /// ACTIVE_BLOCK indexes the received events and END the sent events, so both can be slot 0 in
    /// their separate arrays.
    /// </summary>
    private static int ACTIVE_BLOCK = 0;
    private static int END = 0;

    public bool isBLock;
    /// <summary>
    /// True while "appears" plays; onTouchDown ignores taps then.
    /// </summary>
    private bool isLock;
    public LevelBlockDisappear connectedBlock;
    private SkeletonAnimation graphix;
    private tk2dUIItem touchZone;
    [HideInInspector]
    [SerializeField]
    public Color32 color;

    public bool isVisible = true;
    public SkeletonDataAsset red;

    public override void configurate()
    {
        base.configurate();
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        // Without an assigned asset, red falls back to the current skeleton data, so the chapter 4
        // swap below changes nothing.
        if (red == null)
        {
            red = graphix.skeletonDataAsset;
        }
        if (Game.getI.currentChapter == 4)
        {
            graphix.skeletonDataAsset = red;
        }
        touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
        touchZone.OnDown += onTouchDown;

        // Only "first" links the pair, writing both fields, so it does not matter which block
        // configures first.
        if (name == "first")
        {
            connectedBlock = transform.parent.Find("second").GetComponent<LevelBlockDisappear>();
            connectedBlock.connectedBlock = this;

            setState("unit_has");
        }
        else
        {
            setState("no_unit");
            transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
            touchZone.gameObject.SetActive(false);
            isVisible = false;
        }

        // isBLock overrides the visible state and keeps the touch zone off.
        if (isBLock == true)
        {
            touchZone.gameObject.SetActive(false);
        }        
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[ACTIVE_BLOCK])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[ACTIVE_BLOCK], onActivate);
        }
   }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.ownEventsEnable[ACTIVE_BLOCK])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[ACTIVE_BLOCK], onActivate);
        }
    }

    private void onActivate(object sender)
    {
        // The callback removes itself, so activation happens only once.
        if (levelItem.ownEventsEnable[ACTIVE_BLOCK])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[ACTIVE_BLOCK], onActivate);
        }

        this.isBLock = false;
        this.touchZone.gameObject.SetActive(true);

    }

    private void onTouchDown()
    {
        // Hidden blocks and blocks still appearing ignore taps.
        if (!isVisible)
            return;
        if (isLock)
            return;
        touchZone.OnDown -= onTouchDown;

        hide();
    }

    private void show()
    {
        // Locked until onShowed, so the partner cannot be tapped back mid-animation.
        isLock = true;
        isVisible = true;
        touchZone.OnDown += onTouchDown;
        // Not looped, so the animation ends and End reaches onShowed.
        setState("appears", false);
        graphix.state.End += onShowed;
        transform.Find("colliders").GetChild(0).gameObject.SetActive(true);
        touchZone.gameObject.SetActive(true);


    }

    private void onShowed(Spine.AnimationState state, int trackIndex)
    {
        graphix.state.End -= onShowed;

        isLock = false;

        setState("unit_has");
    }

    public void hide()
    {
        PlaySound("BWI_Press");

        // The END event is posted before the partner starts showing.
        if (levelItem.sendEventsEnable[END])
        {
            NotificationCenter.getI.postNotification(levelItem.sendEvents[END], this);
        }

        connectedBlock.show();
        isVisible = false;
        // Dropping a pending onShowed keeps a block hidden during "appears" from jumping back to
        // "unit_has".
        graphix.state.End -= onShowed;
        setState("disappears", false);
        graphix.state.End += onHidden;
        transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
        touchZone.gameObject.SetActive(false);
    }

    private void onHidden(Spine.AnimationState state, int trackIndex)
    {
        graphix.state.End -= onHidden;
        setState("no_unit");
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Asking for the animation already set does nothing unless isHard forces a restart.
        if (graphix.AnimationName == name_in && !isHard)
        {
            return;
        }

        graphix.gameObject.SetActive(false);

        // The flip is saved before Reset and restored after it, so a state change keeps the
        // facing.
        bool isFlip = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlip;

        graphix.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the skeleton, then tints every slot of the rebuilt one.
    /// </summary>
    public void ChangeColor(Color32 renderColor)
    {
        // Looks up the graphics child itself instead of using graphix, so it does not depend on
        // configurate having run.
        SkeletonAnimation graphics = gameObject.transform.Find("graphics").GetComponent<SkeletonAnimation>();
        graphics.Reset();
        foreach (Spine.Slot part in graphics.skeleton.Slots)
        {
            part.SetColor(renderColor);
        }
    }
}
