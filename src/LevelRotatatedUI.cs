/*
 * Lets the player spin a level object like a dial by dragging. Pressing the tk2dUIItem starts
 * tracking, and each Update turns the transform toward the pointer's angle around the object.
 * Releasing the left mouse button stops tracking. Whole turns are counted across the 0/360 wrap,
 * so value gives the total rotation in turns. configurate must run first, because it hooks OnDown.
 */
using UnityEngine;

public class LevelRotatatedUI : LevelObject
{
    public const int EVENT_CHANGED = 0;
    public const int EVENT_TO_SWITH_ACTIVE = 0;

    public float value;
    public float rotatingCounter;
    /// <summary>
    /// A value of -1 ignores steps that would increase the angle, 1 ignores steps that would
    /// decrease it, and any other value allows both.
    /// </summary>
    public int rotationRules;
    protected tk2dUIItem touchZone;
    private bool isActiveNow;
    float lastAngle;
    private float rotationCompensation;
    float lastX;
    float soundPlayTime;

    public override void configurate()
    {
        base.configurate();

        touchZone = GetComponent<tk2dUIItem>() as tk2dUIItem;
        touchZone.OnDown += onMouseDown;
    }

    public virtual void onMouseDown()
    {
        isActiveNow = true;
        soundPlayTime = 0;
    }

    public virtual void onMouseUp()
    {
        PlaySound("Stop_Wheel_Rotate");
    }

    void Update()
    {
        if (isActiveNow)
        {
            if (soundPlayTime == 0)
                PlaySound("Wheel_Rotate");

            soundPlayTime += Time.deltaTime;

            if (soundPlayTime > 1.5f)
                soundPlayTime = 0;

            follow();
        }

        if (Input.GetMouseButtonUp(0) && isActiveNow)
        {
            isActiveNow = false;
            rotationCompensation = 0;
            onMouseUp();
        }
    }

    private void follow()
    {
        Vector3 mouse_pos = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

        float lastAngle = this.transform.eulerAngles.z;

        float sy = mouse_pos.y - this.transform.position.y;
        float sx = mouse_pos.x - this.transform.position.x;

        // Dividing by pi/180 converts the Atan2 result from radians to degrees.
        float fi = Mathf.Atan2(sy, sx) / 0.01745329252f;

        // Zero marks the offset as unset; it is captured on the first dragged frame so the dial
        // keeps its grip point instead of jumping, and it is cleared on release.
        if (rotationCompensation == 0)
            rotationCompensation = fi - lastAngle;

        float anglePosition = fi - lastAngle - rotationCompensation;

        if (anglePosition > 0 && rotationRules == -1)
            return;

        if (anglePosition < 0 && rotationRules == 1)
            return;

        transform.Rotate(0f, 0f, anglePosition);

        if (transform.eulerAngles.z > 0)
        {
            // Going from above 330 to below 30 degrees counts one more turn; for example 350 then
            // 10 gives value (10 + 360) / 360 ≈ 1.03.
            if (transform.eulerAngles.z < 30 && this.lastAngle > 330)
            {
                rotatingCounter++;
            }
        }

        if (transform.eulerAngles.z > 330)
        {
            if (transform.eulerAngles.z < 360 && this.lastAngle < 30)
            {
                rotatingCounter--;
            }
        }

        value = (transform.eulerAngles.z + (360f * rotatingCounter)) / 360.0f;

        this.lastAngle = transform.eulerAngles.z;

        // The local lastAngle holds the angle from before this frame's Rotate, so the event is
        // posted only when the dial actually moved and the level item enables it.
        if (lastAngle != this.lastAngle && this.levelItem.sendEventsEnable[EVENT_CHANGED])
            NotificationCenter.getI.postNotification(this.levelItem.sendEvents[EVENT_CHANGED], this);
    }
}
