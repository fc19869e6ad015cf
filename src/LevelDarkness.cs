/*
 * A darkness overlay whose BoxCollider blocks touches until its own event fires. The event fades
 * the sliced sprite out, then removes the collider and posts the hidden notification. configurate
 * sizes the collider from the sprite's dimensions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelDarkness : LevelObject 
{
	/// <summary>
	/// Index into levelItem.ownEvents, while EVENT_ON_HIDDEN indexes sendEvents, so both can be 0.
	/// </summary>
	public const int EVENT_TO_SHOW				= 0;
	public const int EVENT_ON_HIDDEN			= 0;
	public float hideSpeed = 1.0f;

	private BoxCollider lockCollider;
	private tk2dSlicedSprite graphix;

	//---------------------------------------------------------
	public override void configurate()
	{
		base.configurate();
	
		lockCollider = gameObject.GetComponent<BoxCollider>();
		graphix      = transform.Find("graphics").GetComponent<tk2dSlicedSprite>();

		correctCollider();
	}
	
	//---------------------------------------------------------
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();

		if (levelItem.ownEventsEnable[EVENT_TO_SHOW])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SHOW], hide);
		}
	}

	//---------------------------------------------------------
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();

		if (levelItem.ownEventsEnable[EVENT_TO_SHOW])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SHOW], hide);
		}
	}
	
	//--------------------------------------------------------
	private void correctCollider()
	{
		lockCollider.center = graphix.transform.localPosition;
		// Dimensions are divided by 100 and shrunk by 0.3, so a 500 by 300 sprite gets a 4.7 by
		// 2.7 collider.
		lockCollider.size   = new Vector3(
			graphix.dimensions.x / 100.0f - .3f,
			graphix.dimensions.y / 100.0f - .3f,
			1.0f
		);
	}
	
	//--------------------------------------------------------
	private void hide(object sender_in)
	{
		PlaySound("Lamp_On");

		StartCoroutine("hideProcess");
	}

	//---------------------------------------------------------
	private IEnumerator hideProcess()
	{
		while (true)
		{
			// Alpha drops by hideSpeed per second, so with hideSpeed 1 a fully opaque sprite fades
			// in about one second.
			graphix.color = new Color(255, 255, 255, graphix.color.a - hideSpeed * Time.deltaTime);

			// Alpha is clamped to exactly 0 on the frame it crosses zero.
			if (graphix.color.a <= 0)
			{
				graphix.color = new Color(255, 255, 255, 0.0f);
				break;
			}

			yield return Time.deltaTime;
		}

		// Touches stop being blocked only once the fade has finished.
		Destroy(lockCollider);

		if (levelItem.sendEventsEnable[EVENT_ON_HIDDEN])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_HIDDEN], this);
		}
	}
} // end LevelDarkness
