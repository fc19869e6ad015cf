/*
 * Switches a juice glass's animation when bob's sensor touches it, and on reaching the table
 * trigger lands the glass: it stops, drops one collider, stops listening and moves 2 units back on
 * z.
 */
using UnityEngine;
using Spine.Unity;

public class LevelTutorialJuice : LevelObject {
	private ColliderExtension trigger;
	private SkeletonAnimation graphix;

	public override void configurate()
	{
		base.configurate();
		trigger = GetComponent<ColliderExtension>();
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		graphix.AnimationName = "juice_has";
		trigger.onColliderEnter_evnt += onTriggerEnter;
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		// This branch keeps the handler subscribed, so later contacts can still change the
		// animation.
		if ((collider_in.name == "sensor") && (collider_in.transform.parent.name == "bob"))
		{
			graphix.AnimationName = "drinks";
			PlaySound("bob_drinks");
		}
		else if (collider_in.transform.parent.parent.name == "Juice Trigger")
		{
			PlaySound("glass_put");
			graphix.AnimationName = "jumps_on_the_table";
			IsKinematic = true;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			transform.Find("colliders").GetChild(0).gameObject.SetActive(false);
			trigger.onColliderEnter_evnt -= onTriggerEnter;
			transform.position += new Vector3 (0,0,2);
		}
	}
}
