/*
 * A hockey player swings when a named notification arrives. At the swing's "hit" animation event
 * it posts event_push with itself as sender. When the swing animation completes, it returns to a
 * static pose.
 */
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = System.Object;

public class LevelOvechkin : MonoBehaviour
{
    public string event_name;
    public string event_push;
    private SkeletonAnimation graphix;

    private void Awake()
    {
        NotificationCenter.getI.addCallback(event_name, HockeyBallPush);
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
    }

    private void OnDestroy()
    {
        NotificationCenter.getI.removeCallback(event_name, HockeyBallPush);
    }

    void HockeyBallPush(Object arg)
    {
        // Even with looping on, Complete fires at the end of the first pass, so State_Complete
        // switches to the static pose after one swing.
        setState("hockey_player_hit",true);
        // A push during the hit keeps the same state, so each handler is attached once.
        graphix.state.Complete -= State_Complete;
        graphix.state.Complete += State_Complete;
        graphix.state.Event -= State_Event;
        graphix.state.Event += State_Event;
    }

    void State_Event(AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == "hit")
        {
            // Detached at the first hit, so one push notification goes out per swing.
            graphix.state.Event -= State_Event;
            NotificationCenter.getI.postNotification(event_push, this);
        }
    }

    void State_Complete(AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= State_Complete;
        setState("hockey_player_statics");
    }

    /// <summary>
    /// Ignores a name that is already current unless isHard; flipX is saved before Reset and
    /// restored after it so facing survives.
    /// </summary>
    void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);
        var useFlipX = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = useFlipX;
        graphix.gameObject.SetActive(true);
    }
}
