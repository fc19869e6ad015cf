/*
 * A tappable Bob on the menu. Each tap plays one of "clik_randomly_1" to "clik_randomly_3" with
 * sound "Bob_Menu1" to "Bob_Menu4", never repeating the previous choice of either. It returns to
 * "go" when Spine reports the animation complete, and canChangeAnim rejects taps until then.
 */
using Spine;
using UnityEngine;

public class LevelBobInMenu : MonoBehaviour
{
    private SkeletonAnimation graphix;
    private tk2dUIItem touch;
    /// <summary>
    /// Starts at 0, outside the range picked from, so the first pick is always accepted.
    /// </summary>
    private int lastAnim;
    private int lastSound;
    private bool canChangeAnim =  true;

    void Start () {
        graphix = transform.Find("bob").GetComponent<SkeletonAnimation>();
        touch = gameObject.GetComponent<tk2dUIItem>();
        touch.OnDown += pressOnBoB;
    }

    private void pressOnBoB()
    {
        if (!canChangeAnim)
        {
            return;
        }

        // Integer Random.Range excludes the max, so ids run from 1 to 3, and the loop re-rolls
        // until the id differs from the last. Example: last 2, roll 2, then re-roll until 1 or 3.
        var animId = Random.Range(1, 4); 
        while (lastAnim == animId)
            animId = Random.Range(1, 4);
        lastAnim = animId;

        setState("clik_randomly_" + animId);
        canChangeAnim = false;
        // Sound ids run from 1 to 4, re-rolled the same way.
        var soundId = Random.Range(1, 5);
        while (lastSound == soundId)
            soundId = Random.Range(1, 5);

        lastSound = soundId;
        SoundsManager.getI().callAction("Bob_Menu"+soundId);
        graphix.state.Complete += completeAnim;
    }

    private void completeAnim(
        Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Removed first so the handler runs once per tap.
        graphix.state.Complete -= completeAnim;
        canChangeAnim = true;
        setState("go");
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Setting the current animation again does nothing unless isHard forces a restart.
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
}
