/*
 * A movable platform that moves when tapped: configurate wires the touch zone's OnDown to the
 * inherited toMove, and the handler is removed before the base teardown.
 */
using UnityEngine;



public class LevelFlowerPlatform : LevelMovablePlatform {

	tk2dUIItem touchZone;



	//LIFECYCLE
	//=========


	
	
	public override void configurate() {
		base.configurate();
		
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += toMove;

	}

	
	protected override void removeEventsFromNotificationCenter() {
		touchZone.OnDown -= toMove;
		base.removeEventsFromNotificationCenter();
	}
}
