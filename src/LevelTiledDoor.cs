/*
 * Opens and closes a door by resizing a tiled sprite between open and closed dimensions over
 * completeTime seconds, while its box collider is either switched on and off or widened and
 * narrowed in step. configurate reads the serialized sizes, finds the door's graphics and first
 * collider child, and sets both to the starting isOpened state. openDoor and closeDoor compute
 * per-second rates and start a named coroutine that updates every frame and snaps to the final
 * size. A finished move can lock the door, after which both requests are ignored.
 */
using System.Collections;
using UnityEngine;

public class LevelTiledDoor : LevelObject
{
	public bool isEditorMode;

	[SerializeField]
	[HideInInspector]
	public bool isFlipped;

	[SerializeField]
	[HideInInspector]
	public bool isOpened = true;

	[SerializeField]
	public bool toLockOnClose;

	[SerializeField]
	[HideInInspector]
	public float dimensionsOpenX;

	[HideInInspector]
	[SerializeField]
	public float dimensionsOpenY = 50f;

	[HideInInspector]
	[SerializeField]
	public float dimensionsCloseX;

	[HideInInspector]
	[SerializeField]
	public float dimensionsCloseY;

	[SerializeField]
	public float completeTime = 0.2f;

	[SerializeField]
	public bool toLockOnOpen;

	public bool isAnimateCollider = true;

	public const int EVENT_OPEN_DOOR = 0;

	public const int EVENT_CLOSE_DOOR = 1;

	private GameObject door;

	private Vector2 speed;

	private Vector2 dimensionsOpen;

	private Vector2 dimensionsClose;

	private tk2dTiledSprite tiledSprite;

	/// <summary>
	/// Set only when a move finishes, from toLockOnOpen or toLockOnClose; nothing in this class
	/// clears it, so a locked door stays in its last state.
	/// </summary>
	private bool isLocked;

	/// <summary>
	/// Full collider width as authored in the scene, read once in configurate before the width is
	/// changed.
	/// </summary>
	private float colliderCloseWidth;

	private Vector2 closePosition;

	private BoxCollider2D doorCollider;

	private Vector2 colliderSpeed;

	private tk2dSprite debugSprite;

