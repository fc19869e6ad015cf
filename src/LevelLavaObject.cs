/*
 * Lava that breaks apart on first contact: a sensor whose parent is "bob" sets bob on fire and
 * tells the hamster, and any other non-trigger collider just breaks it. Colliders named "main" or
 * "idle" and other triggers are ignored. Breaking plays a scatter animation and stops the
 * particles. When the animation ends, the graphics and first collider are removed, and the whole
 * object is destroyed after 3 seconds.
 */
using System;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = System.Object;

public class LevelLavaObject : LevelObject
{
	private ColliderExtension trigger;
	private SkeletonAnimation graphix;
	public LevelHamsterWithLava hamster;
	
	public override void configurate()
	{
		base.configurate();

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onColliderEnter;
	}

	private void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "main" || collider_in.name == "idle")
			return;
		
		if (collider_in.name == "sensor")
		{
			if (collider_in.transform.parent.name == "bob")
			{
				// Unsubscribing before crash makes the break happen only once.
				trigger.onColliderEnter_evnt -= onColliderEnter;
				crash();
				collider_in.transform.parent.GetComponent<BobController>().fire();
				hamster.bobIsInFire();
			}
			// A sensor belonging to anything other than bob is ignored.
			return;
		}
		
		if(!collider_in.isTrigger)
		{
			trigger.onColliderEnter_evnt -= onColliderEnter;
			crash();
		}
	}

	private void crash()
	{
		changeState("scatters", false, true);
		graphix.state.Complete += removePhysics;
		
		// Looping is turned off and emission lowered before Stop so the particles die out.
		transform.Find("Particle System").GetComponent<ParticleSystem>().loop = false;
		transform.Find("Particle System").GetComponent<ParticleSystem>().emissionRate = 1;
		transform.Find("Particle System").GetComponent<ParticleSystem>().Stop();
		
		Invoke(nameof(removeFromLevel), 3f);
	}

	/// <summary>
	/// Runs when the scatter animation completes, before the 3 s removal of the whole object.
	/// </summary>
	private void removePhysics(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= removePhysics;
		Destroy(graphix.gameObject);
		Destroy(transform.Find("colliders").GetChild(0).gameObject);
	}

	private void removeFromLevel()
	{
		Destroy(gameObject);
	}
	
	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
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
