/*
 * Fires a projectile in a straight line toward a target point and reacts to what its trigger
 * touches: it bounces off a mirror, damages the dragon, or hits bob and removes itself. go sets
 * the velocity once, and mirror is the only other thing that changes it. The projectile listens
 * for "dragon_attacked" from configurate until it is destroyed, whether it flies out of bounds,
 * burns away on that notification or is destroyed otherwise. Each of those paths removes the
 * callback.
 */
using UnityEngine;

public class LevelDragonsFireball : LevelObject
{
	private Vector3 targetPoint;
	/// <summary>
	/// Set by go; when true, mirror sends the ball straight right instead of reflecting it.
	/// </summary>
	private bool isMain;
	public float speed = 2f;

	private ColliderExtension trigger;

	public LevelDragonsFireball ()
	{
	}

	public override void configurate ()
	{
		base.configurate ();
		NotificationCenter.getI.addCallback ("dragon_attacked", destroyByDragon);
		// The trigger is hooked up only after half a second, so contacts during the first 0.5 s
		// are not handled.
		Invoke ("enableTrigger", 0.5f);
	}

	private void enableTrigger ()
	{
		trigger = transform.Find ("colliders").GetChild (0).GetComponent<ColliderExtension> ();
		trigger.onColliderEnter_evnt += onTriggerEnter;
	}

	public void go (Vector3 targetPoint_in, bool isMain_in)
	{
		targetPoint = targetPoint_in;
		isMain = isMain_in;
		// The direction from correctToBob is scaled by speed, so the resulting velocity is fixed
		// here until mirror changes it.
		Vector2 vect = correctToBob ();
		GetComponent<Rigidbody2D> ().velocity = vect * speed;
	}

	/// <summary>
	/// Returns a direction whose components' absolute values add up to 1, not a unit vector. From
	/// (0,0) to (3,1): dx=3, dy=1, so x=0.75 and y=0.25, and speed 2 gives velocity (1.5, 0.5). A
	/// diagonal shot is therefore slower than a straight one. When the position equals the target,
	/// the first branch returns (0, 1).
	/// </summary>
	private Vector2 correctToBob ()
	{
		Transform bob = GameObject.Find ("bob").transform;
		Vector2 res = Vector2.zero;
		
		if (transform.position.x - targetPoint.x == 0) {
			res.y = transform.position.y > targetPoint.y ? -1 : 1;
			return res;
		} 

		if (transform.position.y - targetPoint.y == 0) {
			res.x = transform.position.x > targetPoint.x ? -1 : 1;
			return res;
		}

		float dy = Mathf.Abs (transform.position.y - targetPoint.y);
		float dx = Mathf.Abs (transform.position.x - targetPoint.x);
		res.x = dx / (dx + dy);
		res.y = 1 - res.x;
		res.x = transform.position.x > targetPoint.x ? -res.x : res.x;
		res.y = transform.position.y > targetPoint.y ? -res.y : res.y;
		return res;
	}

	private void onTriggerEnter (Collider2D collider_in)
	{
		// The checks are separate ifs, not else-ifs, and each tests the name of the collider's
		// grandparent or parent object.
		if (collider_in.transform.parent.parent.name == "mirror") {
			PlaySound ("Fireball_Mirror");
			mirror ();
		}

		if (collider_in.transform.parent.parent.name == "Dragon") {
			collider_in.transform.parent.parent.GetComponent<LevelDragonBoss> ().attacked ();
			PlaySound ("Dragon_Hurt");
			Destroy (collider_in.gameObject);
		}
	
		// Bob is hit only while no object named "fireballs: off" exists in the scene and bob has
		// not failed. Only this branch destroys the fireball itself.
		if (collider_in.name == "sensor"
		    && GameObject.Find ("fireballs: off") == null
		    && collider_in.transform.parent.name == "bob"
		    && !collider_in.transform.parent.GetComponent<BobController> ().isFailed) {
			collider_in.transform.parent.GetComponent<BobController> ().fire ();
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// The main ball leaves horizontally to the right at full speed; any other flips x and sets y
	/// to speed with the opposite sign of its current y (downward when y is zero).
	/// </summary>
	public void mirror ()
	{
		if (isMain) {
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (speed, 0);
			return;
		}
		// With velocity (1.5, 0.5) and speed 2, the result is (-1.5, -2).
		GetComponent<Rigidbody2D> ().velocity = new Vector2 (-GetComponent<Rigidbody2D> ().velocity.x, 
			-speed * Mathf.Sign (GetComponent<Rigidbody2D> ().velocity.y));
	}

	private void Update ()
	{
		// These are the world-space play bounds: x from -2 to 13 and y from -2 to 10.
		if (transform.position.x < -2 || transform.position.x > 13 || transform.position.y < -2 || transform.position.y > 10) {
			NotificationCenter.getI.removeCallback ("dragon_attacked", destroyByDragon);
			Destroy (gameObject);
		}
	}

	private void destroyByDragon (object sender_in)
	{
		NotificationCenter.getI.removeCallback ("dragon_attacked", destroyByDragon);
		transform.Find ("graphics_2").gameObject.SetActive (true);
		transform.Find ("graphics_2").GetComponent<SkeletonAnimation> ().AnimationName = "burn_away";
		transform.Find ("graphics_2").GetComponent<SkeletonAnimation> ().Reset ();
		// The burn animation is reparented before Destroy so it keeps playing after the fireball
		// is gone.
		transform.Find ("graphics_2").parent = transform.parent;
		Destroy (gameObject);
	}

	private void OnDestroy ()
	{
		NotificationCenter.getI.removeCallback ("dragon_attacked", destroyByDragon);
	}
}
