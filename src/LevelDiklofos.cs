/*
 * A lever-operated spray that makes the neighbouring spider cough. Dragging the lever handle
 * vertically starts the toxic cloud and sets spider.isToxic. The cloud holds while the handle
 * keeps moving and ends delayAfterDisable seconds after a loop completes with the handle still.
 * The steps are chained through Spine Complete handlers, each subscribing the next, and releasing
 * the mouse springs the handle back to the top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class LevelDiklofos : LevelObject 
{
	[HideInInspector] public tk2dUIItem movingItem;
	[HideInInspector] public SkeletonAnimation graphix;
	[HideInInspector] public LevelSpider spider;

	/// <summary>
	/// Local Y limits of the handle. It rests at topBorder and can be pulled down to bottomBorder.
	/// </summary>
	private float topBorder			= 1.2f;
	private float bottomBorder		= 0.75f;

	/// <summary>
	/// True from the press until the mouse button is released; Update moves the handle only while
	/// it is set.
	/// </summary>
	private bool isUsingNow;

	private float startClickPositionY;
	private float lastClickPositionY;
	private float movingItemPosBeforeY;

	public float delayAfterDisable = 1.0f;

	private bool isMoving;
	private bool isAnimatedNow;

	private bool willStop;
	//------------------------------------------------------
	public override void configurate()
	{
		base.configurate();

		// находим необходимые компоненты
		movingItem    = transform.Find("moving_item").GetComponent<tk2dUIItem>();
		graphix       = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		// The spider must be a sibling named spider(Clone) under the same parent.
		spider        = transform.parent.Find("spider(Clone)").GetComponent<LevelSpider>(); 

		// назначаем событие
		movingItem.OnDown += onMouseDown;

		changeState("lever_static");
	}

	//------------------------------------------------------
	private void onMouseDown()
	{
		// Stops a spring-back in progress and snaps the handle to the top before the drag begins.
		StopCoroutine("moveToTopPosition");

		movingItem.transform.localPosition = new Vector3(
			movingItem.transform.localPosition.x,
			topBorder,
			movingItem.transform.localPosition.z
		);

		// разрешаем двигать указатель
		isUsingNow                      = true;

		// The mouse Y and handle Y are captured together, so Update can move the handle by the
		// mouse's offset from this point.
		startClickPositionY             = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).y;
		movingItemPosBeforeY            = movingItem.transform.position.y;

		lastClickPositionY              = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).y;
	}

	//--------------------------------------------------------
	private void Update()
	{
		if (isUsingNow)
		{	
			float currentMousePositionY = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).y;

			// Handle Y equals the starting handle Y plus the mouse offset. Pulling the mouse down
			// 0.2 world units moves the handle down 0.2, and checkBorders then clamps it.
			movingItem.transform.position = new Vector3(
				movingItem.transform.position.x,
				movingItemPosBeforeY + currentMousePositionY - startClickPositionY,
				movingItem.transform.position.z
			);

			// если указатель сдвинулся хотя бы немного
			if (Mathf.Abs(currentMousePositionY - lastClickPositionY) > 0)
			{  
				isMoving      = true;

				if (!isAnimatedNow)
				{
					beginAnimate();
				}
			}
			else
			{
				// если указатель стоит смирно
				isMoving      = false;
			}

			lastClickPositionY = currentMousePositionY;
		}

		// если указатель отпущен
		if (isUsingNow && Input.GetMouseButtonUp(0))
		{
			if (isUsingNow)
			{
				StartCoroutine("moveToTopPosition");
			}

			isUsingNow = false;
			isMoving   = false;
		}

		// Runs every frame, including while moveToTopPosition is springing the handle back.
		checkBorders();
	} // end Update

	//-------------------------------------------------------
	private void checkBorders()
	{
		// верхняя граница указателя
		if (movingItem.transform.localPosition.y > topBorder)
		{
			movingItem.transform.localPosition = new Vector3(
				movingItem.transform.localPosition.x,
				topBorder,
				movingItem.transform.localPosition.z
			);
		}

		// нижняя граница указателя
		if (movingItem.transform.localPosition.y < bottomBorder)
		{
			movingItem.transform.localPosition = new Vector3(
				movingItem.transform.localPosition.x,
				bottomBorder,
				movingItem.transform.localPosition.z
			);
		}
	} // end checkBorders

	//------------------------------------------------------
	private void beginAnimate()
	{
		// Cancels any pending end and removes the later-stage handlers, so movement during the
		// finishing phase restarts from the start animation.
		willStop                         = false;
		CancelInvoke("endToxic");
		graphix.state.Complete          -= staticState;
		graphix.state.Complete          -= checkIsMoving;

		isAnimatedNow                    = true;

		// запускаем анимацию формирования облака
		changeState("toxic_cloud_start", false);

		// по окончании вставляем новый анимацию фиксированного состояния
		graphix.state.Complete          += afterBeginingAnimation;

		spider.isToxic                   = true;

		PlaySound("Spider_Coughing");

		// isToxic is set regardless, but the spider's animation changes only when the spider is
		// not locked.
		if (!spider.isLocked)
		{
			spider.setState("sneezes_start", false);
		}
	} // end beginAnimate

	//-------------------------------------------------------
	private void afterBeginingAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= afterBeginingAnimation;
		changeState("toxic_cloud_fixated", true);

		if (!spider.isLocked)
		{
			spider.setState("sneezes_fixated");
		}

		graphix.state.Complete += checkIsMoving;
	}

	//--------------------------------------------------------
	private void checkIsMoving(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Runs on each completed loop of the fixated cloud. A still handle schedules endToxic
		// once, guarded by willStop, and renewed movement cancels it.
		if (!isMoving)
		{
			if (!willStop)
			{
				Invoke("endToxic", delayAfterDisable);
				willStop = true;
			}
		}
		else
		{
			CancelInvoke("endToxic");
			graphix.state.Complete -= staticState;
			willStop  = false;
		}
	}

	//--------------------------------------------------------
	private void endToxic()
	{
		isAnimatedNow = false;

		changeState("toxic_cloud_finish", false);

		if (!spider.isLocked)
		{
			spider.setState("sneezes_finish", false);
		}

		// staticState does not unsubscribe itself; beginAnimate and checkIsMoving remove it.
		graphix.state.Complete += staticState;
	}

	private void staticState(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		changeState("lever_static");

		// Unlike the earlier steps, this sets the spider's static animation without checking
		// isLocked.
		spider.setState("statics");
		spider.isToxic = false;
	}
	
	//--------------------------------------------------------
	private IEnumerator moveToTopPosition()
	{
		Vector3 targetPosition = new Vector3(movingItem.transform.localPosition.x, topBorder, movingItem.transform.localPosition.z);
		while (true)
		{
			// Springs back at 3 units per second, so the trip from bottomBorder 0.75 to topBorder
			// 1.2 takes 0.15 seconds.
			movingItem.transform.localPosition = Vector3.MoveTowards(movingItem.transform.localPosition, targetPosition, Time.deltaTime * 3);

			if (movingItem.transform.localPosition == targetPosition)
			{
				break;
			}

			yield return Time.deltaTime;
		}
	}
	
	//--------------------------------------------------------
	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// Requests for the current animation are ignored unless isHard is set, and flipX is
		// preserved across Reset.
		if (graphix.AnimationName == name_in && !isHard)
		{
			return;
		}

		graphix.gameObject.SetActive(false);

		bool graphixFlip = graphix.skeleton.flipX;

		graphix.loop       			= isLoop_in;
		graphix.AnimationName       = name_in;
		graphix.Reset();

		graphix.skeleton.flipX 		= graphixFlip;

		graphix.gameObject.SetActive(true);
	}
} // end LevelDiklofos
