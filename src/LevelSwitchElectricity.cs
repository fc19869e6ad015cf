/*
 * Runs a pair of electric wires, children named first and second under one parent, of which only
 * one is live at a time. configurate on first links both, makes first live and second dead; a
 * switch event turns one off and the other on. Only the live wire's trigger is active, and
 * touching it electrocutes the hero. Turning on or off plays a one-shot transition, then settles
 * on the on or off animation when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class LevelSwitchElectricity : LevelObject
{
	/// <summary>
	/// Indices into levelItem.ownEvents for the events this wire listens for.
	/// </summary>
	public const int EVENT_TO_SWITCH = 0;
	public const int EVENT_TO_ON = 1;
	public const int EVENT_TO_OFF = 2;
	
	/// <summary>
	/// Indices into levelItem.sendEvents for the events this wire posts.
	/// </summary>
	public const int EVENT_IS_SWITCHED = 0;
	public const int EVENT_IS_ON = 1;
	public const int EVENT_IS_OFF = 2;

	private LevelSwitchElectricity connectedItem;
	private SkeletonAnimation graphix;
	private ColliderExtension trigger;
	private string size;
	public bool isOn;

	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;

		// Only first links the pair, so second gets connectedItem only when first is configured.
		if(name == "first")
		{
			connectedItem = transform.parent.Find("second").GetComponent<LevelSwitchElectricity>();
			connectedItem.connectedItem = this;

			isOn = true;
			connectedItem.isOn = false;
		}
		else
		{
			trigger.gameObject.SetActive(false);
		}

		// The size comes from the placed animation name; later checks win, so a name with both low
		// and large gives large.
		if(graphix.AnimationName.Contains("low"))
			size = "low";
		
		if(graphix.AnimationName.Contains("medium"))
			size = "medium";
		
		if(graphix.AnimationName.Contains("large"))
			size = "large";

		// For example size medium and on gives current_ medium_on; the off animation does not
		// loop.
		if(isOn)
			setState("current_ " + size + "_on");
		else
			setState("current_ " + size + "_off", false);
	}
	
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		
		if(levelItem.ownEventsEnable[EVENT_TO_SWITCH])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH], toSwitch);
		
		if(levelItem.ownEventsEnable[EVENT_TO_ON])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ON], toOn);
		
		if(levelItem.ownEventsEnable[EVENT_TO_OFF])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_OFF], toOff);
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		
		if(levelItem.ownEventsEnable[EVENT_TO_SWITCH])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH], toSwitch);
		
		if(levelItem.ownEventsEnable[EVENT_TO_ON])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ON], toOn);
		
		if(levelItem.ownEventsEnable[EVENT_TO_OFF])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_OFF], toOff);
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" && !collider_in.transform.parent.GetComponent<BobController>().isFailed)
		{
			collider_in.transform.parent.GetComponent<BobController>().electricyty();

			// Unsubscribed so one wire electrocutes the hero only once.
			trigger.onColliderEnter_evnt -= onTriggerEnter;
		}
	}

	private void toSwitch(object sender)
	{
		// The switched event is posted before the states change, then on and off events follow
		// from toOn and toOff.
		if(levelItem.sendEventsEnable[EVENT_IS_SWITCHED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_SWITCHED], this);
		
		// The wire and its partner always take opposite states.
		if(isOn)
		{
			toOff();
			connectedItem.toOn();
		}
		else
		{
			toOn();
			connectedItem.toOff();
		}
	}

	public void toOn(object sender = null)
	{
		// Turning on a live wire does nothing and posts no event.
		if(isOn)
			return;

		// Enabling the trigger makes the wire deadly again.
		trigger.gameObject.SetActive(true);
		isOn = true;

		PlaySound("elektro_zamikanie");

		setState("current_ " + size +"_switched", false);

		// When the switched animation ends, appeared loops the on animation.
		graphix.state.End += appeared;

		if(levelItem.sendEventsEnable[EVENT_IS_ON])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_ON], this);
	}

	private void appeared(AnimationState state, int trackIndex)
	{
		graphix.state.End -= appeared;

		setState("current_ " + size + "_on");
	}

	public void toOff(object sender = null)
	{
		if(!isOn)
			return;

		// Disabling the trigger makes a dead wire harmless.
		trigger.gameObject.SetActive(false);
		isOn = false;
		
		PlaySound("elektro_zamikanie");

		setState("current_ " + size + "_disconnected", false);

		// When the disconnected animation ends, disappeared shows the off animation once.
		graphix.state.End += disappeared;
		
		if(levelItem.sendEventsEnable[EVENT_IS_OFF])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_OFF], this);
	}

	private void disappeared(AnimationState state, int trackIndex)
	{
		graphix.state.End -= disappeared;

		setState("current_ " + size + "_off", false);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if(graphix.AnimationName == name_in && !isHard)
			return;
		
		graphix.gameObject.SetActive(false);
		
		bool flipx = graphix.skeleton.flipX;
		
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		
		graphix.skeleton.flipX = flipx;
		
		graphix.gameObject.SetActive(true);
	}
}
