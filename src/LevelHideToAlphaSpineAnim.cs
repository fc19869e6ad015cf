/*
 * Hides the "graphics" child once, when the notification named by EventName is posted. An empty
 * EventName subscribes to nothing, and OnDestroy removes the callback if the object goes away
 * before the notification.
 */
using UnityEngine;

public class LevelHideToAlphaSpineAnim : MonoBehaviour
{
    float moveSpeed;
    float alphaSpeed;
    float textAlphaSpeed;

    public string EventName = string.Empty;
    SkeletonAnimation graphics;

    void Start()
    {
        if (EventName != string.Empty)
        {
            NotificationCenter.getI.addCallback(EventName, HideGraphics);
        }
    }
    
    void HideGraphics(Object sender_in)
    {
        // Removes the callback first, so later posts of the same notification do nothing.
        NotificationCenter.getI.removeCallback(EventName, HideGraphics);

        gameObject.transform.Find("graphics").gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (EventName != string.Empty)
        {
            NotificationCenter.getI.removeCallback(EventName, HideGraphics);
        }
    }
}
