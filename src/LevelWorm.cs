/*
 * A worm under a board that grabs the hero or a bomb. While the hero's sensor is in range, each
 * stay checks upward for a blocking object. If one is found, the worm plays "attacks_board" with a
 * rate-limited knock sound. If not, it pulls the hero in and fails the level on the
 * "replacement_bob" animation event. Leaving range returns the worm to "statics" after the current
 * loop. A bomb that enters stops the hero and is pulled in and destroyed, and the worm ends on
 * "padded_bomb".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Com.Garlarix.Autogeneration;
using Spine;

public class LevelWorm : LevelObject, ILevelEnemy
{
    [HideInInspector]
    public SkeletonAnimation graphix;

    [HideInInspector]
    public SkeletonAnimation frontGraphix;

    private ColliderExtension colliderExtension;
    private BobController bob;
    private bool isLocked;
    private GameObject bomb;

    private bool knock;

    /// <summary>
    /// canPlaySound and soundtime limit the knock sound. Entering at time 10 plays it on the first
    /// stay, and it can play again only on a stay after time 14.5.
    /// </summary>
    private bool canPlaySound;

    private float soundtime;

    public float delayForLevelFail = 4f;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        frontGraphix = transform.Find("front_graphics").GetComponent<SkeletonAnimation>();
        colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
        colliderExtension.onColliderExit_evnt += onColliderExit;
        colliderExtension.onColliderEnter_evnt += onColliderEnter;

    }

    private void onColliderEnter(Collider2D collider_in)
    {
        if(collider_in.name == "sensor")
        {
            if(collider_in.transform.parent.name == "bob")
            {
                // The stay handler is added once, however often the hero comes back into range.
                colliderExtension.onColliderStay_evnt -= onColliderStay;
                colliderExtension.onColliderStay_evnt += onColliderStay;
                soundtime = Time.time;
                canPlaySound = true;
            }
        }
        else
        {
            // Colliders other than the hero's sensor are matched by their grandparent's name, so
            // each one must have a grandparent transform.
            if (collider_in.transform.parent.parent.name == "bomb")
            {
                bomb = collider_in.transform.parent.parent.gameObject;
                eatBomb();
            }
        }
    }

    private void onColliderStay(Collider2D collider_in)
    {
        if (collider_in.name == "sensor")
        {
            if (collider_in.transform.parent.name == "bob")
            {
                // Dropping a pending idle stops a queued return to "statics" from replacing the
                // attack or the grab.
                graphix.state.Complete -= idle;
                if (checkForLock())
                {
                    // setState returns early when "attacks_board" is already set, so repeated
                    // stays do not restart it.
                    setState("attacks_board");

                    if (canPlaySound)
                    {
                        PlaySound("Worm_Knocks");
                        canPlaySound = false;
                    }

                    if (Time.time - soundtime > 4.5f)
                    {
                        soundtime = Time.time;
                        canPlaySound = true;
                    }
                }
                else
                {
                    // Unsubscribing makes the grab happen only once and stops a later exit from
                    // queueing idle.
                    colliderExtension.onColliderStay_evnt -= onColliderStay;
                    colliderExtension.onColliderExit_evnt -= onColliderExit;

                    bob = collider_in.transform.parent.GetComponent<BobController>();
                    Destroy(bob.GetComponent<Rigidbody2D>());

                    PlaySound("Worm_CoughtBob");

                    StartCoroutine("moveBob");
                }
            }
        }
    }

    private void onColliderExit(Collider2D collider_in)
    {
        if (collider_in.name == "sensor")
        {
            if (collider_in.transform.parent.name == "bob")
            {
                // idle switches to "statics" at the next completion of the current animation loop.
                graphix.state.Complete += idle;

                PlaySound("Stop_Worm_Knocks");
            }
        }
    }

    private void idle(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        setState("statics");
    }

    /// <summary>
    /// Casts one unit straight up from the worm. A hit whose collider's grandparent name contains
    /// movable_platform or first counts as a lock, and no hits means no lock.
    /// </summary>
    private bool checkForLock()
    {
        RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, Vector2.up, 1f);

        bool isLock = false;

        for (int i = 0; i < hit.Length; i++)
        {
            if (hit[i].collider.transform.parent.parent.name.Contains("movable_platform"))
            {
                isLock = true;
                break;
            }
            else if (hit[i].collider.transform.parent.parent.name.Contains("first")){
                isLock = true;
                break;
            }
        }

        return isLock;
    }

    private IEnumerator moveBob()
    {
        // The hero's sensor and main physics state are switched off, so he stops colliding while
        // being pulled.
        bob.transform.Find("sensor").gameObject.SetActive(false);
        bob.transform.Find("physics_states").Find("main").gameObject.SetActive(false);

        // Copying the hero's flip makes the grab animation face the same way he does.
        graphix.skeleton.flipX = bob.bob.skeleton.flipX;
        // isHard restarts the animation even if it is already set.
        setState("grabbed_bob", false, true);
        graphix.state.Event += removeBob;

        // Only x changes. The hero keeps his height and depth and slides under the worm at one
        // unit per second, so half a unit takes half a second.
        Vector3 targetPoint = new Vector3(transform.position.x, bob.transform.position.y, bob.transform.position.z);
        while (true)
        {
            bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
            if (bob.transform.position == targetPoint)
            {
                break;
            }
            yield return Time.deltaTime;
        }
    }

    /// <summary>
    /// Receives every Spine event of the grab; only replacement_bob fails the level and hides the
    /// hero.
    /// </summary>
    private void removeBob(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == "replacement_bob")
        {
            bob.levelFailed(delayForLevelFail);
            bob.gameObject.SetActive(false);
        }
    }

    private void eatBomb()
    {
        // Removing both handlers makes the bomb the last thing the worm reacts to through enter
        // and exit.
        colliderExtension.onColliderExit_evnt -= onColliderExit;
        colliderExtension.onColliderEnter_evnt -= onColliderEnter;

        StartCoroutine("moveBomb");
        SetKinematic(bomb.GetComponent<Rigidbody2D>());
        setState("grabbed_bomb", false);

        graphix.state.Complete += crashByBomb;
        GameObject.Find("bob").GetComponent<BobController>().stop();
    }

    private IEnumerator moveBomb()
    {
        Vector3 targetPosition = new Vector3(transform.position.x, bomb.transform.position.y, bomb.transform.position.z);

        while (true)
        {
            // The yield comes before the check, so at least one frame passes even when the bomb
            // starts at the target.
            bomb.transform.position = Vector3.MoveTowards(bomb.transform.position, targetPosition, Time.deltaTime);
            yield return Time.deltaTime;
            if (bomb.transform.position == targetPosition)
            {
                break;
            }
        }

        // After the bomb arrives, it is destroyed at 0.5 seconds and the explosion sound plays at
        // 0.8 seconds.
        Invoke("removeBomb", 0.5f);
        Invoke("soundsExplosion", 0.8f);
    }

    private void removeBomb()
    {
        Destroy(bomb);
    }

    private void soundsExplosion()
    {
        PlaySound("Worm_Explosion");
    }

    /// <summary>
    /// Runs once when "grabbed_bomb" completes, then loops "padded_bomb".
    /// </summary>
    private void crashByBomb(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= crashByBomb;
        setState("padded_bomb");
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if(graphix.AnimationName == name_in && !isHard)
        {
            return;
        }

        graphix.gameObject.SetActive(false);

        checkSkin();

        bool isFlip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlip;

        graphix.gameObject.SetActive(true);
    }

    /// <summary>
    /// The skin rules match the trap's. The default skin empties the head, easy uses head_easy_1,
    /// and any other skin name is appended to both paths.
    /// </summary>
    private void checkSkin()
    {
        if (Game.getI.currentSkin == "default")
        {
            graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }
        else if (Game.getI.currentSkin == "easy")
        {
            graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }
        else
        {
            graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
        }
    }

    public float getDelayForLevelFail()
    {
        return delayForLevelFail;
    }

    public void setDelayForLevelFail(float value)
    {
        delayForLevelFail = value;
    }
}
