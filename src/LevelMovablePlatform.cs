/*
 * Drives a platform through path points taken from the children of the parent's "path" object.
 * Notifications trigger moves that run in the movePlatform coroutine; with useRotationTool, the
 * platform follows a rotation UI each frame between two border points. Requests set ray to "front"
 * or "back" and fill currentWay with Hashtables holding each target's point and index. The
 * coroutine consumes that queue, updating nextPoint and currentPoint. Touching colliders are kept
 * in collidersOnPlatform so riders can be stopped or carried. Level completion or failure stops
 * any move and makes the body kinematic.
 */
using UnityEngine;
using System.Collections;

public class LevelMovablePlatform : LevelObject {
	/// <summary>
	/// Index into points of the point last reached; every move is planned from it.
	/// </summary>
	[SerializeField][HideInInspector] public int currentPoint = 0;
	/// <summary>
	/// Velocity magnitude for path moves; in rotation-tool mode a hundredth of it is the step per
	/// changed frame.
	/// </summary>
	[HideInInspector] [SerializeField] public float speed = 0;
	public bool useRotationTool = false;
	[HideInInspector] public LevelRotatatedUI rotationItem;

	public bool isVerticalMoving = false;
	public bool isDetectObjects = true;

	/// <summary>
	/// Non-trigger colliders touching the platform, each listed once.
	/// </summary>
	ArrayList collidersOnPlatform = new ArrayList();
	protected ArrayList points;
	/// <summary>
	/// Direction of the last request; toMove uses it to run the opposite way next.
	/// </summary>
	protected string ray = null;
	/// <summary>
	/// Target of the current leg, or null when idle; its "id" snaps currentPoint when a move is
	/// interrupted.
	/// </summary>
	protected Hashtable nextPoint;
	/// <summary>
	/// Targets left after nextPoint; null means no move is running.
	/// </summary>
	protected ArrayList currentWay = null;
	protected ColliderExtension colliderExtension;
	/// <summary>
	/// Clamp limits for rotation-tool mode, taken from path points 0 and 2.
	/// </summary>
	Vector3 minBorder;
	Vector3 maxBorder;
	public string debugPointGraphixName = "circle";

	/// <summary>
	/// Indexes into levelItem.ownEvents and ownEventsEnable for incoming move commands.
	/// </summary>
	public const int EVENT_MOVE = 0;
	public const int EVENT_MOVE_TO_BACK_ONE = 1;
	public const int EVENT_MOVE_TO_FRONT_ONE = 2;
	public const int EVENT_MOVE_TO_BACK_UNTILL_END = 3;
	public const int EVENT_MOVE_TO_FRONT_UNTILL_END = 4;
	
	/// <summary>
	/// Indexes into levelItem.sendEvents and sendEventsEnable for notifications this platform
	/// posts.
	/// </summary>
	public const int EVENT_IS_BEGIN_TO_MOVE = 0;
	public const int EVENT_IS_END_TO_MOVE = 1;

	/// <summary>
	/// Rotation UI value last applied; Update moves only when the UI differs from it by 0.01 or
	/// more.
	/// </summary>
	float rotationValue;

	/// <summary>
	/// Velocity last set on the "colliders" body; zero once a move ends.
	/// </summary>
	public Vector2 ChangeSpeed { get; set; }
	public override void configurate() {
		base.configurate();
		Transform pathTr = transform.parent.Find("path");
		
		points = new ArrayList();
		for (int i = 0; i < pathTr.childCount; i++) {
			// Each point keeps the platform's own z, so moves change only x and y.
			points.Add(new Vector3(pathTr.GetChild(i).position.x, pathTr.GetChild(i).position.y, transform.position.z));
		}

		if (isDetectObjects) {
			colliderExtension = gameObject.GetComponent<ColliderExtension>();
			colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
			colliderExtension.onColliderExit_evnt += onTriggerExit2D;
		}

		if (useRotationTool) {
			configurateAsUsedRotationTool();
		}

		createJoint();
	}

	/// <summary>
	/// Adds a rotation-locked Rigidbody2D hinged to the "colliders" child's body, which is the body
	/// the coroutine gives velocity.
	/// </summary>
	void createJoint() {
		gameObject.AddComponent<Rigidbody2D>();
		GetComponent<Rigidbody2D>().fixedAngle = true;
		gameObject.AddComponent<HingeJoint2D>();
		gameObject.GetComponent<HingeJoint2D>().connectedBody = transform.Find("colliders").gameObject.GetComponent<Rigidbody2D>();
	}

	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
		NotificationCenter.getI.addCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.addCallback("levelFailed", onLevelEnded);

