/*
 * A collectable star that, once tapped while active and visible, plays a pickup animation, flies
 * to the level's star counter and then destroys itself. The steps are chained through Spine
 * completion callbacks: pressed starts collectedAnimation, whose Complete handler starts the
 * moveToUI coroutine, which in turn hooks destroyStar onto the fade animation. Two own events
 * registered with the NotificationCenter switch the star between active and inactive, and
 * showHiddenStar reveals a star that began invisible. Along the way the star posts touched, taken
 * and arrived-at-UI notifications.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class LevelCollectableStar : LevelObject 
{
	/// <summary>
	/// Indices into levelItem.sendEvents and sendEventsEnable for the notifications this star
	/// posts.
	/// </summary>
	public const int EVENT_STAR_IS_TOUCHED			= 0;
	public const int EVENT_STAR_IS_COMES_TO_UI		= 1;
	public const int EVENT_STAR_TAKEN				= 2;

	/// <summary>
	/// Indices into levelItem.ownEvents and ownEventsEnable for the notifications this star listens
	/// to. They reuse the values 0 and 1 but index a different array.
	/// </summary>
	public const int EVENT_TO_ACTIVE				= 0;
	public const int EVENT_TO_UNACTIVE				= 1;

	/// <summary>
	/// An invisible star is deactivated in configurate and ignores presses until toActive or
	/// showHiddenStar clears this flag.
	/// </summary>
	public bool isInvisible								= false;
	/// <summary>
	/// Degrees added to the star's Z rotation at the moment it is collected.
	/// </summary>
	public int angle;
	
	private SkeletonAnimation anims;

	/// <summary>
	/// Guards pressed against a second collection and is copied into the BoxCollider's enabled
	/// state.
	/// </summary>
	public bool isActive = true;
	/// <summary>
	/// Set once the pickup animation completes and the flight to the UI begins.
	/// </summary>
	public bool isCheck = false;

	//----------------------------------------------------------------
	public override void configurate()
	{
		base.configurate();

		anims       = transform.Find("anims").GetComponent<SkeletonAnimation>();

		// The collider follows the serialized isActive value, so a star placed as inactive cannot
		// be hit until toActive runs.
		GetComponent<BoxCollider>().enabled = isActive;
		GetComponent<tk2dUIItem>().OnDown += pressed;

		// Если звезда невидима
		if (isInvisible) {
			gameObject.SetActive(false);
		}
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();

		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		}

		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
		}
	}
	
	//---------------------------------------------------------------
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();

		// Returns early when levelItem is null, so the event lookups below are never reached
		// without it.
		if (levelItem == null) {
			return;
		}

		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		}

		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
		}
	}

	//----------------------------------------------------------------
	private void pressed()
	{	
		if (!isActive) {
			return;
		}

		if (isInvisible) {
			return;
		}
		
		// Cleared before the animation starts, so a repeated OnDown during the animation is
		// rejected by the first check.
		isActive = false;
		collectedAnimation();

        if (levelItem.sendEventsEnable[EVENT_STAR_IS_TOUCHED])
        {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_STAR_IS_TOUCHED], this);
        }

		// The pickup sound depends on how many stars the UI counter already holds: 0 plays the
		// first sound, 1 the second, 2 the third, and any other count plays nothing.
		GameObject levelStars = GameObject.Find("level_stars");
		if (levelStars.GetComponent<UI_LevelStars>().numOfFoundedStars == 0)
			PlaySound("Star1_Take");
		else if (levelStars.GetComponent<UI_LevelStars>().numOfFoundedStars == 1)
			PlaySound("Star2_Take");
		else if (levelStars.GetComponent<UI_LevelStars>().numOfFoundedStars == 2)
			PlaySound("Star3_Take");

	} // end pressed

	//----------------------------------------------------------------
	private void toActive(Object sender_in)
	{
		isActive        = true;
		// Reactivating the GameObject also undoes the deactivation that configurate applies to
		// invisible stars.
		gameObject.SetActive(true);

		isInvisible		= false;

		GetComponent<BoxCollider>().enabled = isActive;
	}

	//----------------------------------------------------------------
	private void toUnactive(Object sender_in)
	{
		// Only the flag and the collider are turned off; the star stays visible.
		isActive    = false;

		GetComponent<BoxCollider>().enabled = isActive;
	}

	//---------------------------------------------------------------
	private void collectedAnimation()
	{
		// поворачиваем
		transform.Rotate(new Vector3(0f, 0f, angle));

		if (transform.Find("show_hidden_star_anim(Clone)")) {
			transform.Find("show_hidden_star_anim(Clone)").gameObject.SetActive(false);
		}
				
		// Shifts the star 5 units along negative Z and hides the static sprite, so only the Spine
		// animation is shown.
		transform.position += new Vector3(0f, 0f, -5f);
		transform.Find("graphics").gameObject.SetActive(false);

		// отображаем анимацию
		anims.gameObject.SetActive(true);
		// The first completion of the pickup animation calls starTakeAnimIsEnded, which
		// unsubscribes itself.
		anims.state.Complete += starTakeAnimIsEnded;
	}

	//--------------------------------------------------------------
	private void starTakeAnimIsEnded(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribed first so that later completions of the looping flight animation do not
		// restart moveToUI.
		anims.state.Complete -= starTakeAnimIsEnded;

		// переходим к анимации перемещения до верхнего левого угла
		anims.loop   = true;
		anims.AnimationName = "flight";

		isCheck = true;

		// перемещаем до пользовательского интерфеса
		StartCoroutine("moveToUI");
	}

	/// <summary>
	/// Flies the star to a slot beside the UI counter at 15 units per second, spinning it 20
	/// degrees each frame, and then starts the fade animation.
	/// </summary>
	private IEnumerator moveToUI()
	{
		if (levelItem.sendEventsEnable[EVENT_STAR_TAKEN])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_STAR_TAKEN], this);
		}

		GameObject uiLevelStars = GameObject.Find("level_stars");

		// Z is set 5 units below the counter's Z and reused as the target's Z, so only X and Y
		// change during the flight.
		transform.position 	= new Vector3(transform.position.x, transform.position.y, uiLevelStars.transform.position.z - 5f);

		// The slot moves 0.3 to the right for each star already found. With 2 found, it sits 1.15
		// + 0.6 = 1.75 right of the counter and 0.3 below it.
		Vector3 targetPoint = new 
			Vector3(
					uiLevelStars.transform.position.x + 
						1.15f + 
						0.3f * 
						uiLevelStars
							.GetComponent<UI_LevelStars>()
							.numOfFoundedStars, 
					uiLevelStars.transform.position.y - 
					0.3f, 
					transform.position.z);

		while(true)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, 
				15 * Time.deltaTime);
			transform.Rotate(new Vector3(0f, 0f, 20f));
			yield return Time.deltaTime;

			// MoveTowards lands exactly on the target once the remaining distance fits in one
			// frame's step, so this equality check does end the loop.
			if (transform.position == 
				targetPoint)
			{
				break;
			}
		}
		
		// Posted without checking sendEventsEnable, unlike the other send events.
		NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_STAR_IS_COMES_TO_UI], this);

		// переходим к анимации исчезновения звезды
		anims.loop   = false;
		anims.AnimationName = "fade_in_place";
		// destroyStar runs when the fade animation completes.
		anims.state.Complete += destroyStar;
	}

	//--------------------------------------------------------------
	private void destroyStar(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		anims.state.Complete -= destroyStar;
		Destroy(gameObject);
	}

	//---------------------------------------------------------------
	public void showHiddenStar()
	{
		// Spawns the reveal effect as a child of the anims object's parent, placed 3 units along
		// negative Z in that parent's local space.
		GameObject showHiddenStarAnim = Instantiate(Resources.Load("prefabs/UI/show_hidden_star_anim"), Vector3.zero, Quaternion.identity) as GameObject;
		showHiddenStarAnim.transform.parent = anims.gameObject.transform.parent.transform;

		// The parent's world position is captured before the star is reactivated and moved below.
		Vector3 pos = anims.gameObject.transform.parent.transform.position;

		showHiddenStarAnim.transform.localPosition = new Vector3(0.0f, 0.0f, -3.0f);

		// Clears isInvisible, reactivates the object and re-enables the collider, so the revealed
		// star can be collected.
		toActive(this);
		transform.Find("graphics").gameObject.SetActive(false);

		// Keeps the captured X and Y and places Z 85 units beyond the tk2d camera.
		transform.position	= new Vector3(pos.x, pos.y, tk2dCamera.Instance.transform.position.z + 85.0f);
		SkeletonAnimation showHiddenStarAnimSpin = showHiddenStarAnim.GetComponent<SkeletonAnimation>();
		showHiddenStarAnimSpin.state.Complete += State_Complete;

	} // end showHiddenStar

	/// <summary>
	/// When the reveal effect's animation completes, this switches its track 0 to the looping
	/// on_the_stage animation.
	/// </summary>
	private void State_Complete (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		state.SetAnimation(0, "on_the_stage", true);
	}
} // end LevelCollectableStar
