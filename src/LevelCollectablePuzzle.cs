/*
 * A tappable puzzle piece. Tapped while active, it deactivates, posts its touched event and plays
 * its pick-up animation. It then flies to a fixed offset from the level_stars object, posting
 * taken when the flight starts and a third event on arrival. Finally it fades out and destroys
 * itself. Two notification slots toggle isActive together with the BoxCollider that receives taps.
 * showHiddenPuzzle reveals the piece with a spawned child animation and makes it tappable.
 */
using System.Collections;
using UnityEngine;

public class LevelCollectablePuzzle : LevelObject
{
	/// <summary>
	/// These indexes point into levelItem.sendEvents. The own-event constants below index
	/// ownEvents, a separate array, so both sets start at 0.
	/// </summary>
	public const int EVENT_PUZZLE_IS_TOUCHED = 0;

	public const int EVENT_PUZZLE_IS_COMES_TO_UI = 1;

	public const int EVENT_PUZZLE_TAKEN = 2;

	public const int EVENT_TO_ACTIVE = 0;

	public const int EVENT_TO_UNACTIVE = 1;

	public int angle;

	private SkeletonAnimation anims;

	public bool isActive = true;

	public override void configurate()
	{
		base.configurate();
		anims = transform.Find("anims").GetComponent<SkeletonAnimation>();
		// The BoxCollider is the tap target, so it is enabled only while the piece is active.
		GetComponent<BoxCollider>().enabled = isActive;
		GetComponent<tk2dUIItem>().OnDown += pressed;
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

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		// Removal checks the same enable flags as registration.
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
		}
	}

	private void pressed()
	{
		if (isActive)
		{
			// isActive is cleared first, so a second tap during the animation is ignored.
			isActive = false;
			collectedAnimation();
			PlaySound("puzzle_find");
			if (levelItem.sendEventsEnable[EVENT_PUZZLE_IS_TOUCHED])
			{
				NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_PUZZLE_IS_TOUCHED], this);
			}
		}
	}

	private void toActive(Object sender_in)
	{
		isActive = true;
		GetComponent<BoxCollider>().enabled = isActive;
	}

	private void toUnactive(Object sender_in)
	{
		isActive = false;
		GetComponent<BoxCollider>().enabled = isActive;
	}

	private void collectedAnimation()
	{
		transform.Rotate(new Vector3(0f, 0f, angle));
		// This is the child that showHiddenPuzzle spawns; it is hidden here so only the pick-up
		// animation shows.
		if (transform.Find("show_hidden_puzzle_anim(Clone)"))
		{
			transform.Find("show_hidden_puzzle_anim(Clone)").gameObject.SetActive(false);
		}
		transform.position += new Vector3(0f, 0f, -5f);
		transform.Find("graphics").gameObject.SetActive(false);
		anims.gameObject.SetActive(true);
		// anims plays its default animation. On the first completion the handler switches it to
		// looping flight and starts moveToUI.
		anims.state.Complete += puzzleTakeAnimIsEnded;
	}

	private void puzzleTakeAnimIsEnded(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		anims.state.Complete -= puzzleTakeAnimIsEnded;
		anims.loop = true;
		anims.AnimationName = "flight";
		StartCoroutine("moveToUI");
	}

	private IEnumerator moveToUI()
	{
		if (levelItem.sendEventsEnable[EVENT_PUZZLE_TAKEN])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_PUZZLE_TAKEN], this);
		}
		GameObject uiLevelStars = GameObject.Find("level_stars");
		// The piece is placed 5 units below the UI stars in z. The target reuses this z, so the
		// flight only moves in x and y.
		transform.position = new Vector3(transform.position.x, transform.position.y, uiLevelStars.transform.position.z - 5f);
		Vector3 targetPoint = new Vector3(uiLevelStars.transform.position.x + 2.42f, uiLevelStars.transform.position.y - 0.4f, transform.position.z);
		while (true)
		{
			// The piece moves at 15 units per second, so a piece 30 units away arrives in about 2
			// seconds.
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, 15f * Time.deltaTime);
			transform.Rotate(new Vector3(0f, 0f, 360f));
			yield return Time.deltaTime;
			if (transform.position == targetPoint)
			{
				break;
			}
		}
		// Sent without checking sendEventsEnable[EVENT_PUZZLE_IS_COMES_TO_UI], unlike the other send events.
		NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_PUZZLE_IS_COMES_TO_UI], this);
		anims.loop = false;
		anims.AnimationName = "fade_in_place";
		anims.state.Complete += destroyPuzzle;
	}

	public void showHiddenPuzzle()
	{
		GameObject hiddenPuzzleAnim = Instantiate(Resources.Load("prefabs/UI/show_hidden_puzzle_anim"), Vector3.zero, Quaternion.identity) as GameObject;
		// anims' parent is this object, so the reveal animation becomes a child of the puzzle, 3
		// units below it in local z.
		hiddenPuzzleAnim.transform.parent = anims.gameObject.transform.parent.transform;
		// This position is captured before the piece's z is changed below.
		Vector3 position = anims.gameObject.transform.parent.transform.position;
		hiddenPuzzleAnim.transform.localPosition = new Vector3(0f, 0f, -3f);
		// Revealing makes the piece tappable and hides its static graphic.
		toActive(this);
		transform.Find("graphics").gameObject.SetActive(false);
		// The piece's z is set 85 beyond the camera's z, keeping x and y.
		transform.position = new Vector3(position.x, position.y, tk2dCamera.Instance.transform.position.z + 85f);
		hiddenPuzzleAnim.GetComponent<SkeletonAnimation>().state.Complete += State_Complete;
	}

	private void State_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// After the reveal completes, track 0 loops on_the_stage.
		state.SetAnimation(0, "on_the_stage", true);
	}

	private void destroyPuzzle(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// The handler unsubscribes before the object is destroyed at the end of the fade.
		anims.state.Complete -= destroyPuzzle;
		Destroy(gameObject);
	}
}