		// Only enabled own events are subscribed; removal repeats the same checks so both sides
		// match.
		if(levelItem.ownEventsEnable[EVENT_MOVE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE], toMove);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_ONE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_ONE], toMoveOneBack);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_ONE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_ONE], toMoveOneFront);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_UNTILL_END]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_UNTILL_END], toMoveBackTillEnd);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_UNTILL_END]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_UNTILL_END], toMoveFrontTillEnd);
		}
	}

	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback("levelFailed", onLevelEnded);
		
		// Own events were subscribed only for events objects, through LevelObject.configurate, so
		// other objects stop here.
		if (!levelItem.isEventsObject) {
			return;
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE], toMove);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_ONE]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_ONE], toMoveOneBack);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_ONE]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_ONE], toMoveOneFront);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_UNTILL_END]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_UNTILL_END], toMoveBackTillEnd);
		}
		if(levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_UNTILL_END]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_UNTILL_END], toMoveFrontTillEnd);
		}
	}

	void configurateAsUsedRotationTool() {
		// Needs at least three path points, since the borders read indexes 0 and 2.
		rotationItem = transform.parent.Find("rotation_item(Clone)").GetComponent<LevelRotatatedUI>();

		minBorder = (Vector3)points[0];
		maxBorder = (Vector3)points[2];
	}

	protected void toMove() {
		toMove(null);
	}

	/// <summary>
	/// Alternates full runs: a running move is stopped and snapped to its target first, and at the
	/// last point ray becomes "front" so the platform runs back. For example, with 4 points, ray
	/// "back" and currentPoint 1, it runs to 3; the next call runs 2, 1, 0.
	/// </summary>
	protected void toMove(Object sender_in = null) {
		if (currentWay != null) {
			StopCoroutine("movePlatform");
			currentPoint = (int)nextPoint["id"];
		}

		currentWay = new ArrayList();
		if (currentPoint + 1 == points.Count) {
			ray = "front";
		}
		if (ray == "front") {
			toMoveBackTillEnd(this);
		} else {
			toMoveFrontTillEnd(this);
		}
	}

	/// <summary>
	/// Queues one step to the point before currentPoint. If the current leg already targets that
	/// index, the move is left running; otherwise it is replaced without snapping currentPoint.
	/// </summary>
	void toMoveOneBack(Object sender_in) {
		ray = "back";
		if (currentPoint == 0) {
			return;
		}
		
		if (currentWay != null) {
			if(points[currentPoint - 1] == points[(int) nextPoint["id"]]) {
				return;
			}
			StopCoroutine("movePlatform");
		}
		
		currentWay = new ArrayList();
		
		Hashtable point = new Hashtable();
		point.Add("point", points[currentPoint - 1]);
		point.Add("id", currentPoint - 1);
		currentWay.Add(point);
		StartCoroutine("movePlatform");
	}

	/// <summary>
	/// Mirror of toMoveOneBack toward the next point; does nothing at the last point.
	/// </summary>
	void toMoveOneFront(Object sender_in) {
		ray = "front";
		if (currentPoint >= points.Count - 1) {
			return;
		}
		
		
		if (currentWay != null) {
			if(points[currentPoint + 1] == points[(int) nextPoint["id"]]) {
				return;
			}
			StopCoroutine("movePlatform");
		}
		
		currentWay = new ArrayList();
		Hashtable point = new Hashtable();
		point.Add("point", points[currentPoint + 1]);
		point.Add("id", currentPoint + 1);
		currentWay.Add(point);
		StartCoroutine("movePlatform");
	}

	/// <summary>
	/// Queues every point after currentPoint in order; for example, with 5 points and currentPoint
	/// 1 the route is 2, 3, 4.
	/// </summary>
	protected void toMoveFrontTillEnd(Object sender_in) {
		ray = "front";
		
		if (currentPoint >= points.Count - 1) {
			return;
		}

		// A move underway is cut short at its target, as toMove does, and the route is built anew.
		if (currentWay != null && nextPoint != null) {
			StopCoroutine("movePlatform");
			currentPoint = (int)nextPoint["id"];
		}
		currentWay = new ArrayList();
		
		for (int i = (currentPoint + 1); i < points.Count; i++ ) {
			Hashtable point = new Hashtable();
			point.Add("point", points[i]);
			point.Add("id", i);
			currentWay.Add(point);
		}
		
		if(currentWay.Count > 0) {
			StartCoroutine("movePlatform");
		}
	}

	/// <summary>
	/// Queues the points before currentPoint in reverse; from 3 the route is 2, 1, 0.
	/// </summary>
	protected void toMoveBackTillEnd(Object sender_in) {
		ray = "back";
		
		if (currentPoint == 0) {
			return;
		}

		if (currentWay != null && nextPoint != null) {
			StopCoroutine("movePlatform");
			currentPoint = (int)nextPoint["id"];
		}
		currentWay = new ArrayList();
		
		for (int i = currentPoint - 1; i >= 0; i-- ) {
			Hashtable point = new Hashtable();
			point.Add("point", points[i]);
			point.Add("id", i);
			currentWay.Add(point);
		}

		if(currentWay.Count > 0) {
			StartCoroutine("movePlatform");
		}
	}

	/// <summary>
	/// Consumes currentWay one leg at a time and posts the enabled begin and end events around the
	/// whole run. Each frame it sets a velocity on the "colliders" body; within 0.05 units of a
	/// target it snaps there, records currentPoint and takes the next target.
	/// </summary>
	IEnumerator movePlatform() {
		if(levelItem.sendEventsEnable[EVENT_IS_BEGIN_TO_MOVE]) {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_BEGIN_TO_MOVE], this);
		}
	
		nextPoint = (Hashtable)currentWay[0];
		// Runs with nextPoint already set, so overrides can read the leg being started.
		checkForEveryPoint();
		currentWay.RemoveAt(0);


		if(gameObject.name.IndexOf("flower") != -1) {
			PlaySound("Flower_Moving");
		} else if(gameObject.name.IndexOf("stone") != -1) {
			PlaySound("Stone_Moving");
		}

		if (gameObject.name.IndexOf("Press") != -1) {
			PlaySound("Press_Short");
		}

		// Ease-in: a leg's first frames divide velocity by 10, 8, 6, 4 and 2, then run at full
		// speed; it resets at each reached point.
		int slowMotion = 10;
		checkCollidersOnPlatform();
		while (true) {
			transform.Find("colliders").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			Vector2 platformSpeed = Vector2.zero;
			Vector3 nextPointPos = (Vector3)nextPoint["point"];
			// Axis-aligned legs get a unit direction. Diagonal legs split 1 between the axes by
			// distance, so the components sum to 1 rather than the vector having length 1: dX 3
			// and dY 1 give 0.75 and 0.25.
			if (transform.position.x - nextPointPos.x == 0) {
				platformSpeed.y = transform.position.y > nextPointPos.y ? -1 : 1;
			} else if (transform.position.y - nextPointPos.y == 0) {
				platformSpeed.x = transform.position.x > nextPointPos.x ? -1 : 1;
			} else {
				float dY = Mathf.Abs(transform.position.y - nextPointPos.y);
				float dX = Mathf.Abs(transform.position.x - nextPointPos.x);
				platformSpeed.x = dX/(dX+dY);
				platformSpeed.y = 1 - platformSpeed.x;

				platformSpeed.x = transform.position.x > nextPointPos.x ? -platformSpeed.x : platformSpeed.x;
				platformSpeed.y = transform.position.y > nextPointPos.y ? -platformSpeed.y : platformSpeed.y;
			}

			platformSpeed *= speed;
			if (slowMotion > 0) {
				platformSpeed /= slowMotion;
				slowMotion -= 2; 
			}

			transform.Find("colliders").GetComponent<Rigidbody2D>().velocity = platformSpeed;
			ChangeSpeed = transform.Find("colliders").GetComponent<Rigidbody2D>().velocity;
			// Yielding a plain value waits one frame before the arrival check.
			yield return Time.deltaTime;

			// The snap removes the remaining gap, so each leg starts exactly on a path point.
			if (Vector3.Distance(transform.position, (Vector3)nextPoint["point"]) <= 0.05f) {
				slowMotion = 10;
				checkCollidersOnPlatform();
				transform.position = (Vector3)nextPoint["point"];
				currentPoint = (int)nextPoint["id"];
				if (currentWay.Count > 0) {
					nextPoint = (Hashtable)currentWay[0];
					checkForEveryPoint();
					currentWay.RemoveAt(0);
 				} else {
					break;
				}
			}
		}
		transform.Find("colliders").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		ChangeSpeed = transform.Find("colliders").GetComponent<Rigidbody2D>().velocity;

		// Clearing these marks the platform idle, which the move requests test before
		// interrupting.
		currentWay = null;
		nextPoint = null;
		checkAfterTheEndOfMove();

		if(gameObject.name.IndexOf("flower") != -1) {
			PlaySound("Stop_Flower_Moving");
		} else if(gameObject.name.IndexOf("stone") != -1) {
			PlaySound("Stop_Stone_Moving");
		}

		if(levelItem.sendEventsEnable[EVENT_IS_END_TO_MOVE]) {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_END_TO_MOVE], this);
		}
	}

	/// <summary>
	/// Zeroes the velocity of riders named "idle" or "main" at a move's start and at each reached
	/// point; a destroyed entry ends the scan.
	/// </summary>
	private void checkCollidersOnPlatform() {
		foreach (Collider2D collider in collidersOnPlatform) {
			if (collider == null) {
				break;
			}
			if(collider.name == "idle" || collider.name == "main") {
				collider.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			}
		}
	}
	
	//return if object on platform or not
	public bool GetObjectOnPlatform(GameObject go)
	{
		// A match is a tracked collider whose direct parent is go's transform.
		foreach (Collider2D collider in collidersOnPlatform) {
			if(collider.transform.parent == go.transform) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Hook called once a run has ended and the platform is idle; the base does nothing.
	/// </summary>
	protected virtual void checkAfterTheEndOfMove() {
	
	}

	/// <summary>
	/// Hook called as each leg begins, while nextPoint holds its target.
	/// </summary>
	protected virtual void checkForEveryPoint() {
	
	}

	/// <summary>
	/// Triggers never count as riders, and a collider entering again is not added twice.
	/// </summary>
	protected virtual void onTriggerEnter2D(Collider2D collider) {
		if (collider.isTrigger) {
			return;
		}
		if(!collidersOnPlatform.Contains(collider)) {
			collidersOnPlatform.Add(collider);
		}
	}

	protected virtual void onTriggerExit2D(Collider2D collider) {
		if (collider.isTrigger) {
			return;
		}
		Debug.Log(collider.transform.parent.name);
		collidersOnPlatform.Remove(collider);
	}

	/// <summary>
	/// Rotation-tool mode only: prunes destroyed or inactive riders, then moves by one fixed step
	/// when the UI value changed, clamping to the borders.
	/// </summary>
	private void Update() {
		if (useRotationTool) {
			for (int i = 0; i < collidersOnPlatform.Count; i++) {
				Collider2D collider = (Collider2D) collidersOnPlatform[i];
				// A destroyed rider is dropped without being read.
				if (collider == null) {
					collidersOnPlatform.RemoveAt(i);
					i--;
				} else if (!collider.gameObject.activeInHierarchy) {
					// onTriggerExit2D removes the non-trigger entry at i, so the index steps back
					// to visit the item shifted into its place.
					onTriggerExit2D(collider);
					i--;
				}
			}

			if (Mathf.Abs(rotationValue - rotationItem.value) < 0.01) {
				return;
			}
			int movingFactor = 0;
			// The step does not scale with how much the value changed, and a rising value gives
			// -1; speed 5 moves 0.05 units per changed frame.
			if (rotationValue != rotationItem.value) {
				movingFactor = rotationValue < rotationItem.value ? -1 : 1;
				if (isVerticalMoving) {
					transform.position += new Vector3(0, movingFactor*speed/100, 0);
				} else {
					transform.position += new Vector3(movingFactor*speed/100, 0, 0);
				}
			}
			
			rotationValue = rotationItem.value;
			if (isVerticalMoving) {
				// Vertically, minBorder is the upper limit and maxBorder the lower; riders are
				// carried only on frames that end inside, not on clamped frames.
				if (transform.position.y >= minBorder.y) {
					transform.position = new Vector3(transform.position.x, minBorder.y, transform.position.z);
				} else if (transform.position.y <= maxBorder.y) {
					transform.position = new Vector3(transform.position.x, maxBorder.y, transform.position.z);
				} else {
					moveConnectedColliders(movingFactor);
				}
			} else {
				// Horizontally, minBorder.x is the left limit and maxBorder.x the right.
				if (transform.position.x <= minBorder.x) {
					transform.position = new Vector3(minBorder.x, transform.position.y, transform.position.z);
				} else if (transform.position.x >= maxBorder.x) {
					transform.position = new Vector3(maxBorder.x, transform.position.y, transform.position.z);
				} else {
					moveConnectedColliders(movingFactor);
				}
			}
		}
	}

	/// <summary>
	/// Riders are moved by the same step so they keep their place; bob moves only while his "idle"
	/// collider is active. The step is along y when the platform moves vertically, else along x.
	/// </summary>
	void moveConnectedColliders(int movingFactor_in) {
		Vector3 step = isVerticalMoving ? new Vector3(0, speed*movingFactor_in/100) : new Vector3(speed*movingFactor_in/100, 0);
		if (collidersOnPlatform.Count > 0) {
			for (int i = 0; i < collidersOnPlatform.Count; i++) {
				Collider2D collider = (Collider2D) collidersOnPlatform[i];
				if (collider.transform.parent.parent.name == "bob") {
					if (collider.name == "idle" && collider.gameObject.activeInHierarchy) {
						collider.transform.parent.parent.position += step;
					}
				} else {
					// Other riders move through the rigidbodyObject of the LevelItem on their
					// grandparent.
					collider.transform.parent.parent.GetComponent<LevelItem>().rigidbodyObject.transform.position += step;
				}
			}
		}
	}

	/// <summary>
	/// Stops any path move; IsKinematic also zeroes the body's velocity.
	/// </summary>
	protected void onLevelEnded(object sender_in) {
		StopCoroutine("movePlatform");
		IsKinematic = true;
	}
}
