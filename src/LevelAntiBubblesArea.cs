/*
 * When a collider named "sensor" whose parent is "bob" enters the first collider under
 * "colliders", this tells that parent's BobController to crash its bubble; configurate must run
 * first to subscribe.
 */
using UnityEngine;

public class LevelAntiBubblesArea : LevelObject
{
    private ColliderExtension colliderExtension;

    public override void configurate()
    {
        base.configurate();
        
        colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
        colliderExtension.onColliderEnter_evnt += onColliderEnter;
        
    }

    private void onColliderEnter(Collider2D collider_in)
    {
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
        {
            collider_in.transform.parent.GetComponent<BobController>().onBubbleCrash();
        }
    }
    
}
