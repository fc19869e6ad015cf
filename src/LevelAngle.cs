/*
 * Turns this level object a quarter turn about z each time its configured notification fires,
 * cycling through the four angles in rotateVector. action starts one Rotate coroutine at a time,
 * and Rotate advances num_turn for the next press. A level completed or failed notification stops
 * it and removes the component.
 */
using System.Collections;
using UnityEngine;

public class LevelAngle : LevelObject
{
	public bool rotateToLeft;

	private bool isRotating;

	/// <summary>
	/// Index of the next target angle: 1 (90) for right turns, or 3 (270) for left turns, because
	/// turning -z from 0 makes localEulerAngles.z read 270 first.
	/// </summary>
	private int num_turn = 1;

	[SerializeField]
	public int speed = 2;

	private Vector3[] rotateVector = new Vector3[4]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 90f),
		new Vector3(0f, 0f, 180f),
		new Vector3(0f, 0f, 270f)
	};

	public const int EVENT_ACTION = 0;

	public const int EVENT_ACTION_IS_COMPLETE = 0;

	public override void configurate()
	{
		base.configurate();
		if (rotateToLeft)
		{
			num_turn = 3;
		}
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		NotificationCenter.getI.addCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.addCallback("levelFailed", onLevelEnded);
		if (levelItem.ownEventsEnable[EVENT_ACTION])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback("levelFailed", onLevelEnded);
		if (levelItem.ownEventsEnable[EVENT_ACTION])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}

	private void action(Object sender_in)
	{
		// Presses that arrive during a turn are dropped rather than queued.
		if (!isRotating)
		{
			Vector3 localEulerAngles = rotateVector[num_turn];
			isRotating = true;
			PlaySound("angle_rotate");
			StartCoroutine(Rotate(localEulerAngles));
		}
	}

	private IEnumerator Rotate(Vector3 rotation)
	{
		while (isRotating)
		{
			// Turns at speed*100 degrees per second (2 gives 200), in -z when rotateToLeft.
			transform.Rotate(new Vector3(0f, 0f, (rotateToLeft ? -1f : 1f) * Time.deltaTime * (speed * 100)));
			// Stops once within 4 degrees, which needs each frame's step to stay under the
			// 8-degree-wide window; at speed 2 and 60 fps the step is about 3.3 degrees, and the
			// angle is then snapped below.
			if (Mathf.Abs(transform.localEulerAngles.z - rotation.z) < 4f)
			{
				isRotating = false;
			}
			yield return null;
		}
		if (num_turn == 0)
		{
			transform.rotation = Quaternion.identity;
		}
		else
		{
			transform.Rotate(0f, 0f, rotation.z - transform.localEulerAngles.z);
		}
		if (rotateToLeft)
		{
			num_turn--;
		}
		else
		{
			num_turn++;
		}
		// Right turns then target 90, 180, 270, 0 in a loop, and left turns 270, 180, 90, 0.
		if (num_turn > 3)
		{
			num_turn = 0;
		}
		else if (num_turn < 0)
		{
			num_turn = 3;
		}
		isRotating = false;
	}

	protected void onLevelEnded(object sender_in)
	{
		StopCoroutine("Rotate");
		Destroy(this);
	}
}
