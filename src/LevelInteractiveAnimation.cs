/*
 * Drives one Spine skeleton that reacts to clicks, to notifications and to its own animation
 * events. configurate picks the first animation and wires the touch zone. It also chooses how
 * playback starts: frozen until a start notification, frozen until a click, or unfrozen after a
 * random delay. A click either plays AnimationEventName once and disables the zone, or steps
 * through animations named click_1, click_2 and so on while the next one exists. setState rebuilds
 * the animation state on each restart, so handlers for Event and Complete are attached again after
 * every Reset.
 */
using UnityEngine;
using System;

public class LevelInteractiveAnimation : LevelObject {

	#region EVENT_TO_PLAY_SPECIAL
	/// <summary>
	/// Indices into levelItem.ownEvents for incoming notifications; the start event uses slot 2.
	/// </summary>
	public const int EVENT_TO_PLAY_SPECIAL = 0;
	#endregion

	#region EVENT_TO_START_ANIMATION
	public const int EVENT_TO_START_ANIMATION = 2;
	#endregion

	#region EVENT_TO_SHOW_STAR
	/// <summary>
	/// Indices into levelItem.sendEvents for outgoing notifications, numbered apart from the
	/// ownEvents slots above.
	/// </summary>
	public const int EVENT_TO_SHOW_STAR = 0;
	#endregion

	#region EVENT_TO_HIDE_STAR
	public const int EVENT_TO_HIDE_STAR = 1;
	#endregion

	#region EVENT_ON_ANIMATION_END
	public const int EVENT_ON_ANIMATION_END = 2;
	#endregion

	/// <summary>
	/// When set and isStandart is false, this is the one-shot animation played by a click or a
	/// start notification; after it, the touch zone is turned off.
	/// </summary>
	public string AnimationEventName = string.Empty;

	public bool isStandart = true;
	public bool isClickable = true;
	public string first_animation_name;
	public string specialAnimName = string.Empty;

	public bool isAnimationOnEvent;
	public bool isWillPlayAnimOnClick;
	public bool isRandomOnStart;
	public string SoundName = string.Empty;

	public bool playSpecialOnlyOnce;
	public bool specialAnimLoop;

	private SkeletonAnimation graphix;
	private UI_TouchClickZone touchUIUtil;
	private tk2dUIItem touchZone;
	private int numOfClicks;
	private bool isEmptySkins;
	private string nextClickAnim;
	private bool isEnded;
	private bool playedsound;

	[Range(0f,5f)]public float SpeedStartAnim = 1f;
	public bool SpeedActiveOnEvent;

	public override void configurate() {
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		touchUIUtil = transform.Find("touch_zone").GetComponent<UI_TouchClickZone>();
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();

		base.configurate();

		// Only a non-standard object with no name gets "default"; every other case becomes
		// "static_1", even a given name. Example: isStandart false and name "idle" gives
		// "static_1".
		if(string.IsNullOrEmpty(first_animation_name) && !isStandart){
			first_animation_name="default";
		}else{
			first_animation_name="static_1";
		}


		touchZone.gameObject.SetActive(isClickable);
		if(isClickable){
			// Must run before setState, because setState and checkIsContainClicks add the skin
			// prefix only when isEmptySkins is set.
			checkSkinsIsEmpty();
			
			// "default" is not passed to setState, so the skeleton keeps the animation already on
			// it.
			if(!first_animation_name.Contains("default")){
				setState(first_animation_name, true, true);
			}
			
			// setState has attached it already when it set the first animation.
			graphix.state.Event -= onAnimationEvent;
			graphix.state.Event += onAnimationEvent;
			// Subscribes onMouseDown only if a click_1 animation exists.
			checkIsContainClicks();
		}
		
		if(isAnimationOnEvent){
			graphix.timeScale = 0f;
		}
		
		// Click-to-play turns the touch zone on even when isClickable is false.
		if(isWillPlayAnimOnClick){
			graphix.timeScale = 0f;
			touchZone.gameObject.SetActive(true);
			touchZone.OnDown += onMouseDown;
		}else if(isRandomOnStart){
			graphix.timeScale = 0f;
			System.Random randomObj = new System.Random();
			// Next(0,100) gives 0 to 99, so the start delay falls between 0 and 0.99 seconds.
			Invoke("play", randomObj.Next(0,100)*0.01f);
		}
		
		// Removing before adding leaves exactly one Complete subscription on this state.
		if(levelItem.sendEventsEnable[EVENT_ON_ANIMATION_END]){
			graphix.state.Complete -= onAnimationEnd;
			graphix.state.Complete += onAnimationEnd;
		}
	}

