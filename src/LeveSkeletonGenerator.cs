/*
 * Keeps a Spine skeleton frozen at time scale zero until the scene's skeleton generator button is
 * pressed, then plays the one-shot "open" animation. configurate must run first, because it sets
 * graphix and subscribes open to the button.
 */
using UnityEngine;
using Spine.Unity;

public class LeveSkeletonGenerator : LevelObject
{
    private SkeletonAnimation graphix;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        graphix.timeScale = 0;

        GameObject.Find("Skeleton Generator Button").GetComponent<LevelPhysicsButton>().onPressed_evnt += open;
        
    }

    private void open(LevelPhysicsButton button_in)
    {
        graphix.timeScale = 1;
        setState("open", false);
        // Unsubscribing makes later presses do nothing, so the animation runs only once.
        GameObject.Find("Skeleton Generator Button").GetComponent<LevelPhysicsButton>().onPressed_evnt -= open;
    }

    private void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
        {
            return;
        }

        graphix.gameObject.SetActive(false);

        bool isFlip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        // flipX is read before Reset and written back after it, so the facing direction survives
        // the reset.
        graphix.Reset();
        graphix.skeleton.flipX = isFlip;

        graphix.gameObject.SetActive(true);
    }
}
