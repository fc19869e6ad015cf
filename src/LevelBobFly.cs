/*
 * Flying mode for Bob. Between show and hide, each "magicFlyClicked" notification moves Bob toward
 * the tapped world point in a coroutine and marks the target with a flag. show and hide post
 * "magicFlyAreaOn" and "magicFlyAreaOff", and hide also stops any movement. While flying, the
 * "sensor" child touching a ground collider stops the movement. Turning is a chain of Spine
 * Complete callbacks on BobController's skeleton: "turn_bobofly", a flip, "rightabout_bobofly",
 * then looping "static_bobofly". Start registers the notification and OnDestroy removes it.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class LevelBobFly : MonoBehaviour
{

    /// <summary>
    /// Gates both tap handling and ground stops; set by show, cleared by hide.
    /// </summary>
    private bool isInFly;

    private Vector3 targetPoint;

    [HideInInspector]
    public bool isReversed;

    private GameObject flag;

    private Vector3 lastFlagPosition;

    /// <summary>
    /// Units per second passed to MoveTowards.
    /// </summary>
    private float speed = 3;

    private void Start()
    {
        NotificationCenter.getI.addCallback("magicFlyClicked", goToPoint);
        transform.Find("sensor").GetComponent<ColliderExtension>().onColliderStay_evnt += onColliderStay;
    }

    private void onColliderStay(Collider2D collider_in)
    {
        if (!isInFly)
        {
            return;
        }

        if ((collider_in.transform.parent.parent.name == "ground"))
        {
            // Stopping by name works because moveToPoint is only ever started by name.
            StopCoroutine("moveToPoint");
            removeFlag();
        }
    }

    public void show()
    {
        // The facing is copied from BobController when flight begins.
        isReversed = GetComponent<BobController>().isFlipped;
        isInFly = true;
        NotificationCenter.getI.postNotification("magicFlyAreaOn", this);
    }

    public void hide()
    {
        isInFly = false;

        NotificationCenter.getI.postNotification("magicFlyAreaOff", this);

        StopCoroutine("moveToPoint");
        removeFlag();
        
    }

    private void goToPoint(object sender_in)
    {
        if (!isInFly)
        {
            return;
        }

        if (GetComponent<BobController>().isEatedByBumblbee)
        {
            return;
        }
        

        Camera cam = tk2dCamera.Instance.gameObject.GetComponent<Camera>();

        Vector3 targetPoint_in = cam.ScreenToWorldPoint(Input.mousePosition);

        // A new tap cancels the previous movement before starting again.
        StopCoroutine("moveToPoint");

        targetPoint = new Vector3(targetPoint_in.x, targetPoint_in.y, transform.position.z);

       

        // The flag marks the tap itself, while Bob aims 0.2 units higher.
        addFlag(targetPoint);
        //Just for bubblecrash fix
        targetPoint += new Vector3(0, 0.2f, 0);

        // Turns only when the current facing points away from the target: reversed (flipped, as
        // Bob is) means facing left here.
        if (isReversed == transform.position.x < targetPoint.x)
        {
            // Example: not reversed and target to the left gives false == false, so Bob turns.
            toReverse();
        }      


        StartCoroutine("moveToPoint");
    }

    private IEnumerator moveToPoint()
    {
        while (true)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPoint, speed * Time.deltaTime);
            // Vector2.Distance ignores z. At speed 3 and 60 frames per second Bob moves 0.05 per
            // frame, and the loop ends within 0.1 of the target.
            float distance = Vector2.Distance(transform.position, targetPoint);

            if (distance < 0.1f)
            {
                break;
            }
            if (transform.position == targetPoint)
            {
                break;
            }
            // Yielding a plain value waits one frame; the number is not used as a delay.
            yield return Time.deltaTime;
        }

        // Arrival removes the flag.
        removeFlag();
    }

    private void addFlag(Vector3 flagPosition_in)
    {
        lastFlagPosition = flagPosition_in;

        removeFlag();

        // The flag goes 0.1 below the point, with z one more than Bob's.
        Vector3 finalFlagPosition = new Vector3(flagPosition_in.x, flagPosition_in.y - 0.1f, transform.position.z + 1);

        GameObject flagPrefab = Resources.Load("prefabs/level/Bobofly Flag") as GameObject;
        flag = GameObject.Instantiate(flagPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        flag.transform.parent = GameObject.Find("level_container").transform;

        flag.transform.position = finalFlagPosition;
    }

    private void removeFlag()
    {
        if (flag != null)
        {
            GameObject.Destroy(flag);
        }
    }

    private void toReverse()
    {
        setState("turn_bobofly", false);
        // Each handler in the turn chain removes itself before attaching the next.
        GetComponent<BobController>().bob.state.Complete += reverseInIsCompleted;

    }

    private void reverseInIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // The flip happens after the first half, so the second half plays facing the new way.
        isReversed = !isReversed;
        GetComponent<BobController>().bob.skeleton.flipX = isReversed;

        GetComponent<BobController>().bob.state.Complete -= reverseInIsCompleted;
        setState("rightabout_bobofly", false);
        GetComponent<BobController>().bob.state.Complete += reverseOutIsCompleted;
    }

    private void reverseOutIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        GetComponent<BobController>().bob.state.Complete -= reverseOutIsCompleted;

        setState("static_bobofly", true);
    }

    private void setState(string animName, bool isLoop = false)
    {
        // Animation changes go through BobController.changeState.
        GetComponent<BobController>().changeState(animName, isLoop);
    }

    private void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("magicFlyClicked", goToPoint);
    }
}