	private void play() {
		graphix.timeScale = 1f;
	}

	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();

		// The start callback is registered only for objects that wait for an event.
		if(isAnimationOnEvent && levelItem.ownEventsEnable[LevelInteractiveAnimation.EVENT_TO_START_ANIMATION]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[LevelInteractiveAnimation.EVENT_TO_START_ANIMATION], playCurrentAnimation);
		}

		if(levelItem.ownEventsEnable[LevelInteractiveAnimation.EVENT_TO_PLAY_SPECIAL]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[LevelInteractiveAnimation.EVENT_TO_PLAY_SPECIAL], toPlaySpecial);
		}
	}

	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();

		NotificationCenter.getI.removeCallback(levelItem.ownEvents[LevelInteractiveAnimation.EVENT_TO_START_ANIMATION], playCurrentAnimation);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[LevelInteractiveAnimation.EVENT_TO_PLAY_SPECIAL], toPlaySpecial);
	}
	
	/// <summary>
	/// Unfreezes the skeleton and plays the sound only once per object; playedsound is shared with
	/// toPlaySpecial.
	/// </summary>
	private void playCurrentAnimation(object sender_in) {
		graphix.timeScale = 1f;

		if(playedsound == false) {
			// Snow objects pick one of two sounds: Next(0,2) returns 0 or 1, and 1 gives
			// "SnowIsRemoved" while 0 gives "SnowIsRemoved2".
			if(name.Contains("snow_on_cube(Clone)") || GetSnowAnim()) {
				if(new System.Random().Next(0, 2) >= 1) {
					SoundName = "SnowIsRemoved";
				} else {
					SoundName = "SnowIsRemoved2";
				}
			}
			PlaySound(SoundName);
			playedsound = true;
		}

		if(!isStandart && !string.IsNullOrEmpty(AnimationEventName))
		{
            // isEnded is set by onMouseDown, so a start notification after that click does not
            // replay the one-shot.
            if (isEnded) return;
			setState(AnimationEventName, false, true);
			touchUIUtil.cursorState = "arrow";
			touchZone.OnDown -= onMouseDown;
			touchZone.gameObject.SetActive(false);
		}

	}
	
	private void checkSkinsIsEmpty() {
		// Only the second skin's name decides isEmptySkins; with one skin or none, the flag stays
		// false.
		if(graphix.skeleton.data.skins.Count > 1){
			isEmptySkins = graphix.skeleton.data.skins[ 1 ].name.Contains( "empty" );
		}
	}
	
	private void checkIsContainClicks() {
		// Example: after two clicks numOfClicks is 2, so the name sought is "click_3"; with a skin
		// named "empty_red", Substring(6) makes it "red_click_3".
		string newClickAnim = "click_" + (numOfClicks+1).ToString();
		string newClickAnimTest = newClickAnim;
		if(isEmptySkins){
			newClickAnimTest = graphix.skeleton.Skin.name.Substring(6) + "_" + newClickAnim;
		}
		
		if(graphix.state.Data.SkeletonData.FindAnimation(newClickAnimTest) != null){
			// The unprefixed name is kept because setState adds the skin prefix itself.
			nextClickAnim = newClickAnim;
			touchZone.OnDown -= onMouseDown;
			touchZone.OnDown += onMouseDown;
		}else{
			touchZone.OnDown -= onMouseDown;
		}
	}

	private void onAnimationEnd(Spine.AnimationState state, int trackIndex, int loopCount) {
		if(levelItem.sendEventsEnable[EVENT_ON_ANIMATION_END]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_ANIMATION_END], this);
		}
	}

	protected virtual void onAnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		// Matches on the event's string form; "show_animation" plays, looped and forced, the
		// animation named in the event's string payload.
		switch (e.ToString())
		{
			case "show_animation":
				setState(e.Data.String, true, true);
				break;
			case "show_star":
				showStar();
				break;
			case "hide_star":
				hideStar();
				break;
		}
	}

	public void onMouseDown() 
	{
		// The one-shot path is checked first, then click-to-play, and only then the click
		// sequence.
		if(!isStandart && !string.IsNullOrEmpty(AnimationEventName))
		{
			playCurrentAnimation(null);
			if(SpeedActiveOnEvent)
			{
				// SpeedStartAnim is reset to 1 so that the setState below, which uses it when
				// SpeedActiveOnEvent is set, plays at normal speed.
				SpeedStartAnim = 1f;
			}
			setState(AnimationEventName, false, true);
			touchUIUtil.cursorState = "arrow";
			touchZone.OnDown -= onMouseDown;
			touchZone.gameObject.SetActive(false);
			isEnded = true;
			return;
		}

		if(isWillPlayAnimOnClick){
			playCurrentAnimation(null);
			touchUIUtil.cursorState = "arrow";
			touchZone.OnDown -= onMouseDown;
			touchZone.gameObject.SetActive(false);
			return;
		}
		
		// Counted before setState so that checkIsContainClicks looks for the click after this one.
		numOfClicks++;
		setState(nextClickAnim, false, false);
		checkIsContainClicks();
        // Integer Random.Range excludes its maximum, so this picks Int_Anim1 to Int_Anim4.
        PlaySound("Int_Anim" + UnityEngine.Random.Range(1, 5) + "_Press");
	}

	private void showStar() {
		// Between show_star and hide_star, clicks are disabled.
		touchZone.gameObject.SetActive(false);
		touchZone.OnDown -= onMouseDown;

		if(levelItem.sendEventsEnable[LevelInteractiveAnimation.EVENT_TO_SHOW_STAR]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[LevelInteractiveAnimation.EVENT_TO_SHOW_STAR], this);
		}
	}

	private void hideStar() {
		touchZone.gameObject.SetActive(true);
		touchZone.OnDown += onMouseDown;

		if(levelItem.sendEventsEnable[LevelInteractiveAnimation.EVENT_TO_HIDE_STAR]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[LevelInteractiveAnimation.EVENT_TO_HIDE_STAR], this);
		}
	}
	
	private void toPlaySpecial(object sender_in) {
		// With no special name, the notification still handles the play-once removal and the
		// sound.
		if(specialAnimName != string.Empty){
			setState(specialAnimName, specialAnimLoop, true);
		}

		if(playSpecialOnlyOnce && levelItem.ownEventsEnable[LevelInteractiveAnimation.EVENT_TO_PLAY_SPECIAL]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[LevelInteractiveAnimation.EVENT_TO_PLAY_SPECIAL], toPlaySpecial);
		}

		if(playedsound == false) {
			PlaySound(SoundName);
			playedsound = true;
		}
	}
	
	/// <summary>
	/// Public entry used by other objects, for example LevelMagicBox when it closes
	/// "doors_for_button".
	/// </summary>
	public void PlayAnimForName(string name, bool isLoop_in = true, bool isHard = false) {
		setState(name, isLoop_in, isHard);
	}

	private void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		string animationName = name_in;
		if(isEmptySkins){
			animationName = graphix.skeleton.Skin.name.Substring(6) + "_" + animationName;
		}

		// Asking for the animation already playing does nothing unless isHard forces a restart.
		if(graphix.AnimationName == animationName && !isHard){
			return;
		}

		graphix.timeScale = SpeedActiveOnEvent ? SpeedStartAnim : 1f;
		graphix.gameObject.SetActive(false);
		// flipX is saved and then restored after Reset, so the skeleton keeps its mirrored facing.
		bool flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		// Added to the state before Reset and again to the state Reset produces.
		graphix.state.Event += onAnimationEvent;
		
		graphix.AnimationName = animationName;
		graphix.Reset(); //если поменять 2 строки местами, то будет флиттер
		graphix.state.Event += onAnimationEvent;
		
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
		
		// Reset has made a new state, which takes the Complete handler once.
		if(levelItem.sendEventsEnable[EVENT_ON_ANIMATION_END]){
			graphix.state.Complete += onAnimationEnd;
		}
	}

	private Boolean GetSnowAnim() {
		// Any skeleton data asset whose name contains "snow" counts as a snow animation.
		if(graphix.skeletonDataAsset.name.IndexOf("snow") != -1) {
			return true;
		}
		return false;
	}

}
