/*
 * A nutcracker stays kinematic and hidden until its UI button is pressed, then falls under physics
 * and spins its "circle" body every frame. Spin is speed times the object's x scale times
 * stopModificator, so a mirrored scale reverses it and the 0 set on meeting the Mouse King stops
 * it. Touching the king plays an attack, calls the king's death after 0.3 s, then holds a final
 * pose.
 */
using System;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = System.Object;

public class LevelMouseKingsKiller : LevelObject
{
	private SkeletonAnimation graphix;
	private ColliderExtension trigger;
	private BaseUIItem button;
	[HideInInspector]public Rigidbody2D circle;
	public float speed = 100;
	/// <summary>
	/// Replaced in configurate by localScale.x; a scale of -1 with speed 100 spins the circle at
	/// -100.
	/// </summary>
	private float forceMode = -1;
	/// <summary>
	/// Stays 0 until show, so the circle does not spin before the button press.
	/// </summary>
	private int stopModificator;
	private LevelMouseKing king;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		graphix.gameObject.SetActive(false);

		circle = transform.Find("circle").GetComponent<Rigidbody2D>();
		forceMode = transform.localScale.x;
		
		// Kept still until show turns physics on.
		IsKinematic = true;
		
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		
		button = GameObject.Find("Mouse Kings Killer Button").GetComponent<BaseUIItem>();
		button.onPressed_evnt += show;
	}

	private void show(BaseUIItem button_in)
	{
		button.onPressed_evnt -= show;
		
		GetComponent<Rigidbody2D>().isKinematic = false;
		graphix.gameObject.SetActive(true);
		stopModificator = 1;
	}

	private void Update()
	{
		updateJointVelocity();
	}

	private void updateJointVelocity()
	{
		circle.angularVelocity = speed * forceMode * stopModificator;
	}
	
	private void onTriggerEnter(Collider2D collider_in)
	{
		// Matches a collider two levels below an object named "Mouse King".
		if (collider_in.transform.parent.parent.name == "Mouse King")
		{
			trigger.onColliderEnter_evnt -= onTriggerEnter;
			king = collider_in.transform.parent.parent.GetComponent<LevelMouseKing>();
			killMouseKing();
		}
	}

	private void killMouseKing()
	{
		stopModificator = 0;
		
		setState("nutcracker_attacks", false);
		graphix.state.Complete += final;
		// The king's death starts 0.3 s into the attack animation.
		Invoke(nameof(kingDeath), 0.3f);
	}

	private void kingDeath()
	{
		king.death();
	}

	private void final(AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= final;
		setState("nutcracker_fixatedfinal");
	}
	
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
        if (graphix.AnimationName == name_in && !isHard)
        	return;

        graphix.gameObject.SetActive(false);
        var useFlipX = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = useFlipX;
        graphix.gameObject.SetActive(true);
	}
}
