/*
 * A clickable lever that toggles between a left and a right pose and animates its graphics toward
 * that pose. A press while active fires onSwitched_evnt, flips isLeft, restarts the animation and
 * posts EVENT_IS_SWITCHED. A notification toggles isActive, and the cursor follows it between hand
 * and arrow. configurate finds the graphics and starts the animation toward the initial pose, so
 * it must run before any press.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelLever : LevelObject{

	#region EVENT_IS_SWITCHED
	/// <summary>
	/// Slot 0 in sendEvents for the switch notification; the constant below is slot 0 in ownEvents.
	/// </summary>
	public const int EVENT_IS_SWITCHED = 0;
	#endregion
	
	#region EVENT_TO_SWITCH_ACTIVE
	public const int EVENT_TO_SWITCH_ACTIVE = 0;
	#endregion

	[HideInInspector]public UI_TouchClickZone touchItemUtil;

	[HideInInspector][SerializeField]public bool isLeft = true;
	public bool isActive = true;

	public event Action<LevelLever> onSwitched_evnt;
	private Transform lever;
	private Vector3 targetPosition;
	private Vector3 targetRotation;

	public override void configurate() {
		base.configurate();

		touchItemUtil = GetComponent<UI_TouchClickZone>();
		
		lever = transform.Find("graphics");
		checkLever();

		GetComponent<tk2dUIItem>().OnDown += pressed;
		GetComponent<tk2dUIItem>().OnUp += onMouseUp;
		
		touchItemUtil.cursorState = isActive ? "hand" : "arrow" ;
	}
	
	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
		
		if(levelItem.ownEventsEnable[LevelLever.EVENT_TO_SWITCH_ACTIVE]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[LevelLever.EVENT_TO_SWITCH_ACTIVE], switchActive);
		}
	}
	
	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();

		if(levelItem.ownEventsEnable[LevelLever.EVENT_TO_SWITCH_ACTIVE]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[LevelLever.EVENT_TO_SWITCH_ACTIVE], switchActive);
		}
	}

	public void switchActive(object sender_in) {
		isActive = !isActive;
		touchItemUtil.cursorState = isActive ? "hand" : "arrow" ;
	}

	private void pressed() {
		if(isActive){
			switchLever();
			PlaySound("LeverOne_Down");
		}

		// The cursor shows an arrow while pressed, even when inactive; onMouseUp brings back the
		// hand only for an active lever.
		touchItemUtil.cursorState = "arrow";
	}
	
	private void onMouseUp() {
		if(isActive){
			touchItemUtil.cursorState = "hand";
		}
	}
	
	public void switchLever() {
		if(onSwitched_evnt != null)
		{
			// Subscribers run before isLeft flips, so they still see the old side.
			onSwitched_evnt(this);
		}

		isLeft = !isLeft;
		
		checkLever();
		
		if(levelItem.sendEventsEnable[LevelLever.EVENT_IS_SWITCHED]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[LevelLever.EVENT_IS_SWITCHED], this);
		}
	}
	
	private void checkLever() {
		if(isLeft){
			targetPosition = new Vector3(-0.1716083f, 0.4098156f);
			targetRotation = new Vector3(0f, 0f, 200.2589f);
		}else{
			targetPosition = new Vector3(0.23f, 0.4098156f);
			targetRotation = new Vector3(0f, 0f, 146.4f);
		}
		// A switch mid-way stops the running animateLever, so one coroutine moves the lever.
		StopCoroutine("animateLever");
		StartCoroutine("animateLever");
	}

	private IEnumerator animateLever() 
	{
		while(true){
			if(lever.localPosition != targetPosition){
				// Each step scales with Time.deltaTime; at 60 fps the position moves at most about
				// 0.033 units per frame.
				lever.localPosition = Vector3.MoveTowards(lever.localPosition, targetPosition, Time.deltaTime*2);
			}
			if(lever.localEulerAngles != targetRotation){
				lever.localEulerAngles = Vector3.RotateTowards(lever.localEulerAngles, targetRotation, Time.deltaTime*170*2, Time.deltaTime*170*2);
			}

			// The coroutine ends only when position and angles both match the target exactly.
			if(lever.localPosition == targetPosition && lever.localEulerAngles == targetRotation){
				yield break;
			}

			// Yielding a plain value waits one frame.
			yield return Time.deltaTime;
		}
	}
	
}
