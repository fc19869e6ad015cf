/*
 * Runs a guard that reacts to his trigger. When bob's sensor enters, the guard pushes bob back
 * with a timed impulse and sound. When a ticket's collider enters, the guard stops watching, plays
 * a pass animation, freezes the ticket and, one second later, hangs it on bob and strips its
 * collider and rigidbody.
 */
using UnityEngine;

public class LevelGuard : LevelObject
{
    SkeletonAnimation graphix;
    ColliderExtension trigger;
    GameObject bob;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
        trigger.onColliderEnter_evnt += onTriggerEnter;
    }

    /// <summary>
    /// Bob is recognised by a collider named "sensor" whose parent is "bob"; a ticket by a collider
    /// whose grandparent is named "ticket".
    /// </summary>
    void onTriggerEnter(Collider2D collider_in)
    {
        if (collider_in.name == "sensor")
        {
            if (collider_in.transform.parent.name == "bob")
            {
                bob = collider_in.transform.parent.gameObject;
                pushBob();
            }
        }
        else
        {
            if (collider_in.transform.parent.parent.name == "ticket")
                letEnter();
        }
    }

    void pushBob()
    {
        // The push lands at 0.3 s and the guard's voice plays at 0.7 s, in time with
        // "security_noskipsbob".
        Invoke("setBobImpulse", 0.3f);
        setState("security_noskipsbob", false);
        graphix.state.Complete += idle;
        DelayPlaySound("SndSecirity2", 0.7f);
    }

    void setBobImpulse()
    {
        PlaySound("Face_punch_01");
        // Impulse of (-5, 3) throws bob back and up, away from the guard.
        bob.GetComponent<Rigidbody2D>().addForce(new Vector2(-5.0f, 3.0f), ForceMode.Impulse);
    }

    void idle(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        setState("security_statics");
    }

    void letEnter()
    {
        // Unhooking the trigger ends all later pushes, so bob can pass after showing the ticket.
        trigger.onColliderEnter_evnt -= onTriggerEnter;

        setState("security_skipsbob", false);
        graphix.state.Complete += onSkipedBob;
        bob = GameObject.Find("bob");
        // Freezes the ticket in place while the pass animation plays; removeCollider gives it
        // physics back.
        SetKinematic(GameObject.Find("ticket").GetComponent<Rigidbody2D>());
        Invoke("removeCollider", 1.0f);
        AchievementsManager.instance.achievementUnlocked("ACHIEVEMENT_ID_PLACEHOLDER_2", 100.0f);
    }

    void onSkipedBob(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        setState("security_skipsbob_statics");
    }

    void removeCollider()
    {
        GameObject.Find("ticket").GetComponent<Rigidbody2D>().isKinematic = false;
        // The ticket becomes a child of bob, then loses its first collider and its rigidbody, so
        // it moves with him.
        GameObject.Find("ticket").transform.parent = bob.transform;
        Destroy(GameObject.Find("ticket").transform.Find("colliders").GetChild(0).gameObject);
        Destroy(GameObject.Find("ticket").GetComponent<Rigidbody2D>());
    }

    /// <summary>
    /// Same restart-with-flip-kept logic as the other level objects: nothing happens when the
    /// animation is unchanged and isHard is false.
    /// </summary>
    void setState(string name_in, bool isLoop_in = true, bool isHard = false)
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
