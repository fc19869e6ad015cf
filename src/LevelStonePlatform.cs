/*
 * Wires pressing the child "touch_zone" UI item to the inherited toMove handler after base setup.
 */
using UnityEngine;

public class LevelStonePlatform : LevelMovablePlatform
{
	tk2dUIItem touchZone;

	public override void configurate()
	{
		base.configurate();
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += toMove;
	}
}
