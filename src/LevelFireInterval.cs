/*
 * A fire hazard that switches between burning and out, either on its own timer or by
 * notifications. In timed mode it starts hidden, lights after delayBeforeStart, and then
 * alternates through Invoke: fireOn schedules fireOff after fireTime, and fireOff schedules fireOn
 * after interval. In event mode no timers run; the registered callbacks light it, put it out or
 * toggle it. The harmful colliders turn on only when the "appearance" animation completes. The
 * first contact with the hero's sensor sets the hero on fire and freezes the cycle.
 */
using UnityEngine;

public class LevelFireInterval : LevelObject {

    /// <summary>
    /// Slot indexes into levelItem.ownEventsEnable and ownEvents, each naming one incoming
    /// notification for one action.
    /// </summary>
    public const int EVENT_TO_SWITCH_ON = 0;
    public const int EVENT_TO_SWITCH_OFF = 1;
    public const int EVENT_TO_SWITCH = 2;


	//LIFECYCLE
	//=========





	public float delayBeforeStart;
	/// <summary>
	/// In timed mode these are the seconds lit and the seconds out per cycle. With the defaults and
	/// no start delay, the fire lights at 0, fades at 5 and lights again at 10.
	/// </summary>
	public float fireTime = 5.0f;
	public float interval = 5.0f;
	/// <summary>
	/// Sets the starting state in event mode, and holds the current state that switchFireByEvent
	/// toggles.
	/// </summary>
	public bool  isOn = true;

	private ColliderExtension trigger;
	private SkeletonAnimation graphix;

	
	public override void configurate() {
		base.configurate();
		
		//colliders.
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();


		//graphix.
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		
		trigger.onColliderEnter_evnt += onColliderEnter;
        // The colliders start off so the fire cannot harm the hero before fireIsOn runs.
        transform.Find("colliders").gameObject.SetActive(false);

        if (levelItem.isEventsObject) {
            if (isOn) {
                fireOnByEvent(this);
            } else {
                graphix.GetComponent<Renderer>().enabled = false;
                graphix.enabled = false;
            }
        } else {
            graphix.GetComponent<Renderer>().enabled = false;
            graphix.enabled = false;
            // Timed mode stays hidden until the first scheduled fireOn.
            Invoke("fireOn", delayBeforeStart);
        }
	}


    /// <summary>
    /// Registers only the enabled slots. removeEventsFromNotificationCenter must mirror the same
    /// slots and callbacks so that none stays registered.
    /// </summary>
    public override void addEventsToNotificationCenter() {
        base.addEventsToNotificationCenter();

        if (!levelItem.isEventsObject) {
            return;
        }
        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_ON])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH_ON], fireOnByEvent);
        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_OFF])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH_OFF], fireOffByEvent);
        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchFireByEvent);
    }


	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();

        if (!levelItem.isEventsObject) {
            return;
        }
        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_ON])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH_ON], fireOnByEvent);
        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_OFF])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH_OFF], fireOffByEvent);
        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchFireByEvent);
	}

	
	
	
	//PRIVATE
	//=======

	private void onColliderEnter(Collider2D collider_in) {
        Debug.Log(collider_in.transform.parent.parent.name);
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			// Unsubscribing stops later contacts from calling fire again. Cancelling both invokes
			// leaves the fire in whatever state it had at contact.
			trigger.onColliderEnter_evnt -= onColliderEnter;
			
			collider_in.transform.parent.GetComponent<BobController>().fire();
			
			CancelInvoke("fireOn");
			CancelInvoke("fireOff");
		}
	}

    private void fireOnByEvent(object sender_in) {
        fireOn();
    }

    private void fireOn() {
        isOn = true;

        graphix.loop = false;
        graphix.AnimationName = "appearance";
        graphix.Reset();
        // fireIsOn runs once when "appearance" finishes, enables the colliders and unsubscribes
        // itself.
        graphix.state.Complete += fireIsOn;

        graphix.GetComponent<Renderer>().enabled = true;
        graphix.enabled = true;

        // Only timed mode schedules its own fade.
        if (!levelItem.isEventsObject)
            Invoke("fireOff", fireTime);
	}


    private void fireIsOn(Spine.AnimationState state, int trackIndex, int loopCount) {
        transform.Find("colliders").gameObject.SetActive(true);

        graphix.state.Complete -= fireIsOn;
        graphix.loop = true;
        graphix.AnimationName = "looped_fire";
    }

    private void fireOffByEvent(object sender_in) {
        fireOff();
    }

    private void fireOff() {
        // Dropping the pending handler means a fade that cuts "appearance" short cannot turn the
        // colliders on later.
        graphix.state.Complete -= fireIsOn;

        isOn = false;

        graphix.loop = false;
		graphix.AnimationName = "fade";

        transform.Find("colliders").gameObject.SetActive(false);
        
        if (!levelItem.isEventsObject)
            Invoke("fireOn", interval);
	}


    /// <summary>
    /// Acts on isOn, so two toggles in a row return the fire to where it started.
    /// </summary>
    private void switchFireByEvent(object sender) {
        if (isOn)
            fireOff();
        else
            fireOn();
    }
}
