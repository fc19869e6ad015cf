/*
 * Drives a frog enemy whose behaviour is sequenced by its Spine skeleton. Each step subscribes a
 * handler to the skeleton's Complete event, and that handler removes itself before starting the
 * next animation. On the walking path, the frog sits, then beginToGo and go start the looping
 * jump; each Update, forceMode and stopModificator set the circle body's horizontal velocity. The
 * sensor routes contacts: bob starts the wake, turn, pull and eat chain; a frog_trigger requests a
 * turn at the end of a jump cycle; a Present crushes the frog. Falling, fire and the football
 * transition shut down its physics and play a final animation.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelFrog : LevelObject, ILevelEnemy
{
    /// <summary>
    /// Returns the same skeleton as the graphics field, so graphix and graphics can be used
    /// interchangeably.
    /// </summary>
    public SkeletonAnimation graphix
    {
        get
        {
            return graphics;
        }
    }

    /// <summary>
    /// Index into levelItem.sendEventsEnable and levelItem.ownEvents for the notification that
    /// plays AnimNameOnEvent.
    /// </summary>
    public const int EVENT_TO_OWN = 0;

    [HideInInspector]
    public SkeletonAnimation graphics = null;

    [HideInInspector]
    public ColliderExtension sensor = null;

    [HideInInspector]
    public Rigidbody2D circle = null;
    public float speed = 150f;
    public float delayForLevelFail = 4f;
    public string AnimNameOnEvent = string.Empty;
    public bool isSleep = false;
    [HideInInspector]
    [SerializeField]
    public bool isReverse;
    public bool isFootbal = false;
    public bool isCheff = false;
    public bool fallInPortal = false;
    public bool isFall = false;
    public bool isEatBob = false;

    /// <summary>
    /// Direction sign used in updateJointVelocity. It stays 0 until walking starts, so a sitting
    /// frog has no velocity. It becomes 1 when isReverse is set, otherwise -1, and it is negated on
    /// each turn.
    /// </summary>
    private int forceMode = 0;
    /// <summary>
    /// A 1/0 multiplier set by the "move forward" and "in_place" Spine events, so the frog only
    /// advances during the leaping part of the jump.
    /// </summary>
    private int stopModificator = 1;
    /// <summary>
    /// Set when a frog_trigger is entered and consumed by checkForReverse at the next end of a jump
    /// cycle.
    /// </summary>
    private bool mustReverse = false;
    /// <summary>
    /// The last frog_trigger that requested a turn. Entering that same collider again returns
    /// early, so one trigger yields one turn until a different trigger is recorded.
    /// </summary>
    private Collider2D lastCollider = null;

    /// <summary>
    /// Once true, updateJointVelocity stops writing to circle, which freezes horizontal motion
    /// after bob is caught or the frog is crushed.
    /// </summary>
    private bool isLocked = false;

    private BobController bob = null;
    /// <summary>
    /// Counts eats by this frog; only the first one reports the achievement and removes bob.
    /// </summary>
    private int count = 0;
    public LevelFlowerPlatform MoveFlowerObj;
    /// <summary>
    /// Requires child objects named graphics, sensor and circle, and must run before any other
    /// method touches those references.
    /// </summary>
    public override void configurate()
    {
        base.configurate();

        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        sensor = transform.Find("sensor").GetComponent<ColliderExtension>();
        circle = transform.Find("circle").GetComponent<Rigidbody2D>();

        sensor.onColliderEnter_evnt += onColliderEnter;

        // Facing rule used throughout: isReverse gives x scale +1, otherwise -1.
        int graphicsXScale = (isReverse) ? 1 : -1;
        graphix.transform.localScale = new Vector3(graphicsXScale, 1f, 1f);

        // Only the final branch subscribes beginToGo. Sleeping, football and cook frogs stay put
        // until AfterSleepToGo or another caller starts them.
        if (isSleep)
        {
            changeState("sleeps", true);
        }
        else if (isFootbal)
        {
            changeState("statics", true);
        }
        else if (isCheff)
        {
            changeState("cook", true);
        }
        else
        {
            changeState("sitting_on_the_ground", true);
            graphics.state.Complete += beginToGo;
        }

        
        // A sibling named trigger_fall(Clone) is optional; when present, fall is called on every
        // collider entering it.
        if (transform.parent.Find("trigger_fall(Clone)") != null)
        {
            (transform.parent.Find("trigger_fall(Clone)")).GetComponent<LevelTrigger>().onColliderEnter_evnt += fall;
        }
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        // The callback is registered only when that event slot is enabled; removal below checks
        // the same flag so add and remove stay paired.
        if (levelItem.sendEventsEnable[EVENT_TO_OWN])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_OWN], SpecialAnim);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.sendEventsEnable[EVENT_TO_OWN])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_OWN], SpecialAnim);
        }
    }

    protected void SpecialAnim(UnityEngine.Object sender_in = null)
    {
        // isHard is true so the animation restarts even if it is already playing; disabling circle
        // and sensor then ends movement and bob contacts.
        setState(AnimNameOnEvent, false, true);
        gameObject.transform.Find("circle").gameObject.SetActive(false);
        gameObject.transform.Find("sensor").gameObject.SetActive(false);
    }


    private void AnimationState_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphics.state.Complete -= AnimationState_Complete;
    }

    /// <summary>
    /// sitting_on_the_ground loops, so Complete fires at the end of its first cycle. For example,
    /// isReverse false gives forceMode -1, and velocity = -150 * -1 * 1 = +150.
    /// </summary>
    void beginToGo(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphics.state.Complete -= beginToGo;
        forceMode = (isReverse) ? 1 : -1;
        go();
    }
    public void AfterSleepToGo()
    {
        // Clearing isSleep takes the frog out of MoveOnFlower in Update and lets the walking
        // sequence restart from sitting.
        isSleep = false;
        PlaySound("Frog_Aborigenes");
        changeState("sitting_on_the_ground", true);
        graphics.state.Complete += beginToGo;
    }
    public void Crying()
    {
        // Setting isSleep makes Update eligible to run MoveOnFlower; the one-shot transition
        // chains to the looping crying animation through loopCrying.
        isSleep = true;
        PlaySound("Frog_Sad");
        changeState("transition_to_cry", false);
        IsKinematic = true;
        graphics.state.Complete += loopCrying;
    }
    void loopCrying(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphics.state.Complete -= loopCrying;
        changeState("crying", true);
    }

    void go()
    {
        // jumping loops. graphicsEvent toggles stopModificator inside each cycle, and
        // checkForReverse runs at every cycle end.
        changeState("jumping", true);
        graphics.state.Event += graphicsEvent;
        graphics.state.Complete += checkForReverse;
    }

    private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Event names are matched through e.ToString(); any other event leaves stopModificator
        // unchanged.
        switch (e.ToString())
        {
            case "move forward":
                {
                    stopModificator = 1;
                    break;
                }
            case "in_place":
                {
                    stopModificator = 0;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    void checkForReverse(Spine.AnimationState state, int trackindex, int loopcount)
    {
        // Does nothing until a frog_trigger has set mustReverse; then it lets a sitting cycle
        // finish before reverse runs.
        if (mustReverse)
        {
            graphics.state.Complete -= checkForReverse;
            changeState("sitting_on_the_ground", true);
            graphics.state.Complete += reverse;
        }
    }

    void reverse(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphics.state.Complete -= reverse;
        // Motion stays at zero through the rightabout animation and until the next "move forward"
        // event of jumping.
        stopModificator = 0;
        graphics.loop = false;
        changeState("rightabout", false);
        graphics.state.Complete += goAfterReverse;
        mustReverse = false;
        isReverse = !isReverse;
        int xGraphicsScale = (isReverse) ? 1 : -1;
        graphix.transform.localScale = new Vector3(xGraphicsScale, 1f, 1f);

        // Negating flips travel direction, e.g. forceMode -1 (velocity +150) becomes 1 (velocity
        // -150) once stopModificator is 1 again.
        forceMode = -forceMode;
    }

    void goAfterReverse(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphics.state.Complete -= goAfterReverse;
        go();
    }

    void Update()
    {
        // Only a sleeping frog that has not fallen or started eating is carried by the flower
        // platform.
        if ((MoveFlowerObj != null)&&(isSleep)&&(!isFall)&&(!isEatBob))
        {
            MoveOnFlower();
        }
        if (!isSleep || !isCheff)
        {
            updateJointVelocity();
        }
    }

    void MoveOnFlower()
    {
        if (MoveFlowerObj.GetObjectOnPlatform(gameObject))
        {
            // On the platform, horizontal velocity is twice the platform's ChangeSpeed.x; off it,
            // the frog is pushed down at twice its mass, e.g. mass 1 gives y velocity -2.
            GetComponent<Rigidbody2D>().velocity = new Vector2(
                        MoveFlowerObj.ChangeSpeed.x * 2,
                        0
                        );
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(
                        0f,
                        GetComponent<Rigidbody2D>().mass * -1 * 2
                        );
        }
    }

    void updateJointVelocity()
    {
        if (!isLocked && circle != null)
        {
            // Either multiplier at 0 gives zero velocity; e.g. speed 150, forceMode 1,
            // stopModificator 1 gives x velocity -150.
            circle.velocity = new Vector2(-speed * forceMode * stopModificator, 0f);
        }
    }

    private void onColliderEnter(Collider2D collider_in)
    {
        if (collider_in == lastCollider)
        {
            return;
        }

        // Contact with bob detaches every walking handler and locks movement. Bob's Rigidbody2D is
        // destroyed so moveBob can place him directly without physics fighting it.
        if ((collider_in.name == "sensor") && (collider_in.transform.parent.name == "bob"))
        {
            IsKinematic = true;
            graphics.state.Event -= graphicsEvent;
            graphics.state.Complete -= checkForReverse;
            graphics.state.Complete -= goAfterReverse;
            graphics.state.Complete -= reverse;
            stopModificator = 0;
            isLocked = true;

            bob = collider_in.transform.parent.GetComponent<BobController>();
            Destroy(bob.GetComponent<Rigidbody2D>());
            PlaySound("Frog_Bellowing");
            // A sleeping frog plays wakes first and reaches prepareToEat through Complete; an
            // awake frog goes there immediately.
            if (isSleep)
            {
                changeState("wakes", false);
                graphics.state.Complete += prepareToEat;
            }
            else
            {
                prepareToEat();
            }
        }
        else if (collider_in.name.Contains("frog_trigger"))
        {
            mustReverse = true;
            lastCollider = collider_in;
        }
        else if(collider_in.transform.parent.parent.name== "Present")
        {
            // Assumes the collider has a grandparent; a Present there crushes the frog.
            deathByPresent(collider_in.transform.parent.parent.gameObject);
        }
    }

    /// <summary>
    /// Default arguments let it be called directly or as a Complete handler. It unsubscribes only
    /// on the sleeping path, the only path that subscribed it.
    /// </summary>
    void prepareToEat(Spine.AnimationState state = null, int trackindex = 0, int loopcount = 0)
    {
        isEatBob = true;
        if (isSleep)
        {
            graphics.state.Complete -= prepareToEat;
        }

        bool isBobLeft = (bob.transform.position.x < transform.position.x);
        bool graphixIsLeft = isReverse;

        // isReverse means facing left, so a mismatch with bob's side plays rightabout and flips
        // the facing before pulling bob in.
        if (isBobLeft != graphixIsLeft)
        {
            changeState("rightabout", false);
            graphics.state.Complete += afterReverseForEat;
            isReverse = !isReverse;
            int xGraphicsScale = (isReverse) ? 1 : -1;
            graphix.transform.localScale = new Vector3(xGraphicsScale, 1f, 1f);
        }
        else
        {
            StartCoroutine("moveBob");
        }        
    }
    void afterReverseForEat(Spine.AnimationState state, int trackindex, int loopcount)
    {
        StartCoroutine("moveBob");
        graphics.state.Complete -= afterReverseForEat;
    }

    IEnumerator moveBob()
    {
        checkForSnow();
        // The target is one unit beside the frog on bob's side, at the frog's height and bob's
        // depth.
        float targetMod = 1f;
        if (bob.transform.position.x < this.transform.position.x)
        {
            targetMod = -targetMod;
        }
        Vector3 targetPoint = new Vector3(this.transform.position.x + targetMod, this.transform.position.y, bob.transform.position.z);
        PlaySound("Frog_Champing");
        while (true)
        {
            // Bob moves at 3 units per second, about 0.05 per frame at 60 fps. MoveTowards lands
            // exactly on the target once the remaining distance is at most one step, which ends
            // the loop.
            float step = Time.deltaTime * 3f;
            bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, step);
            if (bob.transform.position == targetPoint)
            {
                break;
            }
            yield return Time.deltaTime;
        }
        eatBob();
    }

    void checkForSnow()
    {
        // If a scene object named Frog Snow exists, its interactive animation is triggered as if
        // clicked.
        if (GameObject.Find("Frog Snow") != null)
        {
            GameObject.Find("Frog Snow").GetComponent<LevelInteractiveAnimation>().onMouseDown();
        }
    }

    void eatBob()
    {
        graphics.loop = false;
        changeState("grabbed_bob", false);
        count++;
        // Later eats only replay the animation; the achievement counter and removeBob run on the
        // first eat alone.
        if (count == 1)
        {
            AchievementsManager.instance.CounterToAchievements("Frog_10_Times");
            removeBob();
        }
        graphix.gameObject.SetActive(false);
        graphix.Reset();
        graphix.gameObject.SetActive(true);

        graphics.state.Complete += onEatBobComplete;
    }

    void onEatBobComplete(Spine.AnimationState state, int trackindex, int loopcount)
    {
        graphics.state.Complete -= onEatBobComplete;
        changeState("chews", true);
    }

    void removeBob()
    {
        // Bob schedules the level failure after delayForLevelFail seconds (4 by default) and is
        // then hidden.
        bob.GetComponent<BobController>().levelFailed(delayForLevelFail);

        bob.gameObject.SetActive(false);
    }

    void deathByPresent(GameObject present)
    {
        // Locking and destroying both bodies, the sensor and the box collider stop every further
        // movement and contact path.
        isLocked = true;
        changeState("pressed_down", false);
        Destroy(circle.gameObject);
        Destroy(GetComponent<Rigidbody2D>());
        Destroy(sensor.gameObject);
        Destroy(GetComponent<BoxCollider2D>());
        present.GetComponent<Rigidbody2D>().addForce(new Vector2(0, 0.0008f), ForceMode.Impulse);
    }

    private void changeState(string name_in, bool isLooped_in = true)
    {
        setState(name_in, isLooped_in);
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Skips a restart of the current animation unless isHard. Otherwise the object is toggled
        // off and on around Reset so the new animation starts from its first frame with the
        // current skin applied.
        if ((graphix.AnimationName == name_in) && (isHard == false))
        {
            return;
        }
        graphix.gameObject.SetActive(false);
        checkSkin();
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.gameObject.SetActive(true);
    }

    void checkSkin()
    {
        // Writes attachment names into the skeleton's shared slot data by skin. default clears
        // head and uses the easy cover; easy adds a _1 head suffix; any other skin name s gives
        // head_s and cover_s.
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

    public void fall(Collider2D collider_in)
    {
        // Only the frog's own circle collider counts. The handler then detaches from the trigger
        // so the fall runs once, and fallInPortal selects the alternate animation.
        if (collider_in == circle.GetComponent<Collider2D>())
        {
            isFall = true;
            transform.parent.Find("trigger_fall(Clone)").GetComponent<LevelTrigger>().onColliderEnter_evnt -= fall;

            changeState((fallInPortal) ? "falls2_instead_portal" : "falls", false);
            IsKinematic = true;
            sensor.onColliderEnter_evnt -= onColliderEnter;
            circle.gameObject.SetActive(false);
            GetComponent<Collider2D>().enabled = false;
            PlaySound("Frog_IsFalling");
        }
    }

    public void fire()
    {
        Destroy(circle.gameObject);
        Destroy(sensor.gameObject);
        GetComponent<BoxCollider2D>().enabled = false;
        PlaySound("Frog_Burn");
        changeState("fire", false);
        IsKinematic = true;
        sensor.onColliderEnter_evnt -= onColliderEnter;
        GetComponent<Collider2D>().enabled = false;
    }

    public void fall_willson()
    {
        Destroy(circle.gameObject);
        Destroy(sensor.gameObject);
        GetComponent<BoxCollider2D>().enabled = false;
        IsKinematic = true;
        sensor.onColliderEnter_evnt -= onColliderEnter;
        GetComponent<Collider2D>().enabled = false;

        // The one-shot transition chains through completeTransition to the looping
        // playing_football animation.
        setState("transition_in_playing_football", false);
        graphix.state.Complete += completeTransition;
    }

    private void completeTransition(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= completeTransition;
        setState("playing_football");
        // Invoke finds the method by name, so renaming unlockAchievements breaks the delayed call.
        Invoke("unlockAchievements", 0.5f);
    }

    void unlockAchievements()
    {
        AchievementsManager.instance.achievementUnlocked("ACHIEVEMENT_ID_PLACEHOLDER", 100f);
    }

    /// <summary>
    /// Exposes delayForLevelFail, the seconds passed to bob's levelFailed when this frog eats him.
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
