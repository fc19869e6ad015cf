/*
 * Shows and later removes a tutorial hint made of an optional Spine arrow plus either a Spine hand
 * (isDoubleSpine) or a tk2d sprite. configurate hides these parts and disables the Animator.
 * Notification events listed in levelItem at the TO_* indices call animate to reveal the hint and
 * hide to remove it. The reveal can fade in, either by playing the Spine appearance animation and
 * then looping animation, or by a coroutine that raises the sprite's alpha. hide destroys a hint
 * that was never shown; a shown one plays Fade or lowers its alpha first. forcedAnimate reveals
 * the hint without waiting for an event.
 */
using UnityEngine;
using System.Collections;

public class LevelHint : LevelObject
{
	public const int TO_ANIMATE = 0; // Анимировать показ подсказки
	public const int TO_HIDE = 1; // Скрыть подсказку
	public const int TO_HIDE2 = 2; // Скрыть подсказку
	public bool isDoubleSpine; // Есть дополнительный спайн, который отвечает за нажатие пальца по подсказке
	public bool toFadeInOnShow; // Отображать подсказку через фейд (только для подсказок касаний с двойным спайном)
	/// <summary>
	/// When true, the arrow child is never looked up and every arrow step is skipped.
	/// </summary>
	public bool isBubble;
	private Animator showAnimator; 
	private SkeletonAnimation arrow;
	private SkeletonAnimation hand;
	private tk2dSprite graphics;
	/// <summary>
	/// Set on reveal. It turns later configurate calls into no-ops and decides whether hide fades
	/// or destroys at once.
	/// </summary>
	private bool isShowed;

	public LevelHint (): base(){}

	// Interface / Override
	public override void configurate(){
		base.configurate();
		// forcedAnimate calls configurate again; this return keeps an already shown hint from
		// hiding its parts.
		if(isShowed) return;

		showAnimator = GetComponent<Animator>();
		// Stays off until a reveal enables it as the last step.
		showAnimator.enabled = false;

		if(!isBubble)
		{
			arrow    = transform.Find("arrow").GetComponent<SkeletonAnimation>();
			arrow.gameObject.SetActive(false);
		}

		if(isDoubleSpine) 
		{
			hand    = transform.Find("graphics").GetComponent<SkeletonAnimation>();
			hand.gameObject.SetActive(false);
		}
		else 
		{ 
			graphics = transform.Find("graphics").GetComponent<tk2dSprite>(); 
			graphics.gameObject.SetActive(false); 
		}
	}

