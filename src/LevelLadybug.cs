/*
 * Walks a ladybug along the inherited movable-platform path, with object detection and
 * notifications turned off. It waits pointPause seconds at each point and flips its skeleton to
 * face the next point.
 */
using UnityEngine;

public class LevelLadybug : LevelMovablePlatform
{
	[HideInInspector]public SkeletonAnimation graphix;

	public int pointPause = 1;
	public bool isReversed;

	public override void configurate(){
		// Set before base.configurate so the base setup runs without detecting objects.
		isDetectObjects = false;
		base.configurate();
        
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		if(isReversed){
			graphix.skeleton.flipX = true;
			if(currentPoint != 0){
				ray = "front";
			}
		}
		graphix.skeleton.flipX = isReversed;
		toMove();
	}

	public override void addEventsToNotificationCenter()
	{
		
	}
	
	protected override void onTriggerEnter2D(Collider2D collider) 
	{
		
	}
	
	protected override void onTriggerExit2D(Collider2D collider) 
	{
		
	}
	
	protected override void checkForEveryPoint() 
	{
		// Example: not reversed, next point x 5 and current x 2 turns it to reversed; reversed
		// with the next point to the left also flips.
		if((((Vector3)nextPoint["point"]).x > transform.position.x && !isReversed) || (((Vector3)nextPoint["point"]).x < transform.position.x && isReversed)){
			toReverse();
		}
	}
	
	protected override void checkAfterTheEndOfMove() 
	{
		// Invoke takes seconds, so pointPause 1 waits one second before the next move.
		Invoke("startMove", pointPause);
	}

	private void startMove() 
	{
		toMove();
	}

	private void toReverse() 
	{
		isReversed = !isReversed;
		graphix.skeleton.flipX = isReversed;
	}
	
}
