/*
 * Makes a platform fall once the hero's sensor has stayed on its trigger for stayTime seconds, or
 * at once if he leaves before then. Each handler unsubscribes itself on its first match with the
 * hero, so each one reacts only once.
 */
using UnityEngine;
using Spine.Unity;
using Com.Garlarix.Autogeneration;
using Spine;

public class LevelTemporaryPhysiscsObject : LevelPhysicsObject
{
    private ColliderExtension bobTrigger;

    public float stayTime = 5f;

    public override void configurate()
    {
        base.configurate();

        bobTrigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
        bobTrigger.onColliderEnter_evnt += onColliderEnter;
        bobTrigger.onColliderExit_evnt += onColliderExit;
    }

    private void onColliderEnter(Collider2D collider_in)
    {
        if(collider_in.name == "sensor")
        {
            if(collider_in.transform.parent.name == "bob")
            {
                bobTrigger.onColliderEnter_evnt -= onColliderEnter;
                // Invoke calls fall by name after stayTime seconds, five by default.
                Invoke("fall", stayTime);
            }
        }
    }

    private void onColliderExit(Collider2D collider_in)
    {
        if(collider_in.name == "sensor")
        {
            if(collider_in.transform.parent.name == "bob")
            {
                bobTrigger.onColliderExit_evnt -= onColliderExit;
                // Cancelling the pending timed fall first keeps fall from running a second time
                // after stayTime.
                CancelInvoke("fall");
                fall();
            }
        }
    }

    private void fall()
    {
        toDinamic(this);
    }
}
