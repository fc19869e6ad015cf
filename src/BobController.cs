/*
 * Drives a Spine-animated character that rolls through a level. Each frame it sets the angular
 * velocity of the rolling body from forceMode, stopModificator and forceScale, or pushes the
 * bubble body at a set speed. Taps on the touch zone and notification-center events (reverse,
 * switch fast, fall, sand, water, fire, exit) change state flags and call changeState. changeState
 * looks up the animation name in a table loaded from XML, which picks the skeleton data source and
 * loop flag before the skeleton is rebuilt. Multi-step transitions chain through handlers on the
 * Spine state's Complete or End events, with isBlocked set so input is ignored meanwhile; most of
 * these handlers unsubscribe themselves. Fail paths go through levelFailed, which runs only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Spine;
using GameAnalyticsSDK;
using AnimationState = Spine.AnimationState;

public class BobController : LevelObject {

	/// <summary>
	/// Indices into levelItem.ownEvents, the notification names this object listens for; they are
	/// registered in addEventsToNotificationCenter.
	/// </summary>
	public const int EVENT_TO_REVERSE = 0;
	public const int EVENT_TO_SWITCH_FAST = 1;
	public const int EVENT_TO_FALL = 2;

	/// <summary>
	/// Indices into levelItem.sendEvents and sendEventsEnable, used to post a notification when
	/// hiding in the shell (stopped) or climbing out (afterUnstop) finishes.
	/// </summary>
	public const int EVENT_IS_STOPPED = 0;
	public const int EVENT_IS_UNSTOPPED = 1;

	/// <summary>
	/// Copy of the skeleton made by eatedByWasp; it plays the bitten animation while the original
	/// plays the cloud.
	/// </summary>
	private SkeletonAnimation waspBobAnimation;

	[HideInInspector]
	public SkeletonAnimation bob;// bob animation
	[HideInInspector]
	public Rigidbody2D circle;// body of bob
	[HideInInspector]
	public UI_TouchClickZone touchItemUtil;
	public float forceScale = 1f;
	public int numOfCrocodiles;
	/// <summary>
	/// The sign gives the rolling direction (positive when flipped) and the magnitude gives the
	/// speed: 1 is normal, 2 is fast. For example 100 * -2 * 1 * 1 gives an angular velocity of
	/// -200.
	/// </summary>
	public int forceMode;
	public bool isFlipped;
	public bool isInBubble;
	public bool isBlocked;
	/// <summary>
	/// Indexed by a name's position in unicalAnimsSourcesNames, because the "source" value in
	/// animsConfig is that position, so the two arrays must stay in the same order.
	/// </summary>
	public SkeletonDataAsset[] unicalAnimsSources = new SkeletonDataAsset[0];
	/// <summary>
	/// Multiplied into the angular velocity: 0 holds the character still and 1 lets it roll.
	/// </summary>
	public int stopModificator = 1;
	[HideInInspector]
	public bool isBobInExit;

	private tk2dUIItem touchZone;
	public bool isStopped;
	private bool isFast;
	private bool isNearDoor;
	[HideInInspector]
	public Transform physicsStatesContainer;
	[HideInInspector]
	public bool isEatedByBumblbee;
	/// <summary>
	/// Index into unicalAnimsSources of the data asset currently on bob. It starts at 0 ("main"),
	/// so the first animation from that source swaps nothing.
	/// </summary>
	private int currentAnimationSource;
	public Vector2 inBubbleSpeed = new Vector2(0f,1f);

	/// <summary>
	/// Maps an animation name to a Hashtable with "source" (int index) and "is_loop" (bool); filled
	/// by createAnimsConfigs.
	/// </summary>
	private Hashtable animsConfig;
	/// <summary>
	/// Array.IndexOf gives -1 for a source name that is missing here, and that -1 would later index
	/// unicalAnimsSources.
	/// </summary>
	private string[] unicalAnimsSourcesNames = {"main",
		"in_bubble",
		"burns",
		"bitten",
		"cloud",
		"falls",
		"fly",
		"eagle",
		"bed",
		"ice"};

	public bool isFailed;
	private string currentSkin = string.Empty;
	[HideInInspector]
	public string specialSkin = string.Empty;
	public string specialStartAnim = string.Empty;
	[HideInInspector]
	public bool isFly;
	[HideInInspector]
	public LevelBobFly bobFly;

	public bool isFirstLevelWinter;
	private bool isEatedByWasp;

	public event Action<BobController> onBobFlip_evnt;
	public event Action<BobController> toReverse_evnt;
	public event Action<BobController> toSwitchStop_evnt;
	public event Action<BobController> onFail_evnt;

	public override void configurate()
	{
		bob = transform.Find ("bob_skeleton_animation").GetComponent<SkeletonAnimation> ();
		circle = transform.Find ("physics_states").Find ("main").GetComponent<Rigidbody2D> ();
		touchItemUtil = transform.Find ("touch_zone").GetComponent<UI_TouchClickZone> ();
		bobFly = gameObject.GetComponent<LevelBobFly> ();
		bobFly.enabled = false;

		// Default direction for an unflipped character; the branches below set it to 1 when
		// flipped.
		forceMode = -1;
		touchZone = transform.Find ("touch_zone").GetComponent<tk2dUIItem> ();
		touchZone.OnDown += stop;
		touchZone.OnHoverOver += onMouseOver;
		touchZone.OnHoverOut += onMouseOut;
		physicsStatesContainer = transform.Find ("physics_states");
		createAnimsConfigs ();
		// On levels that start at the enter door, a reload or a level without door opening puts
		// the character beside the door at once; otherwise it comes out of the door after a delay.
		if(LevelParams.getInstance().bobBeginOnEnter)
		{
			if(GlobalScenesManager.instance.isReloaded || !LevelParams.getInstance().toOpenDoor)
				setAsReloaded(GameObject.Find("enter").GetComponent<LevelEnterExit>());
			else
				setAsOutFromTheDoor (GameObject.Find("enter").GetComponent<LevelEnterExit>());
		}
		else
		{
			stopModificator = 1;
			if(isFlipped)
			{
				forceMode = 1;
				bob.skeleton.FlipX = isFlipped;
			}
			// The body stays kinematic until showBob, half a second later, makes it dynamic again.
			IsKinematic = true;
			Invoke("showBob",0.5f);
		}
		base.configurate ();
		// Starting inside the shell: the idle body and a stopModificator of 0 keep the character
		// still.
		if(isStopped)
		{
			changeState("in_sink_statics",true);	stopModificator = 0;	changePhysicsState("idle");
		}
		else
		{
			changeState("go");
		}
		setSkin ();
		// A special start animation blocks input until the Spine End event, where afterSpecialAnim
		// unsubscribes itself and sets the real starting state.
		if(specialStartAnim!=string.Empty)
		{
			if(specialStartAnim == "appearance")
			{
				Invoke("PlayS",3f);
			}
			if(specialStartAnim == "bob_animation_room4_level_1"){
				DelayPlaySound("SnowDroppedOnBob",3f);
				DelayPlaySound("SnowIsRemoved",3f+2.7f);
			}
			changeIsBlocked(true);
			changeState(specialStartAnim);
			bob.state.End+=afterSpecialAnim;

		}
	}

	private void PlayS()
	{
		PlaySound("Bob_BedDown");
	}

	/// <summary>
	/// The "appearance" intro ends by rolling even when isStopped is set; other intros return to
	/// the shell pose.
	/// </summary>
	private void afterSpecialAnim(AnimationState state, int x)
	{
		bob.state.End-=afterSpecialAnim;
		changeIsBlocked(false);

		if(isFirstLevelWinter)
		{
			isInBubble = false;
		}

		if(isStopped)
		{
			if(specialStartAnim == "appearance")
			{
				go();
			}
			else
			{
				changeState("in_sink_statics", true);	stopModificator = 0;	changePhysicsState("idle");
			}
		}
		else
		{
			changeState("go");
		}
	}

	/// <summary>
	/// Every callback added here has a matching removal in removeEventsFromNotificationCenter, so
	/// both lists must change together.
	/// </summary>
	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter ();
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_REVERSE], toReverse);
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH_FAST], toSwitchFast);
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_FALL], fall);
		NotificationCenter.getI.addCallback("bobMustEnter",toExitLevel);
		NotificationCenter.getI.addCallback("to_sand_bob", inSand);
		NotificationCenter.getI.addCallback("to_water_bob", inWater);
		NotificationCenter.getI.addCallback("to_fire_bob", inFire);
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_REVERSE], toReverse);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH_FAST], toSwitchFast);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_FALL], fall);
		NotificationCenter.getI.removeCallback("bobMustEnter",toExitLevel);
		NotificationCenter.getI.removeCallback("to_sand_bob", inSand);
		NotificationCenter.getI.removeCallback("to_water_bob", inWater);
		NotificationCenter.getI.removeCallback("to_fire_bob", inFire);
	}

	/// <summary>
	/// A plain door hides the object and shows it after 2 s; a portal shows it at once. The
	/// character stays blocked and near the door until entered() is called. dx puts it 0.3 left of
	/// the door, or 0.3 right for a left door: a left door at x = 5 places it at x = 5.3.
	/// </summary>
	public void setAsOutFromTheDoor(LevelEnterExit door_in)
	{
		if(!door_in.isPortal)
		{
			gameObject.SetActive(false);
			stopModificator = 0;
			Invoke("showBob",2f);
		}
		else
		{
			stopModificator = 1;
			showBob();
		}
		isNearDoor = true;
		changeIsBlocked(true);
		float dx = -0.3f;

		if(door_in.isLeft)
		{
			isFlipped = true;	forceMode = 1; dx = -dx;
		}
		else
		{
			isFlipped = false;
		}
		bob.skeleton.FlipX = isFlipped;

		transform.position = new Vector3(door_in.transform.position.x + dx,
			door_in.transform.position.y - 0.1f,
			transform.position.z);
	}

	/// <summary>
	/// Called directly or by Invoke; turns the root Rigidbody2D dynamic and lets the character
	/// roll.
	/// </summary>
	private void showBob()
	{
		gameObject.SetActive(true);
		stopModificator = 1;
		gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
	}

	/// <summary>
	/// Same placement as setAsOutFromTheDoor but 0.8 from the door, not hidden, and with input left
	/// unblocked.
	/// </summary>
	private void setAsReloaded(LevelEnterExit door_in)
	{
		changeIsBlocked(false);
		stopModificator = 1;
		float dx = 0.8f;
		IsKinematic = true;
		Invoke("showBob",0.5f);
		if(door_in.isLeft)
		{
			isFlipped = true;	forceMode = 1; dx = -dx;
		}
		else
		{
			isFlipped = false;
		}
		bob.skeleton.FlipX = isFlipped;
		transform.position = new Vector3(door_in.transform.position.x + dx,
			door_in.transform.position.y - 0.1f,
			transform.position.z);
	}

	public void entered()
	{
		isNearDoor = false;
		changeIsBlocked (false);
	}

	/// <summary>
	/// Reads the bob_anims_config text asset from Resources. Each child of the anims node needs
	/// name, source and isLoop attributes; a missing attribute throws on .Value, and a duplicate
	/// name makes Hashtable.Add throw.
	/// </summary>
	private void createAnimsConfigs()
	{
		animsConfig = new Hashtable ();
		TextAsset pointsXml = (TextAsset)Resources.Load("bob_anims_config", typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(pointsXml.text);
		XmlNodeList pointsList = xmlDoc.SelectSingleNode("//anims").ChildNodes;

		for(int i = 0; i < pointsList.Count; i++)
		{
			Hashtable currentConfig = new Hashtable();
			currentConfig.Add("source", Array.IndexOf(unicalAnimsSourcesNames,pointsList[i].SelectSingleNode("./@source").Value));
			currentConfig.Add("is_loop", Convert.ToBoolean(pointsList[i].SelectSingleNode("./@isLoop").Value));
			animsConfig.Add(pointsList[i].SelectSingleNode("./@name").Value,currentConfig);
		}
	}

	private void Update()
	{
		updateJointVelocity ();
	}

	/// <summary>
	/// Runs every frame through Update. In a bubble, the bubble body is given inBubbleSpeed;
	/// otherwise the "main" body found in configurate gets its angular velocity set.
	/// </summary>
	private void updateJointVelocity()
	{
		if(isInBubble)
		{
			(physicsStatesContainer.Find("bubble").GetComponent<Rigidbody2D>()).velocity = Vector2.zero;
			(physicsStatesContainer.Find("bubble").GetComponent<Rigidbody2D> ()).velocity = inBubbleSpeed;
		}
		else
			circle.angularVelocity = ((100f)) * forceMode * stopModificator  * forceScale;// rotation speed
	}

	/// <summary>
	/// specialSkin overrides the game-wide skin. The attachment names are written into the skeleton
	/// data, so they take effect when resetAnimation rebuilds the skeleton.
	/// </summary>
	private void setSkin()
	{
		currentSkin = specialSkin == string.Empty ? Game.getI.currentSkin : specialSkin;

		if(currentSkin == "default")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if(currentSkin == "easy")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_"+currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_"+currentSkin;
		}
		resetAnimation ();
	}

	/// <summary>
	/// Posts bobIsEntered, then unblocks and resumes rolling after the current animation completes.
	/// </summary>
	private void bobIsEntered(AnimationState state, int trackIndex, int loopCount)
	{
		bob.state.Complete -= bobIsEntered;
		NotificationCenter.getI.postNotification ("bobIsEntered",this);
		changeIsBlocked (false);
		changeState ("go");
		stopModificator = 1;
	}

	/// <summary>
	/// Shared end point of many transitions: unblocked, rolling at stopModificator 1, "go" looping,
	/// and the main physics body active.
	/// </summary>
	public void go()
	{
		changeIsBlocked (false);
		stopModificator = 1;
		bob.loop = true;
		changeState ("go");
		resetAnimation ();
		isStopped = false;
		changePhysicsState ("main");
	}

	private void run()
	{
		bob.loop = true;
		changeState ("runs");
		resetAnimation();
	}

	/// <summary>
	/// Ignored in a bubble, near a door or while blocked. From the shell it goes straight to a fast
	/// run in the facing direction. Otherwise it toggles speed: fast doubles forceMode (-1 to -2),
	/// and the Abs check stops a second doubling to -4; slow resets it to ±1.
	/// </summary>
	private void toSwitchFast(object sender_in)
	{
		if(isInBubble)
			return;
		if(isNearDoor)
			return;
		if(isBlocked)
			return;

		if(isStopped)
		{
			forceMode = isFlipped ? 2 : -2;
			isFast = true;
			changePhysicsState ("main");
			stopModificator = 1;
			run();
			isStopped = false;
			return;
		}

		isFast = !isFast;

		if(isFast)
		{
			if(Math.Abs(forceMode)!=2)
			{
				forceMode *= 2;
				stopModificator = 1;
				run();
			}
		}
		else
		{
			forceMode=isFlipped ? 1 : -1;
			stopModificator = 1;
			go();
		}
	}

	/// <summary>
	/// Three-stage turn: "turn" plays, then reverseInComplete flips the skeleton and plays
	/// "rightabout", then reverseOutComplete resumes. The "turn" check and the block stop a second
	/// reverse from starting mid-turn.
	/// </summary>
	private void toReverse(object sender_in)
	{
		if(isInBubble)
			return;
		if(isNearDoor)
			return;
		if(bob.AnimationName == "turn")
			return;
		if(isBlocked)
			return;
		if (toReverse_evnt != null)
			toReverse_evnt (this);

		changeIsBlocked (true);
		isFlipped = !isFlipped;
		// Direction is set now, but the skeleton flip waits until the first half of the turn
		// completes.
		forceMode = isFlipped ? 1 : -1;
		isFast = false;
		reverse();
	}

	private void reverse()
	{
		if(isInBubble)
			return;
		// Rolling halts for the whole turn; go() in reverseOutComplete restores it.
		stopModificator = 0;
		bob.loop = false;
		if(isStopped)
		{
			changeState ("turn_in_sink");
		}else
		{
			changeState ("turn");
		}
		PlaySound ("Bob_TurnAround");
		resetAnimation();
		bob.state.Complete += reverseInComplete;
	}
		
	private void reverseInComplete(AnimationState state, int trackIndex, int loopCount)
	{
		if(onBobFlip_evnt!=null)
			onBobFlip_evnt(this);
		
		if(isStopped)
		{
			changeState ("rightabout_in_sink");
		}
		else
		{
			changeState ("rightabout");
		}
		resetAnimation();
		// Flips the skeleton between the two halves of the turn, so the second half is drawn
		// facing the new way.
		bob.skeleton.FlipX = !bob.skeleton.FlipX;
		bob.state.Complete -= reverseInComplete;
		// Swaps its own Complete handler for the next stage so each stage runs once.
		bob.state.Complete += reverseOutComplete;
	}

	private void reverseOutComplete(AnimationState state, int trackIndex, int loopCount)
	{
		bob.state.Complete -= reverseOutComplete;
		if(!isStopped)
		{
			go();
			changePhysicsState ("main");
		}
		else
		{
			changeState("in_sink_statics");
		}
		changeIsBlocked (false);
	}

	/// <summary>
	/// An unknown name gives a null config and a NullReferenceException. The data asset is swapped
	/// before the skin is set and the skeleton reset, so the rebuild uses the new source.
	/// </summary>
	public void changeState(string animationName_in, bool isLoop_in = false)
	{
		Hashtable currentAnimConfig = (Hashtable)animsConfig [animationName_in];

		bob._animationName = animationName_in;
		bob.loop = Convert.ToBoolean (currentAnimConfig ["is_loop"]);
		checkAnimationSource (animationName_in, currentAnimConfig);
		setSkin ();
		setSkin ();
		resetAnimation ();
	}

	private bool checkAnimationSource(string animationName_in, Hashtable currentAnimConfig_in)
	{
		bool isSourceChanged = false;

		if((int)currentAnimConfig_in ["source"] != currentAnimationSource)
		{
			currentAnimationSource = (int)currentAnimConfig_in ["source"];
			changeAnimationSource ();
			isSourceChanged = true;
		}
		return isSourceChanged;
	}

	private void changeAnimationSource()
	{
		bob.skeletonDataAsset = unicalAnimsSources [currentAnimationSource];
	}

	/// <summary>
	/// Reset rebuilds the skeleton from the current data asset and animation name, which loses
	/// FlipX, so the flip is saved and restored; the manual Update applies the pose immediately.
	/// </summary>
	private void resetAnimation()
	{
		bob.enabled = false;
		bool isFlipped = bob.skeleton.FlipX;
		bob.Reset ();
		bob.skeleton.FlipX = isFlipped;
		bob.Update ();
		bob.enabled = true;
	}

	/// <summary>
	/// Toggles hiding in the shell. Hiding copies the main body's velocity onto the idle body so
	/// motion carries over; coming out plays "climbs", and afterUnstop restores the main body.
	/// </summary>
	public void stop()
	{
		if(isInBubble)
			return;
		if(isBlocked)
			return;
		changeIsBlocked (true);
		if(toSwitchStop_evnt!=null)
			toSwitchStop_evnt(this);
		
		if(!isStopped)
		{
			stopModificator = 0;
			isFast = false;
			forceMode = isFlipped ? 1 : -1;
			bob.loop = false;
			changeState("hiding");
			bob.state.Complete += stopped;
			isStopped = true;
			// Read before changePhysicsState, which deactivates the main body.
			Vector2 circleMainSpeed =  physicsStatesContainer.Find ("main").GetComponent<Rigidbody2D> ().velocity;
			changePhysicsState ("idle");
			physicsStatesContainer.Find ("idle").GetComponent<Rigidbody2D> ().velocity = circleMainSpeed;
			PlaySound ("Bob_HideShell");
		}
		else
		{
			PlaySound ("Bob_OutShell");
			changeState("climbs");
			bob.state.Complete += afterUnstop;
			isStopped = false;
		}
	}

	private void stopped(AnimationState state, int trackIndex, int loopCount)
	{
		changeIsBlocked (false);
		changeState ("in_sink_statics");
		if(levelItem.sendEventsEnable[EVENT_IS_STOPPED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_STOPPED], this);
	}

	/// <summary>
	/// Deactivates every child body and makes it kinematic, then activates only the named one.
	/// "fly" stays kinematic. A name with no matching child throws a NullReferenceException.
	/// </summary>
	private void changePhysicsState(string stateName_in)
	{
		for(int i=0;i<physicsStatesContainer.childCount;i++)
		{
			physicsStatesContainer.GetChild (i).GetComponent<Rigidbody2D> ().isKinematic = true;
			physicsStatesContainer.GetChild (i).gameObject.SetActive (false);
		}
		physicsStatesContainer.Find (stateName_in).gameObject.SetActive (true);
		if(stateName_in!="fly")
			physicsStatesContainer.Find (stateName_in).GetComponent<Rigidbody2D> ().isKinematic = false;
		if(stateName_in == "bubble")
		{
			changeSpeedInBubble(inBubbleSpeed);
		}
		changeTouchState (stateName_in);
	}

	public void changeSpeedInBubble(Vector2 newSpeedInBubble_in)
	{
		(physicsStatesContainer.Find("bubble").GetComponent<Rigidbody2D>()).velocity = Vector2.zero;
		(physicsStatesContainer.Find("bubble").GetComponent<Rigidbody2D> ()).velocity = newSpeedInBubble_in;
	}

	/// <summary>
	/// Only "main" and "idle" resize the tap collider; other states keep the last size.
	/// </summary>
	private void changeTouchState(string stateName_in)
	{
		switch(stateName_in)
		{
		case "main":
			touchZone.GetComponent<BoxCollider> ().size = new Vector3 (1.32f, 1.03f, 1f);
			touchZone.GetComponent<BoxCollider> ().center = Vector3.zero;
			break;
		case "idle":
			touchZone.GetComponent<BoxCollider> ().size = new Vector3 (0.92f, 0.92f, 1f);
			touchZone.GetComponent<BoxCollider> ().center = Vector3.zero;
			break;
		}
	}

	private void afterUnstop(AnimationState state, int trackIndex, int loopCount)
	{
		changeIsBlocked (false);
		changePhysicsState ("main");
		go ();
		bob.state.Complete -= afterUnstop;
		stopModificator = 1;
		if(levelItem.sendEventsEnable[EVENT_IS_UNSTOPPED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_UNSTOPPED], this);
	}

	/// <summary>
	/// Faces the skeleton by the sign of forceMode, stops the root body and plays the bubble entry;
	/// the bubble physics body only becomes active when that animation completes.
	/// </summary>
	public void onBubbleBegin()
	{
		if(!isInBubble)
		{
			changeIsBlocked (true);
			stopModificator = 0;
			bob.skeleton.FlipX = forceMode > 0;
			GetComponent<Collider2D> ().GetComponent<Rigidbody2D> ().velocity = new Vector2 ();
			isInBubble = true;
			changeState ("in_bubble_start");
			bob.state.Complete += inBubbleIsComplete;
		}
	}

	private void inBubbleIsComplete(AnimationState state, int trackIndex, int loopCount)
	{
		bob.state.Complete -= inBubbleIsComplete;
		changeState ("in_bubble_fixated");
		changePhysicsState ("bubble");
		GetComponent<Rigidbody2D> ().isKinematic = false;
	}

	/// <summary>
	/// Leaves the bubble at once: the main body is active and the bubble body's velocity is
	/// cleared, while the body stays kinematic until "in_bubble_finish" completes.
	/// </summary>
	public void onBubbleCrash()
	{
		if(isInBubble)
		{
			PlaySound ("Bubble_GoodPop");
			isInBubble = false;
			changePhysicsState ("main");
			changeSpeedInBubble (Vector2.zero);
			changeState ("in_bubble_finish");
			bob.state.Complete += bubbleCrashedComplete;
			IsKinematic = true;
		}
	}

	private void bubbleCrashedComplete(AnimationState state, int trackIndex, int loopCount)
	{
		GetComponent<Rigidbody2D> ().isKinematic = false;
		bob.state.Complete -= bubbleCrashedComplete;
		go ();
	}

	/// <summary>
	/// Runs once per character. The clone is made before changeState so it keeps the current pose.
	/// Timing: after 0.5 s the clone is hidden and switched to source 3 ("bitten"), after 1.5 s
	/// more it shows the bite, and levelFailed's 4 s delay makes the reload request come 4.5 s
	/// after the bite.
	/// </summary>
	public void eatedByWasp()
	{
		if (isEatedByWasp)
			return;

		stopBobofly ();
		
		isEatedByWasp = true;
		changeIsBlocked(true);
		GameObject bobClone = UnityEngine.Object.Instantiate (bob.gameObject) ;
		changeState ("cloud");
		stopModificator = 0;
		IsKinematic = true;
		bob.state.Complete += removeCloud;
		bobClone.transform.parent = transform;
		bobClone.transform.localPosition = new Vector3(0,0,1);
		waspBobAnimation = bobClone.GetComponent<SkeletonAnimation> ();
		waspBobAnimation.skeleton.flipX = bob.skeleton.flipX;
		PlaySound ("Bob_DieBeeAttack");
		Invoke ("hideBittenAnim",0.5f);
	}

	private void hideBittenAnim()
	{
		waspBobAnimation.AnimationName = null;
		waspBobAnimation.skeletonDataAsset = unicalAnimsSources [3];
		waspBobAnimation.GetComponent<Renderer> ().enabled = false;
		Invoke ("showBittenAnim",1.5f);
		levelFailed (4f);
	}

	/// <summary>
	/// A flying character takes its bitten animation's source from animsConfig; otherwise the clone
	/// keeps source 3 set in hideBittenAnim. The skin slots are written again on the clone's data,
	/// as setSkin does for bob.
	/// </summary>
	private void showBittenAnim()
	{
		waspBobAnimation.GetComponent<Renderer> ().enabled = true;
		waspBobAnimation.loop = true;
		if(isFly)
		{
			Hashtable currentAnimConfig = (Hashtable)animsConfig ["bitten_bobofly"];
			waspBobAnimation.skeletonDataAsset = unicalAnimsSources [(int)currentAnimConfig ["source"]];
			waspBobAnimation._animationName = "bitten_bobofly";
			waspBobAnimation.enabled = false;
			bool isFlipped = waspBobAnimation.skeleton.FlipX;
			waspBobAnimation.Reset ();
			waspBobAnimation.skeleton.FlipX = isFlipped;
			waspBobAnimation.enabled = true;
		}
		else
			waspBobAnimation._animationName = isEatedByBumblbee ? "bitten_by_bumblebee" : "bitten_by_wasp";
		waspBobAnimation.Reset ();
		if(currentSkin == "default")
		{
			waspBobAnimation.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			waspBobAnimation.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if(currentSkin == "easy")
		{
			waspBobAnimation.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			waspBobAnimation.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			waspBobAnimation.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_"+currentSkin;
			waspBobAnimation.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_"+currentSkin;
		}
		waspBobAnimation.Reset ();
		waspBobAnimation.skeleton.flipX = bob.skeleton.flipX;
	}

	/// <summary>
	/// Hides the original skeleton once the cloud finishes, leaving only the clone visible.
	/// </summary>
	private void removeCloud(AnimationState state, int trackIndex, int loopCount)
	{
		bob.state.Complete -= removeCloud;
		bob.GetComponent<Renderer> ().enabled = false;
	}

	/// <summary>
	/// Turns off physics, colliders and input, then hands movement to the moveBobToExit coroutine.
	/// </summary>
	private void toExitLevel(object exit_in)
	{
		isNearDoor = true;
		changeIsBlocked (true);
		bob.loop = false;
		stopModificator = 0;
		physicsStatesContainer.gameObject.SetActive (false);
		GetComponent<Collider2D> ().enabled = false;
		IsKinematic = true;
		isBobInExit = true;
		if(bob.AnimationName != "go")
			changeState ("go");
		StartCoroutine ("moveBobToExit",exit_in);
	}

	/// <summary>
	/// MoveTowards with a step of deltaTime moves 1 unit per second, so a 2-unit gap takes about 2
	/// s; it stops within 0.01 units, posts bobIsExited and deactivates the object.
	/// </summary>
	private IEnumerator moveBobToExit(object exit_in)
	{
		float correction = 0;
		Vector3 curPoint = this.transform.position;
		Vector3 targetPoint = new Vector3(((LevelEnterExit)exit_in).transform.position.x + correction,((LevelEnterExit)exit_in).transform.position.y - 0.1f, this.transform.position.z);

		while(Vector3.Distance(curPoint, targetPoint) >= 0.01f)
		{
			curPoint = Vector3.MoveTowards(curPoint, targetPoint, Time.deltaTime);
			this.transform.position = curPoint;
			yield return Time.deltaTime;
		}
		NotificationCenter.getI.postNotification ("bobIsExited",this);
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Undoes toExitLevel's physics, collider and block changes so the character can continue after
	/// a portal.
	/// </summary>
	public void setActiveForPortal()
	{
		gameObject.SetActive (true);
		physicsStatesContainer.gameObject.SetActive (true);
		GetComponent<Collider2D>().enabled = true;
		GetComponent<Rigidbody2D>().isKinematic = false;
		isNearDoor = false;
		stopModificator = 1;
		changeIsBlocked (false);
	}

	public void inMagicPortal()
	{
		changeState ("enters_the_portal");
	}

	/// <summary>
	/// Also forces the main physics body and clears the bubble flag, whichever animation is played.
	/// </summary>
	public void outMagicPortal(bool WitoutRotation = false)
	{
		if (!WitoutRotation)
			changeState ("emerges_from_the_portal");
		else
			changeState ("turn");
		changePhysicsState ("main");
		isInBubble = false;
	}

	/// <summary>
	/// Fail path reached through the EVENT_TO_FALL notification.
	/// </summary>
	private void fall(object sender_in)
	{
		changeIsBlocked (true);
		changeState ("falls");
		IsKinematic = true;
		levelFailed (4f);
		AchievementsManager.instance.CounterToAchievements("Pit_10_Times");
		PlaySound ("Bob_Falling");
	}

	/// <summary>
	/// Ignored after a fail or a wasp bite. Flight is stopped first so its conversion handlers
	/// cannot replace the burning animation; the z is set to -15.
	/// </summary>
	public void fire()
	{
		if (isFailed)
			return;

		if(isEatedByWasp)
			return;

		stopBobofly ();

		changeIsBlocked(true);
		IsKinematic = true;
		transform.position = new Vector3 (
			transform.position.x,
			transform.position.y,
			-15f);
		AchievementsManager.instance.CounterToAchievements("Fire_10_Times");
		if(isFly)
			changeState ("burns_bobofly");
		else
			changeState ("burns");
		levelFailed(4f);
		PlaySound ("Bob_Burning");
	}

	public void electricyty()
	{
		PlaySound ("ElectroShock");
		PlaySound ("Bob_Electroshock");
		changeIsBlocked(true);
		IsKinematic = true;
		transform.position = new Vector3 (
			transform.position.x,
			transform.position.y,
			-15f);
		changeState ("electric_shock");
		levelFailed(4f);
	}

	private void onMouseOver()
	{
		
	}

	private void onMouseOut()
	{
		
	}

	/// <summary>
	/// Also switches the touch-zone cursor, arrow while blocked and hand otherwise.
	/// </summary>
	public void changeIsBlocked(bool isBlocked_in)
	{
		isBlocked = isBlocked_in;
		touchItemUtil.cursorState = isBlocked ? "arrow" : "hand";
	}

	/// <summary>
	/// The isFailed guard makes later hazards do nothing. Chapter 2, level 7 reports progression
	/// "World2"/"Level_07" and the Unity event "Level_2_07"; the reload request follows after
	/// delayBeforeFail_in seconds.
	/// </summary>
	public void levelFailed(float delayBeforeFail_in = 4f)
	{
		if(isFailed)
			return;

		if(onFail_evnt!=null)
			onFail_evnt(this);

		isFailed = true;
		NotificationCenter.getI.postNotification( "lock_restart_button", this );
		SavesManager.getI.SetLevelFailed(isFailed);
		Free2PlayManager.instance.DisposeLive(false);

		NotificationCenter.getI.postNotification("levelFailed",this);

		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Fail, "World" + Game.getI.currentChapter.ToString(),
			"Level_"+getL());

		UnityEngine.Analytics.AnalyticsEvent.LevelFail("Level_"+Game.getI.currentChapter.ToString()+"_"+getL());
		Debug.Log ("=====> LevelFailed"+" " + "Level_"+Game.getI.currentChapter.ToString()+"_"+getL());
		Invoke("reloadLevelRequest", delayBeforeFail_in);
	}

	/// <summary>
	/// ExitLevelAndShowMessage is called for its effects; either result leads to the same
	/// reload_level_request notification.
	/// </summary>
	private void reloadLevelRequest()
	{
		bool isFree3Live = Free2PlayManager.instance.ExitLevelAndShowMessage ();
		if (!isFree3Live)
			NotificationCenter.getI.postNotification( "reload_level_request", this );
		else
			NotificationCenter.getI.postNotification( "reload_level_request", this );
	}

	/// <summary>
	/// Pads to two digits: 7 gives "07" and 12 gives "12".
	/// </summary>
	private string getL()
	{
		int levelInt = Game.getI.currentLevel;
		if (levelInt<10)
			return "0" + levelInt.ToString ();
		else
			return levelInt.ToString ();
	}

	/// <summary>
	/// Shrinks the tap and sensor colliders, enables LevelBobFly and keeps input blocked; after the
	/// conversion animation it settles into "static_bobofly".
	/// </summary>
	public void toBobofly(System.Object sender_in = null)
	{
		touchZone.GetComponent<BoxCollider>().size = new Vector3(0.65f,0.5f,0f);
		transform.Find("sensor").GetComponent<BoxCollider2D>().size = new Vector2(0.4f,0.4f);
		bobFly.enabled = true;
		bobFly.show ();
		isFly = true;
		changePhysicsState ("fly");
		changeIsBlocked(true);
		changeState ("bob_conversion_bobofly");
		bob.state.Complete += bobConvertedToBobofly;
	}

	private void bobConvertedToBobofly(AnimationState state, int trackIndex, int loopCount)
	{
		bob.state.Complete -= bobConvertedToBobofly;
		changeState ("static_bobofly",true);
	}

	/// <summary>
	/// Restores the collider sizes and the main body; once the conversion completes, the rolling
	/// direction comes from bobFly.isReversed.
	/// </summary>
	public void fromBobofly(System.Object sender_in = null)
	{
		touchZone.GetComponent<BoxCollider>().size = new Vector3(1.32f,1.03f,0f);
		transform.Find("sensor").GetComponent<BoxCollider2D>().size = new Vector2(0.8f,0.8f);
		bobFly.hide ();
		bobFly.enabled = false;
		isFly = false;
		changePhysicsState("main");
		changeIsBlocked(false);
		changeState ("conversion_bob_bobofly");
		bob.state.Complete += bobConvertedFromBobofly;
	}

	private void bobConvertedFromBobofly(AnimationState state, int trackIndex, int loopCount)
	{
		bob.state.Complete-=bobConvertedFromBobofly;
		isFlipped = bobFly.isReversed;
		forceMode = isFlipped ? 1 : -1;
		bob.skeleton.FlipX = isFlipped;
		go();
	}

	/// <summary>
	/// Ignored after a fail or while blocked.
	/// </summary>
	private void inSand(System.Object sender)
	{
		if (isFailed || isBlocked)
			return;
		
		PlaySound ("Sand_Falling");
		changeIsBlocked(true);
		IsKinematic = true;
		changeState ("sinks_in_sand");
		levelFailed (4f);
	}

	private void inWater(System.Object sender)
	{
		if (isFailed || isBlocked)
			return;
		PlaySound ("Bob_Drowned");
		changeIsBlocked(true);
		IsKinematic = true;
		changeState ("sinks_in_water");
		levelFailed (4f);
	}
    /// <summary>
    /// Notification-callback form of fire(), with the same guards and effects.
    /// </summary>
    public void inFire(object sender)
    {
        if (isFailed)
        {
            return;
        }

        if (isEatedByWasp)

            return;
        stopBobofly();

        changeIsBlocked(true);
        IsKinematic = true;
        transform.position = new Vector3(
            transform.position.x,
            transform.position.y,
            -15f);
        AchievementsManager.instance.CounterToAchievements("Fire_10_Times");
        if (isFly)
            changeState("burns_bobofly");
        else
            changeState("burns");
        levelFailed(4f);
        PlaySound("Bob_Burning");
    }

	/// <summary>
	/// Freezes the character and fails the level, with no guard against an earlier fail other than
	/// levelFailed's own.
	/// </summary>
	public void onFrostBegin()
	{
		changeIsBlocked(true);
		changeState ("freezes");
		IsKinematic = true;
		levelFailed (4f);
	}
		
	private void FrostIsComplete(AnimationState state, int trackIndex, int loopCount)
	{
	}

	/// <summary>
	/// Removes both flight-conversion Complete handlers so a conversion still in progress cannot
	/// override a fail animation.
	/// </summary>
	public void stopBobofly()
	{
		if (!isFly)
			return;
		bobFly.hide ();
		bobFly.enabled = false;
		bob.state.Complete-=bobConvertedFromBobofly;
		bob.state.Complete-=bobConvertedToBobofly;
	}
}
