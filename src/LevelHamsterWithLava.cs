/*
 * Spawns lava objects at the "lava_point" child every lavaInterval seconds through a
 * self-rescheduling Invoke. Each spawned object is given this hamster, and bobIsInFire stops
 * spawning and plays the kill animation.
 */
using UnityEngine;

public class LevelHamsterWithLava : LevelObject
{
    Object lavaPrefab;
    SkeletonAnimation graphix;
    public float lavaInterval = 1.0f;

    public override void configurate()
    {
        base.configurate();

        lavaPrefab = Resources.Load("prefabs/level/unique_objects/lava_object");

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        // The first spawn comes one interval after configuration; each later spawn schedules the
        // next one.
        Invoke("addLavaObject", lavaInterval);
    }

    void addLavaObject()
    {
        GameObject lava = Instantiate(lavaPrefab) as GameObject;
        lava.transform.position = transform.Find("lava_point").transform.position;
        lava.GetComponent<LevelLavaObject>().hamster = this;

        Invoke("addLavaObject", lavaInterval);
    }

    public void bobIsInFire()
    {
        // Cancelling the pending Invoke breaks the chain, so no further lava is spawned.
        CancelInvoke("addLavaObject");

        // isHard forces the restart even if this animation is already set.
        changeState("with_vat_killbob", false, true);

        graphix.state.Event += graphicsEvent;
    }

    void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == "snd_1")
            PlaySound("hamster_laughs");
    }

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
