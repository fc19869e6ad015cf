/*
 * Walks an ant horizontally to a point the player taps. It sets the x velocity of its "circle"
 * Rigidbody2D every frame and switches its Spine animation between looping "go" and "statics". go
 * converts the screen point to world space, drops a flag prefab there and picks a direction;
 * Update then stops the ant within 0.1 units of the target in x and idles, which also removes the
 * flag. Notification-center events can play a one-shot custom animation or toggle isActive, and
 * each toggle raises onActiveChanged. configurate must run before go or Update, since it looks up
 * the graphics and circle children they use.
 */
using UnityEngine;
using Spine;
using tk2dRuntime.TileMap;
using System;

public class LevelAnt : LevelObject
{
    /// <summary>
    /// Indices into levelItem.ownEvents and ownEventsEnable for the notifications this ant listens
    /// to.
    /// </summary>
    public const int EVENT_TO_SHOW_CUSTOM_ANIM = 0;
    public const int EVENT_TO_ACTIVE = 1;
    public const int EVENT_TO_NOT_ACTIVE = 2;

    public const int EVENT_IS_SHOWED_CUSTOM_ANIM = 0;
    public const int EVENT_IS_ACTIVE = 1;
    public const int EVENT_IS_NOT_ACTIVE = 2;

    /// <summary>
    /// Raised with this ant after toActive or toNonActive sets isActive; LevelAntArea listens to it
    /// to enable or disable its tap collider.
    /// </summary>
    public event Action<LevelAnt> onActiveChanged;

    public bool isActive = true;

    public bool isReversed;

    public float speed = 100;
    public string customAnimName = string.Empty;
    public string customAnimSound = string.Empty;
    /// <summary>
    /// Direction sign used by updateJointVelocity as -speed * forceMode: -1 moves right and 1 moves
    /// left. Example: speed 100, forceMode -1 and stopModificator 1 give an x velocity of 100.
    /// </summary>
    private int forceMode = -1;
    /// <summary>
    /// 1 while heading for a target and 0 otherwise; multiplying it in stops horizontal motion
    /// without losing the direction held in forceMode.
    /// </summary>
    private int stopModificator = 1;
    private SkeletonAnimation graphix;
    /// <summary>
    /// World-space destination; Vector3.zero means there is no target.
    /// </summary>
    private Vector3 targetPoint;
    [HideInInspector]
    public Rigidbody2D circle;

    private GameObject flag;


    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        circle = transform.Find("circle").GetComponent<Rigidbody2D>();

        // A reversed ant starts facing left, so the direction sign and the skeleton mirror are set
        // together.
        if (isReversed)
        {
            forceMode = 1;
            graphix.skeleton.FlipX = true;
        }


