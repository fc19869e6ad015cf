/*
 * Drives a skeleton enemy that rolls on a jointed wheel toward the hero, grabs him on contact and
 * fails the level, or is destroyed by a fall trigger, a press or fire. configurate picks a
 * start-up mode from the four flags, and the EVENT_TO_SHOW event or a landing on ground brings the
 * skeleton to life through show or go. Update spins the wheel each frame, but the spin stays zero
 * until stopModificator is set. isBlocked and isCrashed latch the end states so later contacts and
 * callbacks are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class LevelSkeleton : LevelObject
{
	public const int EVENT_TO_SHOW = 0;

	public const int EVENT_IS_CRASHED = 0;
	public const int EVENT_IS_BURNED = 1;

	public bool cryWhenBobExit;
	public bool isInGenerator;
	public bool forMagicBox;
	public bool skeletonFighter;

	public float speed = 100f;
	
	public float delayForLevelFail = 4f;

	private SkeletonAnimation graphix;
	private ColliderExtension trigger;
	private BobController bob;
	private bool isCrashed;
	/// <summary>
	/// Set by a grab, a press or fire; show, go, onTriggerEnter and the death methods return early
	/// once it is set.
	/// </summary>
	private bool isBlocked;
	/// <summary>
	/// Facing taken from localScale.x in configurate (+1 or -1), used as the sign of the wheel's
	/// spin.
	/// </summary>
	private float forceMode = -1f;
	/// <summary>
	/// While true, every contact is ignored and the wheel collider is a trigger; show clears both.
	/// </summary>
	private bool offtrigcoll;
	private BobController bobC;

	[HideInInspector]
	public Rigidbody2D circle;

	/// <summary>
	/// Multiplies the wheel speed: it starts at 0 so the wheel holds still, and 1 rolls.
	/// </summary>
	private int stopModificator;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		circle = transform.Find("circle").GetComponent<Rigidbody2D>();
		forceMode = transform.localScale.x;
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;

		if(!skeletonFighter)
		{
			IsKinematic = true;
		}
		
		// A generator skeleton that will not cry waits as a looping heap until the ground contact
		// in onTriggerEnter assembles it.
		if(isInGenerator && !cryWhenBobExit)
		{
			configurateForGenerator();
			return;
		}
		
		if(forMagicBox || skeletonFighter)
		{
			graphix.gameObject.SetActive(true);
			return;
		}
		
		// A crying generator skeleton starts hidden with its wheel passing through everything,
		// until show reveals it.
		if(cryWhenBobExit && isInGenerator)
		{
			configurateForGenerator();
			offtrigcoll = true;
			(circle.GetComponent<CircleCollider2D>() as Collider2D).isTrigger = true;
			
			graphix.gameObject.SetActive(false);
			bobC = GameObject.Find ("bob").GetComponent<BobController>();
			return;
		}
		
		graphix.gameObject.SetActive(false);
		bobC = GameObject.Find ("bob").GetComponent<BobController>();
	}

	private void configurateForGenerator()
	{
		setState("fixated_heap", true);
	}

	public override void addEventsToNotificationCenter()
	{
		if(skeletonFighter)
			return;

		base.addEventsToNotificationCenter();
		
		if(levelItem.ownEventsEnable[EVENT_TO_SHOW])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SHOW], show);
	}

	protected override void removeEventsFromNotificationCenter()
	{
		if(skeletonFighter)
			return;

		base.removeEventsFromNotificationCenter();
		
		if(levelItem.ownEventsEnable[EVENT_TO_SHOW])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SHOW], show);
	}

	private void Update()
	{
		if(isCrashed)
			return;

		// When the hero reaches the exit, a cryWhenBobExit skeleton stops for good, plays the
		// transition once and then loops crying via transitionToCryComplete.
		if(cryWhenBobExit && bobC.isBobInExit)
		{
			isCrashed = true;
			
			PlaySound("Stop_Skeleton_Going");
			setState("transition_crying", false);
			graphix.state.Complete += transitionToCryComplete;
			
			IsKinematic = true;
			return;
		}
		
		updateJointVelocity();
	}
	
	private void updateJointVelocity()
	{
		// For example speed 100, forceMode -1 and stopModificator 1 give -100; stopModificator 0
		// gives 0 and the wheel stands still.
		circle.angularVelocity = speed * forceMode * stopModificator;
		return;
	}

	private void transitionToCryComplete(AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= transitionToCryComplete;
		setState("crying_skeleton", true);
		return;
	}

	private void show(object sender_in)
	{
		if(isBlocked)
			return;

		// Plain skeletons appear and roll at once; a crying generator skeleton first plays
		// get_together and starts rolling in go.
		if(!isInGenerator)
		{
			graphix.gameObject.SetActive(true);
			setState("go");
			stopModificator = 1;
		}
		
		if(isInGenerator && cryWhenBobExit)
		{
			graphix.gameObject.SetActive(true);
			offtrigcoll = false;
			(circle.GetComponent<CircleCollider2D>() as Collider2D).isTrigger = false;
			
			PlaySound("Sceleton_Down");
			
			setState("get_together", false);
			graphix.state.Complete += go;
		}
		
		if(GetComponent<Rigidbody2D>() != null)
			GetComponent<Rigidbody2D>().isKinematic = false;
	}
	
	
	public void go_moving(int mod = 1)
	{
		stopModificator = mod;
		GetComponent<Rigidbody2D>().isKinematic = false;
	}


	private void onTriggerEnter(Collider2D collider_in)
	{
		if(isBlocked)
			return;
		
		if(offtrigcoll)
			return;
		
		// A touch from the hero's sensor is a grab; any other contact is sorted by the name or
		// component of the collider's grandparent.
		if(collider_in.name == "sensor")
		{
			if(collider_in.transform.parent.name == "bob")
			{
				isBlocked = true;
				
				PlaySound("Sceleton_Attack");
				PlaySound("Stop_Skeleton_Going");
				
				LevelObject.SetKinematic(circle);
				IsKinematic = true;
				trigger.onColliderEnter_evnt -= onTriggerEnter;
				bob = collider_in.transform.parent.GetComponent<BobController>();
				bob.IsKinematic = true;
				stopModificator = 0;
				
				// Turns the skeleton to face the hero: with scale -1, hero not flipped and the
				// skeleton to his right, adding 2 gives scale 1; the next check is the mirror
				// case, from 1 to -1.
				if(transform.localScale.x == -1f && !bob.isFlipped)
				{
					if(transform.position.x > bob.transform.position.x)
					{
						transform.localScale += new Vector3(2f, 0f);
					}
				}

				if(transform.localScale.x == 1f && bob.isFlipped)
				{
					if(transform.position.x < bob.transform.position.x)
					{
						transform.localScale += new Vector3(-2f, 0f);
					}
				}
				
				
				setState("grabbed_bob", false);
				transform.localPosition += new Vector3(0f, 0f, -5f);
				// The hero is removed a second later, after the grab animation has started.
				Invoke("removeBob", 1f);
			}
		}
		else
		{
			if(collider_in.transform.parent.parent.name == "Skeleton Fall Trigger")
			{
				Destroy(collider_in.transform.parent.parent.gameObject);
				PlaySound("Stop_Skeleton_Going");
				crash();
				return;
			}
			
			if(collider_in.transform.parent.parent.name == "Press Trigger")
			{
				PlaySound("Stop_Skeleton_Going");
				crashByPress();
				return;
			}
			
			if(collider_in.transform.parent.parent.GetComponent<LevelFireInterval>() != null)
			{
				PlaySound("Stop_Skeleton_Going");
				fire ();
				return;
			}
			
			if(collider_in.transform.parent.parent.name == "ground" && isInGenerator)
			{
				PlaySound("Sceleton_Down");
						
				setState("get_together", false);
				graphix.state.Complete += go;
			}
		}
	}

	private void go(AnimationState state, int trackIndex, int loopCount)
	{
		if(isBlocked)
			return;

		PlaySound("Sceleton_Going");

		isInGenerator = false;
		setState("go");
		stopModificator = 1;
		graphix.state.Complete -= go;
	}

	private void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}
	
	private void crash()
	{
		// Unlike crashByPress and fire, this leaves isBlocked unset and destroys the whole object
		// when the crushed animation completes.
		if(isBlocked)
			return;
		
		PlaySound("Sceleton_Destruction");
		
		trigger.onColliderEnter_evnt -= onTriggerEnter;
		isCrashed = true;
		// Joint, wheel, trigger and root body go first, so the remains stop moving and colliding
		// while the animation plays.
		Destroy(circle.GetComponent<HingeJoint2D>());
		Destroy(circle.gameObject);
		Destroy(trigger.gameObject);
		Destroy(GetComponent<Rigidbody2D>());
		setState("crushed", false);
		graphix.state.Complete += destroySkeleton;
	}
	
	private void crashByPress()
	{
		if(isBlocked)
			return;
		
		isBlocked = true;
		
		PlaySound("Skeleton_KillingPress");
		trigger.onColliderEnter_evnt -= onTriggerEnter;
		
		isCrashed = true;
		Destroy(circle.GetComponent<HingeJoint2D>());
		Destroy(circle.gameObject);
		Destroy(trigger.gameObject);
		Destroy(GetComponent<Rigidbody2D>());
		setState("falls", false);
	}
	
	public void fire()
	{
		if(isBlocked)
			return;
		
		isBlocked = true;
		
		trigger.onColliderEnter_evnt -= onTriggerEnter;
		
		isCrashed = true;
		Destroy(circle.GetComponent<HingeJoint2D>());
		Destroy(circle.gameObject);
		Destroy(trigger.gameObject);
		Destroy(GetComponent<Rigidbody2D>());
		
		PlaySound("Stop_Skeleton_Going");
		PlaySound("Sceleton_Burning");
		
		setState("burns", false);
	}

	private void destroySkeleton(AnimationState state, int trackIndex, int loopCount)
	{
		Destroy(gameObject);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if(graphix.AnimationName == name_in && !isHard)
			return;

		graphix.gameObject.SetActive(false);

		checkSkin();

		// Reset rebuilds the skeleton, so the facing is read before it and written back after.
		bool flipx = graphix.skeleton.flipX;

		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();

		graphix.skeleton.flipX = flipx;

		graphix.gameObject.SetActive(true);
	}
	
	
	private void checkSkin()
	{
		// default skin: no head attachment and the easy cover; easy: head_easy_1 with that cover;
		// any other skin s: head_s and cover_s in the same folders.
		if(Game.getI.currentSkin == "default")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		if(Game.getI.currentSkin == "easy")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}

	public float getDelayForLevelFail()
	{
		return delayForLevelFail;
	}

	public void setDelayForLevelFail(float value)
	{
		delayForLevelFail = value;
	}
}
