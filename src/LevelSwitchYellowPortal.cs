/*
 * Portals named first through fiths under one parent form a cycle of switchable exits. configurate
 * links each one to a sibling through nextPortal and hides every one except first and second. When
 * the switch notification arrives, switchPortal hides the currently connected portal, moves
 * connectedPortal on to that portal's nextPortal, shows it and points it back here. show and hide
 * run the appear and disappear animations, and the trigger is enabled only after the appear
 * animation ends. The show overload that takes the hero drops him at this portal and lets him walk
 * on.
 */
using UnityEngine;
using Spine.Unity;
using Com.Garlarix.Autogeneration;
using Spine;

public class LevelSwitchYellowPortal : LevelMagicPortal
{
    /// <summary>
    /// Index into levelItem.ownEvents and ownEventsEnable for the incoming switch notification.
    /// </summary>
    public const int EVENT_TO_SWITCH = 0;

    public const int EVENT_ON_SWITCHED = 0;

    private SkeletonAnimation graphix;

    [HideInInspector]
    public LevelMagicPortal nextPortal = null;

    private bool isActive = true;

    public override void configurate()
    {
        base.configurate();
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        // Example: with second, third and fourth present but no fiths, the cycle runs from second
        // to third to fourth and back to second.
        if(name == "second")
        {
            nextPortal = transform.parent.Find("third").GetComponent<LevelMagicPortal>();
        }
        if(name == "third")
        {

            if(transform.parent.Find("fourth")!=null){
                nextPortal = transform.parent.Find("fourth").GetComponent<LevelMagicPortal>();
            }
            else{
                nextPortal = transform.parent.Find("second").GetComponent<LevelMagicPortal>();
            }
            
            gameObject.SetActive(false);
        }
        if(name == "fourth")
        {
            if(transform.parent.Find("fiths")!=null){
                nextPortal = transform.parent.Find("fiths").GetComponent<LevelMagicPortal>();
            }
            else{
                nextPortal = transform.parent.Find("second").GetComponent<LevelMagicPortal>();
            }
            gameObject.SetActive(false);
        }
        if(name == "fiths")
        {
            nextPortal = transform.parent.Find("second").GetComponent<LevelMagicPortal>();
            gameObject.SetActive(false);
        }
        
        // Only first and second start active, so the others ignore onColliderExit until they are
        // shown.
        if(name != "first" && name != "second"){
            isActive = false;
        }
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchPortal);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchPortal);
        }
    }

    private void switchPortal(object sender)
    {
        PlaySound("Switch_YellowPortal");
        // connectedPortal must carry a LevelSwitchYellowPortal whose nextPortal was set in
        // configurate.
        connectedPortal.GetComponent<LevelSwitchYellowPortal>().hide();
        
        connectedPortal = connectedPortal.GetComponent<LevelSwitchYellowPortal>().nextPortal;

        connectedPortal.GetComponent<LevelSwitchYellowPortal>().show();

        // Linking back lets the newly shown portal send the hero to this one.
        connectedPortal.connectedPortal = this;
    }

    public void show()
    {
        gameObject.SetActive(true);
        // Both End handlers are removed before one is added, so a show that interrupts a hide
        // cannot leave onHidden to deactivate the portal.
        graphix.state.End -= onHidden;
        graphix.state.End -= onShow;
        setState("appears", false);
        graphix.state.End += onShow;
    }

    /// <summary>
    /// The trigger events are subscribed only here, after "appears" ends, so the hero cannot use a
    /// portal while it is still appearing.
    /// </summary>
    private void onShow(Spine.AnimationState state, int trackIndex)
    {
        isActive = true;
        graphix.state.End -= onHidden;
        graphix.state.End -= onShow;
        setState("on", true);
        trigger.onColliderEnter_evnt += onColliderEnter;
        trigger.onColliderExit_evnt += onColliderExit;
        trigger.gameObject.SetActive(true);
    }

    public void hide()
    {
        // The trigger is disabled before the disappear animation starts, so the hero cannot use a
        // portal that is leaving.
        trigger.gameObject.SetActive(false);

        isActive = false;
        graphix.state.End -= onHidden;
        graphix.state.End -= onShow;
        setState("disappears", false);
        graphix.state.End += onHidden;

        trigger.onColliderEnter_evnt -= onColliderEnter;
        trigger.onColliderExit_evnt -= onColliderExit;
    }

    private void onHidden(Spine.AnimationState state, int trackIndex)
    {
        gameObject.SetActive(false);
        graphix.state.End -= onHidden;
    }

    protected override void onColliderExit(Collider2D collider_in)
    {
        if (!isActive)
        {
            return;
        }

        base.onColliderExit(collider_in);
    }

    /// <summary>
    /// Places the hero at this portal's x and y while keeping his z, then unblocks him and makes
    /// his body dynamic before he walks on.
    /// </summary>
    public override void show(BobController bob_in)
    {
        bob = bob_in;
        bobIsHere = true;
        
        bob.transform.position = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
        bob.changeIsBlocked(false);

        bob.GetComponent<Rigidbody2D>().isKinematic = false;
        bob.go();
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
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