        // idle sets stopModificator to 0, so the ant starts standing still.
        idle();
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        // Each handler is registered only when its slot is enabled, under the event name stored at
        // the same index of ownEvents.
        if (levelItem.ownEventsEnable[EVENT_TO_SHOW_CUSTOM_ANIM])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SHOW_CUSTOM_ANIM], toShowCustomAnim);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], toNonActive);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        // Level items that are not events objects return here without removing any callback.
        if (!levelItem.isEventsObject)
        {
            return;
        }

        if (levelItem.ownEventsEnable[EVENT_TO_SHOW_CUSTOM_ANIM])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SHOW_CUSTOM_ANIM], toShowCustomAnim);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], toNonActive);
        }
    }

    private void toShowCustomAnim(object sender)
    {
        // Removing before adding keeps a single onCustomAnimShowed subscription even if the event
        // fires again while the animation plays.
        graphix.state.End -= onCustomAnimShowed;
        // Played once, not looped, so the animation ends and End brings the ant back to idle.
        graphix.loop = false;
        graphix.AnimationName = customAnimName;
        graphix.state.End += onCustomAnimShowed;

        if (customAnimSound!= string.Empty)
        {
            DelayPlaySound("ant_joyful", 0.7f);
        }
    }

    private void onCustomAnimShowed(Spine.AnimationState state, int trackIndex)
    {
        // Unsubscribes first so later animation ends do not call idle again.
        graphix.state.End -= onCustomAnimShowed;
        idle();
    }

    private void toActive(object sender)
    {
        isActive = true;

        if (onActiveChanged != null)
        {
            onActiveChanged(this);
        }
    }

    private void toNonActive(object sender)
    {
        isActive = false;

        if (onActiveChanged != null)
        {
            onActiveChanged(this);
        }
    }

    public void go(Vector3 targetPoint_in)
    {     
        // A pending custom-animation End callback is dropped so it cannot switch the walking ant
        // to idle.
        graphix.state.End -= onCustomAnimShowed;
        graphix.loop = true;

        // targetPoint_in is a screen position (LevelAntArea passes Input.mousePosition), converted
        // with the tk2d screen camera.
        targetPoint = tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(targetPoint_in);

        // The ant's own z is kept; only x is compared later.
        targetPoint = new Vector3(targetPoint.x, targetPoint.y, transform.position.z);

        addFlag(targetPoint);
        
        // Equal x counts as left; checkTargetPoint then stops the ant at once because the gap is
        // under 0.1.
        if (targetPoint.x>transform.position.x)
        {
            goRight();
        }
        else
        {
            goLeft();
        }
    }

    private void addFlag(Vector3 flagPosition_in)
    {
        if (flag != null)
        {
            GameObject.Destroy(flag);        
        }

        // The flag sits at the target x, at the ant's height minus 0.4, with z one less than the
        // ant's.
        Vector3 finalFlagPosition = new Vector3(flagPosition_in.x, transform.position.y - 0.4f, transform.position.z -1);

        GameObject flagPrefab = Resources.Load("prefabs/level/ant_flag") as GameObject;
        flag = GameObject.Instantiate(flagPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        // Parented to the level container rather than the ant, so the flag stays put while the ant
        // walks.
        flag.transform.parent = GameObject.Find("level_container").transform;

        flag.transform.position = finalFlagPosition;

        PlaySound("Ant_SettingFlag");
    }

    private void goLeft()
    {
        // forceMode 1 makes the x velocity -speed, which is leftward.
        forceMode = 1;     
        graphix.loop = true;
        graphix.AnimationName = "go";
        graphix.Reset();
        // The flip is set after Reset, just as idle restores its saved flip only after Reset.
        graphix.skeleton.FlipX = true;        
    }

    private void goRight()
    {      
        forceMode = -1;       
        graphix.loop = true;
        graphix.AnimationName = "go";
        graphix.Reset();
        graphix.skeleton.FlipX = false;
    }

    void Update()
    {
        // The target check runs first, so a stop decided this frame already zeroes this frame's
        // velocity.
        checkTargetPoint();     
        updateJointVelocity();
    }

    private void updateJointVelocity()
    {
        // Only x is driven; y is copied from the body, so vertical motion stays with physics.
        circle.velocity = new Vector2(-speed * forceMode * stopModificator, circle.velocity.y);
    }

    private void checkTargetPoint()
    {
        if (targetPoint != Vector3.zero)
        {
            // Arrival is tested on x alone with a 0.1 tolerance. Example: ant at 2.95 and target
            // at 3.0 leave a gap of 0.05, so the ant stops, idles and the target is cleared.
            if (Mathf.Abs(transform.position.x - targetPoint.x)<0.1f)
            {
                stopModificator = 0;
                idle();

                targetPoint = Vector3.zero;
            }
            else
            {
                stopModificator = 1;
            }
        }
        else
        {
            // With no target the ant is held still every frame.
            stopModificator = 0;
        }

    }

    private void idle()
    {
        // The facing is saved before Reset and written back after, so idling keeps the current
        // direction.
        bool isFlipped = graphix.skeleton.FlipX;
        graphix.loop = true;

        if (flag != null)
        {
            GameObject.Destroy(flag);
        }

        stopModificator = 0;
        graphix.AnimationName = "statics";
        graphix.Reset();

        graphix.skeleton.FlipX = isFlipped;
    }
}
