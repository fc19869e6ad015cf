/*
 * Drives a rocket that, once its activation notification arrives, fades in a warning shadow, drops
 * under physics, and on touching the ground plays a one-shot "flame" animation before flying
 * straight up. While rising it either hits the boss, playing "bang" and notifying the boss, or
 * reaches the sky. Both outcomes post the crash notification and destroy the parent object. Timing
 * comes from two Invoke delays set in onActivate, and three coroutines, started and stopped by
 * name, share the shadow's alpha. Boss and sky contacts only count once isLanding has been set by
 * the ground contact.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;


public class LevelRocketForKvaker : LevelObject {

	/// <summary>
	/// Both indices are 0 but point into different arrays: this one into sendEvents,
	/// EVENT_TO_ACTIVATE into ownEvents.
	/// </summary>
	public const int EVENT_ON_CRASHED = 0;
	public const int EVENT_TO_ACTIVATE = 0;

	private ColliderExtension trigger;
	private GameObject particleEffect;
	private SkeletonAnimation graphix;
	private tk2dSprite shadow;

	public float timeBeforeShadow = 1f;
	public float timeBeforeFalling = 2f;
	private float speed = 15f; 
	[Range(2f, 15f)]
	public float speedMovingUp = 7f;

	private bool isCrashed = false;
	private bool isLanding = false;
	public bool toBoss = false;
	private GameObject boss;

	public override void configurate()
	{
		base.configurate();

		boss = GameObject.Find("boss_kvaker");
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		transform.parent.Find("shadow").gameObject.SetActive(false);
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
	}
	/// <summary>
	/// Removes its own callback before scheduling, so the shadow and fall are scheduled from the
	/// first activation; with the defaults the shadow appears at 1 s and the fall starts at 2 s.
	/// </summary>
	void onActivate(object sender)
	{
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
		Invoke("showShadow", timeBeforeShadow);
		Invoke("fallDown", timeBeforeFalling);
	}

	private void showShadow()
	{
		PlaySound("Shadow_Show");
		shadow = transform.parent.Find("shadow").gameObject.GetComponent<tk2dSprite>();
		shadow.color = new Color(0, 0, 0, 0);
		shadow.gameObject.SetActive(true);
		StartCoroutine("showShadowIterator");
	}

	void fallDown()
	{
		PlaySound("Rocket_Fall_Down");
		GetComponent<Rigidbody2D>().isKinematic = false;
		hideShadow();
	}

	private void hideShadow()
	{
		shadow = transform.parent.Find("shadow").gameObject.GetComponent<tk2dSprite>();
		// Starts from full opacity wherever the fade-in or the pulse left the alpha.
		shadow.color = new Color(0, 0, 0, 1);
		shadow.gameObject.SetActive(true);
		StartCoroutine("hideShadowIterator");
	}

	/// <summary>
	/// Raises alpha by 0.05 per frame, so from 0 it reaches 1 after 20 frames, then hands over to
	/// the pulsing loop.
	/// </summary>
	IEnumerator showShadowIterator()
	{
		while (true)
		{
			shadow.color += new Color(0, 0, 0, 0.05f);
			if (shadow.color.a >= 1)
			{
				break;
			}
			yield return Time.deltaTime;
		}
		StartCoroutine("attentionIterator");
	}

	IEnumerator hideShadowIterator()
	{
		// Stops the pulse first; otherwise both coroutines would change the same alpha every
		// frame.
		StopCoroutine("attentionIterator");
		while (true)
		{
			shadow.color += new Color(0, 0, 0, -0.05f);
			if (shadow.color.a <= 0)
			{
				break;
			}
			yield return Time.deltaTime;
		}
	}

	/// <summary>
	/// Pulses alpha between 0.7 and 1 in 0.01 steps, about 30 frames each way, and ends only when
	/// stopped by name.
	/// </summary>
	IEnumerator attentionIterator()
	{
		bool state = false;
		while (true)
		{
			if (state)
			{
				shadow.color += new Color(0, 0, 0, 0.01f);
				if (shadow.color.a >= 1)
				{
					state = false;
				}
			}
			else
			{
				shadow.color += new Color(0, 0, 0, -0.01f);
				if (shadow.color.a <= 0.7f)
				{
					state = true;
				}
			}
			yield return Time.deltaTime;
		}
	}


	/// <summary>
	/// A boss hit does not return, so the sky and ground checks still run for the same collider;
	/// the ground check reads the collider's grandparent, so every collider that enters needs two
	/// ancestors.
	/// </summary>
	private void onTriggerEnter(Collider2D collider_in)
	{
		if (isLanding)
		{
			if (collider_in.transform.parent.parent.name == "boss_kvaker")
			{
				crash(false);
				boss.GetComponent<LevelKvakerBoss>().RocketHittingBoss();
			}

			if (collider_in.transform.name == "sky")
			{
				crash(true);
				return;
			}
		}
		if (collider_in.transform.parent.parent.name == "ground")
		{
			detectGround();
		}
	}

	/// <summary>
	/// Freezes the rocket where it landed and plays "flame" once; Launch runs when that track ends.
	/// </summary>
	void detectGround()
	{
		IsKinematic = true;
		transform.parent.Find("shadow").gameObject.SetActive(false);
		isLanding = true;
		PlaySound("Stop_Rocket_Fall_Down");
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		setState("flame", false);
		graphix.state.End += Launch;
	}

	/// <summary>
	/// With isSky true the rocket is removed at once with toBoss false; otherwise it stops, loses
	/// its physics collider and trigger handler, plays "bang" once, and onCrashed finishes when the
	/// animation ends.
	/// </summary>
	private void crash(bool isSky = false)
	{
		if (isSky)
		{
			isCrashed = true;
			toBoss = false;
			if (levelItem.sendEventsEnable[EVENT_ON_CRASHED])
			{
				NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_CRASHED], this);
			}
			Destroy(transform.parent.gameObject);
		}
		else
		{
			IsKinematic = true;
			transform.parent.Find("shadow").gameObject.SetActive(false);
			Destroy(transform.Find("colliders").Find("physics").gameObject);
			trigger.onColliderEnter_evnt -= onTriggerEnter;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			setState("bang", false);
			graphix.state.End += onCrashed;
		}
	}

	/// <summary>
	/// Unsubscribes itself so it runs once, then moves straight up at speedMovingUp, 7 by default.
	/// </summary>
	private void Launch (Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= Launch;
		setState("fly");
		PlaySound("Rocket_Launch");
		GetComponent<Rigidbody2D>().velocity = Vector2.up*speedMovingUp;
	}

	/// <summary>
	/// isCrashed guards against a second End event; unlike the sky path, this one sets toBoss true
	/// before posting.
	/// </summary>
	private void onCrashed(Spine.AnimationState state, int trackIndex)
	{
		if (isCrashed) {
			return;
		}
		isCrashed = true;
		graphix.state.End -= onCrashed;
		toBoss = true;
		if (levelItem.sendEventsEnable[EVENT_ON_CRASHED])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_CRASHED], this);
		}
		Destroy(transform.parent.gameObject);
	}

	/// <summary>
	/// Skips when the animation is already set unless isHard; Reset rebuilds the skeleton, so flipX
	/// is saved and restored around it while the object is briefly deactivated.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		graphix.gameObject.SetActive(false);
		bool aflip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset ();
		graphix.skeleton.flipX = aflip;
		graphix.gameObject.SetActive (true);
	}

}
