/*
 * Swaps a tk2d button's sprite to buttonName plus _over, _down or _up as its tk2dUIItem reports
 * hover, press and release. A press plays a tap sound, and a release posts eventWillSend through
 * NotificationCenter. isEnabled silences all four handlers.
 */
using UnityEngine;

public class UI_Button : MonoBehaviour{
	public tk2dSprite graphix;
	public string buttonName;
	public string eventWillSend = string.Empty;
	[HideInInspector] public bool isEnabled = true;
		
	void Start() {

		// A button named secret_button returns here when the save flag is off, so it never
		// subscribes and never reacts.
		if(!SavesManager.getI.SecretButton && name=="secret_button") return;

		if(graphix == null) {
			graphix = GetComponent<tk2dSprite>();
		}
		GetComponent<tk2dUIItem>().OnHoverOver+=onHoverOver;
		GetComponent<tk2dUIItem>().OnHoverOut+=onHoverOut;
		GetComponent<tk2dUIItem>().OnDown+=onButtonDown;
		GetComponent<tk2dUIItem>().OnUp+=onButtonUp;
	}

	void onHoverOver () {
		if(!isEnabled) {
			return;
		}
		graphix.SetSprite(buttonName+"_over");
	}

	void onHoverOut()
	{
		if(!isEnabled) {
			return;
		}
		graphix.SetSprite(buttonName+"_up");
	}

	void onButtonDown()
	{
		if(!isEnabled) {
			return;
		}
		SoundsManager.getI().callAction("i_tap");
		graphix.SetSprite(buttonName+"_down");
	}

	void onButtonUp()
	{
		if(!isEnabled) {
			return;
		}
		graphix.SetSprite(buttonName+"_up");
		// An empty eventWillSend means a release only restores the up sprite.
		if(eventWillSend!=string.Empty) {
			NotificationCenter.getI.postNotification(eventWillSend, this);
		}
	}
}
