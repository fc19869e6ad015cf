/*
 * Lets the player drag a platform with the pointer. A press on touch_zone starts a hold and
 * records the offset between the pointer and the platform. While held, each Update sets the
 * Rigidbody2D velocity to steer the platform toward the pointer minus that offset, on the allowed
 * axes only. Trigger enter and exit with colliders under an object named handle_trigger record
 * which side that trigger lies on, and motion toward that side is zeroed. Releasing the left mouse
 * button ends the hold and zeroes the velocity. configurate must run first, because it wires both
 * callbacks.
 */
using UnityEngine;

public class LevelHandlePlatform : LevelObject 
{
	/// <summary>
	/// Per-axis lock: when false, the pointer's coordinate on that axis is ignored and the grab
	/// offset on it is cleared in Update.
	/// </summary>
	public bool isMovableX = true;
	public bool isMovableY = true;
	/// <summary>
	/// When false, unhold returns the body to non-kinematic physics after a drag. When true, it is
	/// left kinematic.
	/// </summary>
	public bool isKinematicAlways = true;

	private tk2dUIItem      touchZone;

	private bool            isHoldNow = false;
	/// <summary>
	/// Pointer position minus platform position at grab time, in world units, so the grabbed point
	/// stays under the pointer.
	/// </summary>
	private Vector3         dimensions;

	private ColliderExtension trigger;
	/// <summary>
	/// Holds -1, 0 or 1 per axis for the side of the handle_trigger collider relative to the
	/// platform. Zero means no blocking.
	/// </summary>
	private Vector2         currentTrigger = new Vector2(0, 0);

	public LevelHandlePlatform() : base() {}

	public override void configurate(){
		base.configurate ();

		// Init Callbacks
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += hold;

		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		trigger.onColliderExit_evnt += onTriggerExit;

	}

	// Actions
	public override void addEventsToNotificationCenter(){
		base.addEventsToNotificationCenter ();
	}

	protected override void removeEventsFromNotificationCenter (){
		base.removeEventsFromNotificationCenter ();
	}

	private void hold () {
		isHoldNow = true;
		IsKinematic = true;

		dimensions = new Vector3(
			tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).x -  transform.position.x,
			tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).y - transform.position.y,
			0
		);
	}

	private void unhold(){
		isHoldNow = false;
		if(!isKinematicAlways)
			GetComponent<Rigidbody2D>().isKinematic = false;
		GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
	}

	// processing
	void Update () 
	{
		if(isHoldNow){
			// Refresh velocity
			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;

			// Calculate velocity vector
			Vector2 velocityDimensions = Vector3.zero;

			float tempPositionX = isMovableX ? tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).x : transform.position.x;
			float tempPositionY = isMovableY ? tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).y : transform.position.y;

			Vector3 tempTransform = new Vector3 (
				tempPositionX, 
				tempPositionY, 
				transform.position.z
			);

			if(!isMovableX)
				dimensions.x = 0;
			if(!isMovableY)
				dimensions.y = 0;

			tempTransform -= dimensions;

			if (Vector3.Distance(tempTransform, transform.position) > 0.1f)
			{
				float a = Mathf.Abs(transform.position.y - tempTransform.y);
				float b = Mathf.Abs(transform.position.x - tempTransform.x);

				// Example: b=4, a=2 gives x = 1 - 0.5 = 0.5 and y = 0.5. b=2, a=4 gives x = 2/4 =
				// 0.5 and y = 0.5. Signs then follow the target, and after the scaling by 5 the
				// absolute components sum to 5.
				velocityDimensions.x = b > a ? 1 - a/b : b/a;
				velocityDimensions.y = 1 - velocityDimensions.x;
				velocityDimensions.x = transform.position.x > tempTransform.x ? -velocityDimensions.x : velocityDimensions.x;
				velocityDimensions.y = transform.position.y > tempTransform.y ? -velocityDimensions.y : velocityDimensions.y;

				velocityDimensions *= 5;

				// Блокируем движения через триггер
				// Если позитивное направление
				if(velocityDimensions.x > 0 == currentTrigger.x > 0 && currentTrigger.x != 0)
					velocityDimensions.x = 0;
				if(velocityDimensions.y > 0 == currentTrigger.y > 0 && currentTrigger.y != 0)
					velocityDimensions.y = 0;

				// Process translate
				GetComponent<Rigidbody2D>().velocity = velocityDimensions;
			}

			// Checked only while held. GetMouseButtonUp is true only on the frame the button is
			// released.
			if(Input.GetMouseButtonUp(0))
				unhold();
		}
	}
		
	// Обработчик входа в триггер
	private void onTriggerEnter(Collider2D collider_in){
		if(collider_in.transform.parent.parent.name != "handle_trigger") return; 


		// Only exact equality of positions gives 0.
		if(collider_in.transform.position.x > transform.position.x)
			currentTrigger.x = 1;
		else if(collider_in.transform.position.x == transform.position.x)
			currentTrigger.x = 0;
		else currentTrigger.x = -1;

		if(collider_in.transform.position.y > transform.position.y)
			currentTrigger.y = 1;
		else if(collider_in.transform.position.y == transform.position.y)
			currentTrigger.y = 0;
		else currentTrigger.y = -1;
	}

	// Обработчик выхода из триггера
	private void onTriggerExit(Collider2D collider_in){
		if(collider_in.transform.parent.parent.name != "handle_trigger") return; 

		// Leaving any handle_trigger collider clears both axes at once.
		currentTrigger = Vector2.zero;
	}
}