	public override void configurate()
	{
		base.configurate();
		dimensionsOpen = new Vector2(dimensionsOpenX, dimensionsOpenY);
		dimensionsClose = new Vector2(dimensionsCloseX, dimensionsCloseY);
		door = transform.Find("door").gameObject;
		tiledSprite = transform.Find("door").Find("graphics").GetComponent<tk2dTiledSprite>();
		tiledSprite.dimensions = (isOpened ? dimensionsOpen : dimensionsClose);
		doorCollider = transform.Find("door").Find("colliders").GetChild(0).GetComponent<BoxCollider2D>();
		if (isOpened)
		{
			doorCollider.gameObject.SetActive(false);
			tiledSprite.dimensions = dimensionsOpen;
		}
		else
		{
			doorCollider.gameObject.SetActive(true);
			tiledSprite.dimensions = dimensionsClose;
		}
		if (isAnimateCollider)
		{
			colliderCloseWidth = doorCollider.size.x;
			debugSprite = doorCollider.GetComponent<tk2dSprite>();
			closePosition = doorCollider.transform.localPosition;
			// With the animation on, the collider stays active in both states, and an open door is
			// shown by zero width.
			doorCollider.gameObject.SetActive(true);
			if (isOpened)
			{
				doorCollider.size = new Vector2(0f, doorCollider.size.y);
			}
			else
			{
				doorCollider.size = new Vector2(colliderCloseWidth, doorCollider.size.y);
			}
			// Keeps the box's left edge at closePosition.x minus half the closed width while the
			// width changes: with a closed width of 4 at x 10, a width of 2 is centred at 9 and
			// spans 8 to 10.
			doorCollider.transform.localPosition = new Vector3(closePosition.x - (colliderCloseWidth - doorCollider.size.x) / 2f, doorCollider.transform.localPosition.y, doorCollider.transform.localPosition.z);
			if (debugSprite != null)
			{
				debugSprite.scale = new Vector3(doorCollider.size.x, doorCollider.size.y, 1f);
			}
		}
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_OPEN_DOOR])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_OPEN_DOOR], openDoor);
		}
		if (levelItem.ownEventsEnable[EVENT_CLOSE_DOOR])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_CLOSE_DOOR], closeDoor);
		}
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_OPEN_DOOR])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_OPEN_DOOR], openDoor);
		}
		if (levelItem.ownEventsEnable[EVENT_CLOSE_DOOR])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_CLOSE_DOOR], closeDoor);
		}
	}

	protected void openDoor(Object sender_in)
	{
		if (!isOpened && !isLocked)
		{
			StopAllCoroutines();
			isOpened = true;
			// Rate from the closed to the open size, subtracted each frame: closed (200, 50), open
			// (0, 50) and completeTime 0.2 give (1000, 0), about 17 units a frame at 60 fps.
			speed = new Vector2((dimensionsClose.x - dimensionsOpen.x) / completeTime, (dimensionsClose.y - dimensionsOpen.y) / completeTime);
			if (isAnimateCollider)
			{
				// Uses the collider's current width, so reversing partway through a close still
				// shrinks it to zero in completeTime.
				colliderSpeed = new Vector2(doorCollider.size.x / completeTime, 0f);
			}
			else
			{
				// Without the animation, the blocking collider goes away at the start of the
				// opening, before the sprite shrinks.
				doorCollider.gameObject.SetActive(false);
			}
			PlaySound("Door_Right");
			// Started by name so that stopDoorMoving can stop it with StopCoroutine.
			StartCoroutine("moveDoorToOpen");
		}
	}

	protected void closeDoor(Object sender_in)
	{
		if (isOpened && !isLocked)
		{
			StopAllCoroutines();
			isOpened = false;
			// Both steps are signed and later subtracted, so the height too moves toward the close size.
			speed = new Vector2((dimensionsOpen.x - dimensionsClose.x) / completeTime, (dimensionsOpen.y - dimensionsClose.y) / completeTime);
			if (isAnimateCollider)
			{
				colliderSpeed = new Vector2(colliderCloseWidth / completeTime, 0f);
			}
			else
			{
				// The collider blocks from the start of the closing, while the sprite is still
				// growing.
				doorCollider.gameObject.SetActive(true);
			}
			PlaySound("Door_Left");
			StartCoroutine("moveDoorToClose");
		}
	}

	private IEnumerator moveDoorToOpen()
	{
		while (true)
		{
			// Done only when both axes have reached the open size; an axis whose open and closed
			// sizes are equal has a zero rate and already passes.
			if (tiledSprite.dimensions.x <= dimensionsOpen.x && tiledSprite.dimensions.y <= dimensionsOpen.y)
			{
				tiledSprite.dimensions = dimensionsOpen;
				break;
			}
			tiledSprite.dimensions -= speed * Time.deltaTime;
			if (isAnimateCollider)
			{
				doorCollider.size -= colliderSpeed * Time.deltaTime;
				doorCollider.transform.localPosition = new Vector3(closePosition.x - (colliderCloseWidth - doorCollider.size.x) / 2f, doorCollider.transform.localPosition.y, doorCollider.transform.localPosition.z);
				if (debugSprite != null)
				{
					debugSprite.scale = new Vector3(doorCollider.size.x, doorCollider.size.y, 1f);
				}
			}
			yield return Time.deltaTime;
		}
		if (isAnimateCollider)
		{
			doorCollider.size = new Vector2(0f, doorCollider.size.y);
			doorCollider.transform.localPosition = new Vector3(closePosition.x - (colliderCloseWidth - doorCollider.size.x) / 2f, doorCollider.transform.localPosition.y, doorCollider.transform.localPosition.z);
			if (debugSprite != null)
			{
				debugSprite.scale = new Vector3(doorCollider.size.x, doorCollider.size.y, 1f);
			}
		}
		// State and lock are applied only when the move completes, so a move stopped partway
		// leaves the lock unchanged.
		isLocked = toLockOnOpen;
		isOpened = true;
	}

	private IEnumerator moveDoorToClose()
	{
		while (true)
		{
			if (tiledSprite.dimensions.x >= dimensionsClose.x && tiledSprite.dimensions.y >= dimensionsClose.y)
			{
				tiledSprite.dimensions = dimensionsClose;
				break;
			}
			if (isAnimateCollider)
			{
				doorCollider.size += colliderSpeed * Time.deltaTime;
				doorCollider.transform.localPosition = new Vector3(closePosition.x - (colliderCloseWidth - doorCollider.size.x) / 2f, doorCollider.transform.localPosition.y, doorCollider.transform.localPosition.z);
				if (debugSprite != null)
				{
					debugSprite.scale = new Vector3(doorCollider.size.x, doorCollider.size.y, 1f);
				}
			}
			tiledSprite.dimensions -= speed * Time.deltaTime;
			yield return Time.deltaTime;
		}
		if (isAnimateCollider)
		{
			doorCollider.size = new Vector2(colliderCloseWidth, doorCollider.size.y);
			doorCollider.transform.localPosition = new Vector3(closePosition.x - (colliderCloseWidth - doorCollider.size.x) / 2f, doorCollider.transform.localPosition.y, doorCollider.transform.localPosition.z);
			if (debugSprite != null)
			{
				debugSprite.scale = new Vector3(doorCollider.size.x, doorCollider.size.y, 1f);
			}
		}
		isOpened = false;
		isLocked = toLockOnClose;
	}

	/// <summary>
	/// Halts either move where it is, leaving the sprite and collider at their in-between sizes and
	/// isOpened as last set.
	/// </summary>
	protected void stopDoorMoving()
	{
		StopCoroutine("moveDoorToClose");
		StopCoroutine("moveDoorToOpen");
	}
}
