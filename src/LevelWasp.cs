/*
 * A wasp that ends up flying at a target and then either eats the hero or vanishes. configurate
 * picks its start from the flags in order. Frost plays "frost" until unfrost is called, in bank
 * plays "under_glass" until the bank notification, and Grinch finds the boss and hides until
 * ToGrinch is called. With none of these set, the chase starts at once. The move coroutine steps
 * toward targetPoint each frame and follows the hero's current position unless isGrinch is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Com.Garlarix.Autogeneration;

public class LevelWasp : LevelObject, ILevelEnemy
{
    public const int EVENT_TO_OUT_FROM_BANK = 0;

    [HideInInspector]
    public SkeletonAnimation graphix;

    private Vector3 targetPoint;

    private BobController bob;

    private LevelGrinchBoss Grinch;

    /// <summary>
    /// configurate checks these flags in this order, and the first true one decides how the wasp
    /// starts.
    /// </summary>
    public bool isFrost = false;

    public bool isInBank= false;

    public bool isGrinch= false;
    
    public float delayForLevelFail = 4f;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        if (isFrost)
        {
            changeState("frost", false);
            return;
        }

        if (isInBank)
        {
            changeState("under_glass", true);
            return;
        }

        if (isGrinch)
        {
            Grinch = GameObject.Find("Grinch").GetComponent<LevelGrinchBoss>();
            gameObject.SetActive(false);
            return;
        }

        if (!isFrost && !isInBank)
        {

            bob = GameObject.Find("bob").GetComponent<BobController>();
            // The target takes the wasp's own z, so movement stays in the x and y plane.
            targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);

            checkFlipX();

            StartCoroutine("move");
        }
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_OUT_FROM_BANK])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_OUT_FROM_BANK], toOutFromBank);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_OUT_FROM_BANK])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_OUT_FROM_BANK], toOutFromBank);
        }
    }

    public void unfrost()
    {
        StopCoroutine("move");
        isFrost = true;
        graphix.skeleton.flipX = false;
        changeState("defrosts", false);
        // flyToBob runs when the defrost animation completes and removes itself, so it fires only
        // once.
        graphix.state.Complete += flyToBob; 
    }

    public void toOutFromBank(object sender_in)
    {
        flyToBob();   
    }

    /// <summary>
    /// The defaulted parameters let this method be called directly and also serve as a Spine
    /// Complete handler.
    /// </summary>
    private void flyToBob(Spine.AnimationState state = null, int trackIndex = 0, int loopCount = 0)
    {
        graphix.state.Complete -= flyToBob;

        changeState("fly");
        bob = GameObject.Find("bob").GetComponent<BobController>();
        targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);

        checkFlipX();

        PlaySound("Bee_FlyingOutFromHive");

        StartCoroutine("move");   
    }

    /// <summary>
    /// The skeleton is flipped when the target is to the wasp's left; this method never turns the
    /// flip back off.
    /// </summary>
    private void checkFlipX()
    {
        if (transform.position.x > targetPoint.x)
        {
            graphix.skeleton.flipX = true;
        }
    }

    private IEnumerator move()
    {
        // The loop stops only when both x and y match the target.
        while (transform.position.x != targetPoint.x || transform.position.y != targetPoint.y)
        {
            if (isGrinch)
            {
                transform.position = Vector3.MoveTowards(transform.position, targetPoint, Time.deltaTime * 25f);
            }
            else
            {
                // At 5 units per second and 60 frames per second, each step is about 0.08 units.
                // The Grinch speed of 25 gives about 0.42.
                transform.position = Vector3.MoveTowards(transform.position, targetPoint, Time.deltaTime * 5f);
            }
            

            if (!isGrinch)
            {
                // Retargeting after each step lets the wasp follow a moving hero.
                targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
            }

            yield return Time.deltaTime;
        }

        if (!isGrinch)
        {
            // If the hero has already failed, the wasp neither eats him nor is destroyed.
            if (!bob.isFailed)
            {
                bob.eatedByWasp();
                Destroy(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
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

    /// <summary>
    /// The target stays fixed only while isGrinch is set, because move otherwise retargets to the
    /// hero.
    /// </summary>
    public void ToGrinch(Vector3 targetpoint)
    {
        targetPoint = targetpoint;

        checkFlipX();

        StartCoroutine("move");
        Debug.Log("MOVE MOVE");
    }

    public float getDelayForLevelFail()
    {
        return delayForLevelFail;
    }

    public void setDelayForLevelFail(float value)
    {
        delayForLevelFail = value;
    }
}
