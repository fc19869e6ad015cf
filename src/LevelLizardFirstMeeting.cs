/*
 * Once the level has been restarted at least twice, posts Show_Hint2 the first time bob's sensor
 * enters the hint2_trigger object.
 */
using UnityEngine;

public class LevelLizardFirstMeeting : MonoBehaviour
{
    bool activehint;
    LevelTrigger appearsTrigger;

    private void Start()
    {
        // Below two restarts no handler is attached, so this hint never shows.
        if (SavesManager.getI.numRestart >= 2)
        {
            activehint = true;
            appearsTrigger = GameObject.Find("hint2_trigger").GetComponent<LevelTrigger>();
            appearsTrigger.onColliderEnter_evnt += appears;
        }
    }
    void appears(Collider2D collider_in)
    {
        if(!activehint) return;
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
        {
            // Unsubscribing before posting makes the hint fire only once.
            appearsTrigger.onColliderEnter_evnt -= appears;
            NotificationCenter.getI.postNotification("Show_Hint2", this);
        }
    }
}
