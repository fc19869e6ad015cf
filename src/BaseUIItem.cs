/*
 * Turns a level object into a button: configurate hooks the tk2dUIItem events and applies the
 * isActive state, which notification-center events can later switch. A press tells direct
 * subscribers, optionally plays a sound and posts the press notification, then shows the down look
 * on the graphics child. A non-return button then unbinds its handlers and stays down. A return
 * button binds unpressed for the release, which posts the release notification and restores the up
 * look.
 */
using UnityEngine;

[AddComponentMenu("_scripts/LevelObjects/LO_BaseUIItem")]
public class BaseUIItem : LevelObject {
	
	public string onDownSpriteName;
	[HideInInspector][SerializeField] public string DefaultSprite;
	/// <summary>
	/// Sprite shown before the last non-animated press, restored by unpressed on a return button.
	/// </summary>
	private string onUpSpriteName;
	public bool isReturnButton;
	public bool isAnimated;
	public bool isActive = true;

	[HideInInspector] public UI_TouchClickZone touchItemUtil;

	public event System.Action<BaseUIItem> onPressed_evnt;

	/// <summary>
	/// Indices into levelItem.sendEvents and sendEventsEnable.
	/// </summary>
	public const int EVENT_BUTTON_IS_PRESSED = 0;
    public const int EVENT_BUTTON_IS_UNPRESSED = 1;


    /// <summary>
    /// Indices into levelItem.ownEvents and ownEventsEnable, the incoming events that switch the
    /// button on or off.
    /// </summary>
    public const int EVENT_TO_ACTIVE = 0;
    public const int EVENT_TO_UNACTIVE = 1;
	
	void Start () {
		configurate();
	}
	
	public override void configurate() {
		base.configurate();
		touchItemUtil = GetComponent<UI_TouchClickZone> ();
		GetComponent<tk2dUIItem>().OnDown += pressed;
		GetComponent<tk2dUIItem>().OnHoverOver += onMouseOver;
		GetComponent<tk2dUIItem>().OnHoverOut += onMouseOut;

		if (isActive) {
			toActive(this);
		} else {
			toUnactive(this);
		}
	}
	
	public override void addEventsToNotificationCenter() {
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
		}
	}

	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();
		// Callbacks are removed only when the level item is an events object.
		if (!levelItem.isEventsObject) {
			return;
		}
		
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
		}
	}

	void pressed () {

		if (onPressed_evnt != null) {
			onPressed_evnt (this);
		}

		// The sound and the pressed event go only when the pressed event is enabled.
		if (levelItem.sendEventsEnable [EVENT_BUTTON_IS_PRESSED]) {
			PlaySound("ButtonUser_Down");
			NotificationCenter.getI.postNotification (levelItem.sendEvents[EVENT_BUTTON_IS_PRESSED], this);
		}

		if (isAnimated) {
			transform.Find ("graphics").GetComponent<SkeletonAnimation> ().AnimationName = "down";
			transform.Find ("graphics").GetComponent<SkeletonAnimation> ().Reset ();
		} else {
			onUpSpriteName = transform.Find("graphics").GetComponent<tk2dSprite>().CurrentSprite.name;
			transform.Find("graphics").GetComponent<tk2dSprite>().SetSprite(onDownSpriteName);
		}

		// Removing unpressed is harmless when it was never bound. A return button binds it on each
		// press and unpressed removes it again, so one release runs it once.
		if (!isReturnButton) {
			GetComponent<tk2dUIItem>().OnUp -= unpressed;
			GetComponent<tk2dUIItem>().OnDown -= pressed;
			GetComponent<tk2dUIItem>().OnHoverOut -= onMouseOut;
		} else {
			GetComponent<tk2dUIItem>().OnUp += unpressed;
		}
		touchItemUtil.cursorState = "arrow";
	}

	void unpressed () {
		if (levelItem.sendEventsEnable [EVENT_BUTTON_IS_UNPRESSED]) {
			NotificationCenter.getI.postNotification (levelItem.sendEvents[EVENT_BUTTON_IS_UNPRESSED], this);
		}

		GetComponent<tk2dUIItem>().OnUp -= unpressed;

		if (isReturnButton) {
			if (isAnimated) {
				transform.Find ("graphics").GetComponent<SkeletonAnimation> ().AnimationName = "up";
				transform.Find ("graphics").GetComponent<SkeletonAnimation> ().Reset ();
			} else {
				transform.Find("graphics").GetComponent<tk2dSprite>().SetSprite(onUpSpriteName);
			}
			touchItemUtil.cursorState = "hand";
		}
	}


	void toActive (Object sender_in) {
		isActive = true;
		touchItemUtil.cursorState = "hand";
		GetComponent<tk2dUIItem>().enabled = true;
		return;
	}

	void toUnactive (Object sender_in) {
		isActive = false;
		touchItemUtil.cursorState = "arrow";
		GetComponent<tk2dUIItem>().enabled = false;

		return;
	}

	void onMouseOver () {
	}

	void onMouseOut () {
		// The hand cursor comes back only if the left button was not pressed this frame and the
		// button is active.
		if (!Input.GetMouseButtonDown (0)) {

						if (isActive) {
								touchItemUtil.cursorState = "hand";
						}
				}

	}

	

}
