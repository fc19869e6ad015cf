/*
 * Runs a hamster that catches a bag and is later beaten through a UI button. When the bag's
 * collider enters the trigger, the bag is frozen, the hamster jumps, and after the jump it enables
 * the button and holds the bag. Pressing the button plays the nut animation, then the beaten loop,
 * and releases the bag back to physics.
 */
using UnityEngine;

public class LevelHamsterRobin : LevelObject
{
    GameObject bag;
    SkeletonAnimation graphix;
    int state;
    ColliderExtension triger;
    BaseUIItem button;

    public override void configurate()
    {
        base.configurate();
        
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        triger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
        triger.onColliderEnter_evnt += onTriggerEnter;

        button = transform.parent.Find("button").GetComponent<BaseUIItem>();
        // The button's collider stays off until the hamster holds the bag, so pressing it earlier
        // has no effect.
        button.GetComponent<BoxCollider>().enabled = false;
        button.onPressed_evnt += onButtonPressed;
    }
    
    void onTriggerEnter(Collider2D collider_in)
    {
        // The bag is recognised by a collider whose grandparent is named "bag"; the trigger
        // unhooks itself so only the first catch counts.
        if (collider_in.transform.parent.parent.name == "bag")
        {
            triger.onColliderEnter_evnt -= onTriggerEnter;

            bag = collider_in.transform.parent.parent.gameObject;

            // Freezes the bag's physics body while the hamster holds it; beaten makes it dynamic
            // again.
            SetKinematic(bag.GetComponent<LevelItem>().rigidbodyObject.GetComponent<Rigidbody2D>());

            changeState("RobinHood_jumps", false);
            graphix.state.Complete += idleWithBag;
        }
    }

    void idleWithBag(Spine.AnimationState state, int trackIndex, int loopCount_in)
    {
        graphix.state.Complete -= idleWithBag;
        button.GetComponent<BoxCollider>().enabled = true;
        changeState("RobinHood_holds");
    }

    void onButtonPressed(BaseUIItem button_in)
    {
        changeState("RobinHood_nut", false);
        // Listens for the "snd_5" event in the nut animation to play the hurt sound.
        graphix.state.Event += graphicsEvent;

        button.onPressed_evnt -= onButtonPressed;

        graphix.state.Complete += beaten;
    }

    void beaten(Spine.AnimationState state, int trackIndex, int loopCount_in)
    {
        graphix.state.Complete -= beaten;
        changeState("RobinHood_beaten");

        bag.GetComponent<LevelItem>().rigidbodyObject.GetComponent<Rigidbody2D>().isKinematic = false;
    }

    void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if(e.Data.Name == "snd_5")
            PlaySound("hamster_hurt");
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