	// Actions
	// Добавляет слушателей события
	public override void addEventsToNotificationCenter (){
		base.addEventsToNotificationCenter ();

		// Анимировать подсказку
		if(levelItem.ownEventsEnable[TO_ANIMATE] == true){
			// Each index is registered only if levelItem enables it. TO_HIDE and TO_HIDE2 both
			// lead to hide, so either event removes the hint.
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		}

		// Скрыть подсказку
		if(levelItem.ownEventsEnable[TO_HIDE] == true){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE], hide);
		}

		// Скрыть подсказку
		if(levelItem.ownEventsEnable[TO_HIDE2] == true){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE2], hide);
		}
	}

	// Удаление всех слушателей события, связанных с элементом
	protected override void removeEventsFromNotificationCenter (){
		base.removeEventsFromNotificationCenter ();

		// Анимировать подсказку
		if(levelItem.ownEventsEnable[TO_ANIMATE] == true){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		}

		// Скрыть подсказку
		if(levelItem.ownEventsEnable[TO_HIDE] == true){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE], hide);
		}

		// Скрыть подсказку
		if(levelItem.ownEventsEnable[TO_HIDE2] == true){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE2], hide);
		}
	}


	private void animate(object sender){
		// Unregisters itself, so a repeated event cannot reveal the hint a second time.
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		isShowed = true;

		if(!isBubble)
		{
			arrow.gameObject.SetActive(true);
		}

		if(isDoubleSpine)
			hand.gameObject.SetActive(true);
		else
			graphics.gameObject.SetActive(true);
	
		if(toFadeInOnShow)
			fadeIn();

		showAnimator.enabled = true;
	}

	/// <summary>
	/// Same reveal as animate, but callable directly. It runs configurate first so the part
	/// references exist, and it leaves the animate callback registered.
	/// </summary>
	public void forcedAnimate()
	{		
		configurate();
		isShowed = true;
		if(!isBubble)
		{
			arrow.gameObject.SetActive(true);
		}

		if(isDoubleSpine)
			hand.gameObject.SetActive(true);
		else
			graphics.gameObject.SetActive(true);

		if(toFadeInOnShow)
			fadeIn();

		showAnimator.enabled = true;
	}

	// Фейдим
	private void fadeIn(){
		PlaySound("i_hint");

		if(!isBubble)
		{
			arrow.loop = false;
			arrow.AnimationName = "appearance";
			arrow.state.End += onAppearanceArrowEnd;
		}	

		if(isDoubleSpine){
			hand.loop = false;
			hand.AnimationName = "appearance";
			hand.state.End += onAppearanceHandEnd;
		} else {
			StartCoroutine("fadeInAnim");
		}
	}
	/// <summary>
	/// When a hand exists, the arrow's end also switches the hand to its loop and removes the
	/// hand's handler, so both loops restart together.
	/// </summary>
	private void onAppearanceArrowEnd(Spine.AnimationState state, int trackIndex)
	{
		arrow.state.End -= onAppearanceArrowEnd;

		arrow.loop = true;
		arrow.AnimationName = "animation";
		arrow.Reset();

		if(isDoubleSpine)
		{
			hand.state.End -= onAppearanceHandEnd;

			hand.loop = true;
			hand.AnimationName = "animation";
			hand.Reset();
		}
	}

	private void onAppearanceHandEnd(Spine.AnimationState state, int trackIndex){
		hand.state.End -= onAppearanceHandEnd;

		hand.loop = true;
		hand.AnimationName = "animation";
		hand.Reset();
	}

	private IEnumerator fadeInAnim(){
		// Alpha rises by 0.02 each frame from 0, so the fade takes 50 frames whatever the frame
		// time. Yielding a float just waits one frame.
		graphics.color = new Color(255, 255, 255, 0);

		while(true){
			graphics.color = new Color(255, 255, 255, graphics.color.a + 0.02f);
			yield return Time.deltaTime;
			if(graphics.color.a >= 1)
				break;
		}
	}


	public void hide(object sender){
		// A hint that was never shown is destroyed without any fade.
		if(isShowed) fadeOut();
		else Destroy(gameObject);
	}

	// Фейдим
	private void fadeOut(){		
		// Stopped by the same name string used to start it, so the two coroutines never change
		// alpha at once.
		StopCoroutine("fadeInAnim");
		
		if(!isBubble)
		{
			// The appearance handlers are removed so an ending appearance cannot restart the loop
			// over Fade.
			arrow.state.End -= onAppearanceArrowEnd;
			arrow.loop = false;
			arrow.AnimationName = "Fade";
		}	

		if(isDoubleSpine){
			hand.state.End -= onAppearanceHandEnd;
			hand.loop = false;
			hand.AnimationName = "Fade";
		} else {
			StartCoroutine("fadeOutAnim");
		}
	}

	private IEnumerator fadeOutAnim(){
		// Starts from full alpha whatever the current value and reaches 0 after 50 frames.
		graphics.color = new Color(255, 255, 255, 1);
		
		while(true){
			graphics.color = new Color(255, 255, 255, graphics.color.a  - 0.02f);
			yield return Time.deltaTime;
			if(graphics.color.a <= 0){
				break;
			}
		}

		// Only the sprite path destroys the hint here.
		Destroy(this.gameObject);

	}


}
