/*
 * Relays Unity's 2D trigger and collision messages on this GameObject to C# events, so other
 * scripts can react to contacts by subscribing instead of adding their own MonoBehaviour. Each
 * handler raises its event only when at least one subscriber is attached.
 */
using System;
using UnityEngine;

public class ColliderExtension : MonoBehaviour
{
	public event Action<Collider2D> onColliderEnter_evnt;

	public event Action<Collider2D> onColliderExit_evnt;

	public event Action<Collider2D> onColliderStay_evnt;

	public event Action<Collider2D> onColliderOut_evnt;

	public event Action<Collider2D> onCollisionEnter_evnt;

	private void OnTriggerEnter2D(Collider2D collider_in)
	{
		if (onColliderEnter_evnt != null)
		{
			this.onColliderEnter_evnt(collider_in);
		}
	}

	private void OnTriggerExit2D(Collider2D collider_in)
	{
		if (onColliderExit_evnt != null)
		{
			this.onColliderExit_evnt(collider_in);
		}
	}

	private void OnTriggerStay2D(Collider2D collider_in)
	{
		if (onColliderStay_evnt != null)
		{
			this.onColliderStay_evnt(collider_in);
		}
	}

	private void OnColliderOut2D(Collider2D collider_in)
	{
		if (onColliderOut_evnt != null)
		{
			this.onColliderOut_evnt(collider_in);
		}
	}

	/// <summary>
	/// Passes on only the other object's collider, so subscribers get the same argument type as the
	/// trigger events, and contact points are not passed on.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D collision_in)
	{
		if (onCollisionEnter_evnt != null)
		{
			this.onCollisionEnter_evnt(collision_in.collider);
		}
	}
}
