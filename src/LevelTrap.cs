/*
 * Catches the hero when his sensor enters the trap's first collider. The trap blocks him, removes
 * his Rigidbody2D, and a coroutine pulls him to the trap's centre. When he arrives, the level
 * fails after delayForLevelFail seconds and the hero is hidden. The trap then plays "Bob_trapped"
 * dressed in the current skin and posts its configured send event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Com.Garlarix.Autogeneration;

public class LevelTrap : LevelObject, ILevelEnemy
{
    public const int EVENT_TO_SEND = 0;

    private ColliderExtension colliderExtension;

    private SkeletonAnimation graphix;
    private BobController bob;

    public float delayForLevelFail = 4f;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        
        colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();
        colliderExtension.onColliderEnter_evnt += onColliderEnter;
    }

    private void onColliderEnter(Collider2D collider_in)
    {
        if (collider_in.name == "sensor")
        {
            if (collider_in.transform.parent.name == "bob")
            {
                PlaySound("Trap_Closed");

                bob = collider_in.transform.parent.GetComponent<BobController>();
                bob.changeIsBlocked(true);
                // Without the Rigidbody2D, physics no longer moves the hero while the coroutine
                // sets his position.
                Destroy(bob.GetComponent<Rigidbody2D>());

                StartCoroutine("moveBob");
            }
        }
    }

    private IEnumerator moveBob()
    {
        // Keeping the hero's own z means only x and y change.
        Vector3 targetPoint = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
        while (true)
        {
            // The step is 100 units per second, about 1.7 units per frame at 60 frames per second.
            // MoveTowards returns the exact target once the hero is within one step, so the
            // equality check ends the loop.
            bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime * 100f);
            if (bob.transform.position == targetPoint)
            {
                break;
            }
            // Yielding a plain value makes Unity resume the coroutine on the next frame.
            yield return Time.deltaTime;
        }
        removeBob();
        eatBob();
    }

    private void removeBob()
    {
        bob.levelFailed(delayForLevelFail);
        bob.gameObject.SetActive(false);
    }

    private void eatBob()
    {
        setState("Bob_trapped", false);
        
        if (levelItem.sendEventsEnable[EVENT_TO_SEND])
        {
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_TO_SEND], this);
        }
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
        {
            return;
        }
        
        graphix.gameObject.SetActive(false);

        // The skin attachments are written into the skeleton data before Reset, so the reset
        // skeleton uses them.
        checkSkin();

        bool isFlip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlip;

        graphix.gameObject.SetActive(true);
    }

    /// <summary>
    /// For a skin named red, the slots become head_red and cover_red. The default skin sets the
    /// head attachment name to empty and uses the easy cover.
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
