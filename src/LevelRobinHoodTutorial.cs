/*
 * Shows a tutorial arrow and bubble hint when the notification named by show arrives, then hides
 * them once all three stars found at start are checked. The arrow plays its appearance animation
 * once, and each completion switches it to the looping idle animation. After the stars are done,
 * the callback is removed so the hint cannot reappear.
 */
using Spine.Unity;
using UnityEngine;
using Spine;

public class LevelRobinHoodTutorial : MonoBehaviour
{
    public LevelBubbleHint Buble;
    public SkeletonAnimation arrow;
    public string show;
    public string hide;
    private bool isShow;

    private LevelCollectableStar[] stars;

    private bool hideanims = false;

    // Use this for initialization
    void Start()
    {
        NotificationCenter.getI.addCallback(show, showBubbleAndOther);
        stars = FindObjectsOfType<LevelCollectableStar>();
    }


    private void showBubbleAndOther(object arg)
    {
        isShow = true;
        setState("appearance", false, false);

        arrow.timeScale = 1f;
        arrow.state.Complete += State_Complete;

        Buble.forcedAnimate();        
    }

    private void State_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {

        // Later completions of the looping animation reach here too, but setState returns early
        // because the name already matches.
        setState("animation", true, false);

    }

    private void hideBubbleAndOther(object arg)
    {
        if (isShow)
        {
            setState("Fade", false, false);
            Buble.hide(null);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Expects at least three stars in the scene, and only the first three are checked.
        if (stars != null && stars[0].isCheck && stars[1].isCheck && stars[2].isCheck && hideanims == false)
        {
            NotificationCenter.getI.removeCallback(show, showBubbleAndOther);
            hideanims = true;
            if (isShow)
            {
                hideBubbleAndOther(null);
                // Clearing stars stops further checks; otherwise hideanims does.
                stars = null;
            }
        }
    }

    private int hidestars()
    {
        return stars.Length;
    }

    private void OnDestroy()
    {
        NotificationCenter.getI.removeCallback(show, showBubbleAndOther);
    }

    private void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (arrow.AnimationName == name_in && !isHard)
            return;
        arrow.gameObject.SetActive(false);
        // The flip is kept so the arrow faces the same way after Reset.
        var flip = arrow.skeleton.flipX;
        arrow.loop = isLoop_in;
        arrow.AnimationName = name_in;
        arrow.Reset();
        arrow.skeleton.flipX = flip;
        arrow.gameObject.SetActive(true);
    }
}
