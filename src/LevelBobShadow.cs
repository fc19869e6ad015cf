/*
 * A shadow copy of Bob that mirrors the BobController on the "bob" object. It subscribes to
 * papaBob's stop, reverse and fail events and reproduces them with its own Spine skeleton and
 * physics bodies. It rolls by setting the angular velocity of the "main" body every frame, so
 * forceMode gives the direction and stopModificator starts or halts it. It appears after
 * timeForAppear seconds when the level wants Bob to begin on enter and the scene is not a reload,
 * otherwise at once. The "appears" Complete then starts walking through go, and isHere gates the
 * event handlers until then.
 */
using UnityEngine;
using Spine;

public class LevelBobShadow : LevelObject
{
    public const int EVENT_TO_REVERSE = 0;

    public float timeForAppear = 1;

    private SkeletonAnimation bob;

    private Rigidbody2D circle;

    /// <summary>
    /// Rotation sign: -1 by default and 1 when flipped, re-copied from papaBob on each go.
    /// </summary>
    private int forceMode;

    private int stopModificator = 1;

    /// <summary>
    /// Scales the spin: with forceMode -1 and stopModificator 1, angularVelocity is 100 * -1 * 1 *
    /// 1.5 = -150 degrees per second.
    /// </summary>
    private float forceScale = 1.5f;

    private bool isStopped;

    private bool isFast;

    private bool isFlipped;

    /// <summary>
    /// Set by appears; stop, toReverse and onFail do nothing before that.
    /// </summary>
    private bool isHere;

    /// <summary>
    /// Holds one physics body per state; changePhysicsState leaves only the named one active and
    /// non-kinematic.
    /// </summary>
    private Transform physicsStatesContainer;

    private BobController papaBob;

    public override void configurate()
    {
        base.configurate();

        bob = transform.Find("bob_skeleton_animation").GetComponent<SkeletonAnimation>();
        circle = transform.Find("physics_states").Find("main").GetComponent<Rigidbody2D>();

        // Needs a scene object named "bob" carrying a BobController.
        papaBob = GameObject.Find("bob").GetComponent<BobController>();

        forceMode = -1;
        physicsStatesContainer = transform.Find("physics_states");

        stopModificator = 1;

        isFlipped = papaBob.isFlipped;

        if (isFlipped)
        {
            forceMode = 1;
            bob.skeleton.FlipX = isFlipped;
        }

        papaBob.toSwitchStop_evnt += stop;
        papaBob.toReverse_evnt += toReverse;
        papaBob.onFail_evnt += onFail;

        IsKinematic = true;

        // The skeleton stays disabled until appears runs.
        bob.enabled = false;

        // Invoke calls appears by name after timeForAppear seconds.
        if (LevelParams.getInstance().bobBeginOnEnter && !GlobalScenesManager.instance.isReloaded)
        {
            Invoke("appears", timeForAppear);
        }
        else
        {
            appears();
        }


    }


    private void appears()
    {
        isHere = true;

        GetComponent<Rigidbody2D> ().isKinematic = false;
        bob.enabled = true;
        stopModificator = 0;
        changeState("appears", false);
        // go's parameters match the Complete event and have defaults, so it can also be called
        // directly.
        bob.state.Complete += go;
    }

    private void Update()
    {
        updateJointVelocity();
    }

    private void updateJointVelocity()
    {
        circle.angularVelocity = 100 * forceMode * stopModificator * forceScale;
    }

    public void go(Spine.AnimationState state = null, int trackIndex = 0, int loopCount = 0)
    {
        stopModificator = 1;

        isFlipped = papaBob.isFlipped;
        // The direction is re-synced from papaBob every time walking starts.
        forceMode = papaBob.forceMode;

        bob.loop = true;
        changeState("go", true);
        resetAnimation();
        isStopped = false;
    }

    private void run()
    {
        bob.loop = true;
        changeState("runs", true);
        resetAnimation();
    }

    private void toReverse(object sender_in)
    {
        if (!isHere)
        {
            return;
        }

        // A reverse request is ignored while the first half of a turn plays.
        if (bob.AnimationName == "turn")
        {
            return;
        }

        isFlipped = !isFlipped;

        forceMode = isFlipped ? 1 : -1;
        isFast = false;
        reverse();
    }

    private void reverse()
    {
        stopModificator = 0;
        bob.loop = false;

        // While hidden, the "in_sink" turn animations are used.
        if (!isStopped)
        {
            changeState("turn", false);
        }
        else
        {
            changeState("turn_in_sink", false);
        }

        resetAnimation();
        bob.state.Complete += reverseInComplete;
    }

    private void reverseInComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {

        if (!isStopped)
        {
            changeState("rightabout", false);
        }
        else
        {
            changeState("rightabout_in_sink", false);
        }


        resetAnimation();

        // The mirror flips between the two halves, so the second half plays facing the new way.
        bob.skeleton.FlipX = !bob.skeleton.FlipX;

        bob.state.Complete -= reverseInComplete;
        bob.state.Complete += reverseOutComplete;
    }

    private void reverseOutComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        bob.state.Complete -= reverseOutComplete;

        // If stopped, the shadow stays hidden instead of walking on.
        if (!isStopped)
        {
            go();        
            changePhysicsState("main");
        }
    }

    public void changeState(string animationName_in, bool isLoop_in = false)
    {
        bob.loop = isLoop_in;
        bob.AnimationName = animationName_in;
        resetAnimation();
    }

    private void resetAnimation()
    {
        // The skeleton is disabled during Reset, and its flip is carried across it.
        bob.enabled = false;
        bool isFlip = bob.skeleton.FlipX;
        bob.Reset();
        bob.skeleton.FlipX = isFlip;
        bob.enabled = true;
    }

    public void stop(BobController papaBob_in)
    {
        if (!isHere)
        {
            return;
        }

        // Calls alternate: the first hides and switches to the "idle" body, the next climbs out.
        if (!isStopped)
        {
            stopModificator = 0;            
            isFast = false;
            forceMode = isFlipped ? 1 : -1;
            bob.loop = false;

            changeState("hiding", false);
            bob.state.Complete += stopped;
            isStopped = true;
            changePhysicsState("idle");
        }
        else
        {
            changeState("climbs", false);         
            bob.state.Complete += afterUnstop;
            isStopped = false;
        }
    }

    private void stopped(Spine.AnimationState state, int trackIndex, int loopCount)
    {

    }

    private void changePhysicsState(string stateName_in)
    {
        // Every body is made kinematic and inactive before the named one is enabled; an unknown
        // name makes Find return null and throws.
        for (int c = 0; c < physicsStatesContainer.childCount; c++)
        {
            physicsStatesContainer.GetChild(c).GetComponent<Rigidbody2D>().isKinematic = true;
            physicsStatesContainer.GetChild(c).gameObject.SetActive(false);
        }

        physicsStatesContainer.Find(stateName_in).gameObject.SetActive(true);
        physicsStatesContainer.Find(stateName_in).GetComponent<Rigidbody2D>().isKinematic = false;

    }

    private void afterUnstop(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        changePhysicsState("main");

        go();      

        bob.state.Complete -= afterUnstop;
        stopModificator = 1;
    }

    private void onFail(object sender_in = null)
    {
        if (!isHere)
        {
            return;
        }

        // Motion stops and "disappears" plays once, while isHere stays true.
        stopModificator = 0;

        changeState("disappears", false);
    }
}
