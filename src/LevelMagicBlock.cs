/*
 * A block that moves into place after a single click. The click posts the END notification,
 * removes the touch zone and starts a coroutine that spins the block along a straight line to a
 * target read from a sibling marker. On arrival the block squares its rotation to zero, plays a
 * sound and enables its collider, which stays off until then.
 */
using UnityEngine;
using System.Collections;

public class LevelMagicBlock : LevelObject {

	private static int END = 0;

	public float speed = 5f;
	public int numOfRotationCircles =1;

	private tk2dUIItem touchZone;
	private SkeletonAnimation graphix;
	private Vector3 targetPosition;
	private float rotationSpeed;
	private float fromRotation;
	private float fromDistance;
	private BoxCollider2D col;

	public override void configurate() {
		base.configurate();

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += onClicked;

		// The marker's world position is kept and the marker destroyed, so a second configurate
		// would find no marker.
		targetPosition = transform.parent.Find("target_position").position;
		Destroy(transform.parent.Find("target_position").gameObject);

		col = transform.Find("colliders").GetChild(0).GetComponent<BoxCollider2D>();
		col.enabled = false;
	}

	private void onClicked() 
	{
		PlaySound("PartBridge_Select");
		NotificationCenter.getI.postNotification(levelItem.sendEvents[END], this);

		touchZone.OnDown -= onClicked;
		Destroy(touchZone.gameObject);

		StartCoroutine("moveToPlace");
	}

	private IEnumerator moveToPlace() 
	{
		fromRotation = numOfRotationCircles*360 + this.transform.rotation.eulerAngles.z;
		fromDistance = Vector3.Distance (this.transform.position, targetPosition);
		// Example: one circle, start angle 0, distance 10, speed 5 gives 360/(10/5) = 180 degrees
		// per second, about one turn over the two-second trip.
		rotationSpeed = fromRotation/(fromDistance/speed);

		while(true){
			this.transform.Rotate(0, 0, -rotationSpeed*Time.deltaTime);
			this.transform.position = Vector3.MoveTowards(this.transform.position, targetPosition, Time.deltaTime*speed);
			
			if(this.transform.position == targetPosition){
				// Rotating by minus the current z brings the angle back to zero.
				this.transform.Rotate(0, 0, -this.transform.rotation.eulerAngles.z);
				break;
			}
			
			yield return Time.deltaTime;
		}

		PlaySound("PartBridge_Set");
		col.enabled = true;
	}
}
