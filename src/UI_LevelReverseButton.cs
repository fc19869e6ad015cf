/*
 * Keeps an arrow animation in step with the flip state of the object named bob. Start shows the
 * resting arrow for the current side. Each press plays the click animation toward the other side,
 * then onReverseAnimCompleted sets the matching resting pose. Presses are ignored when bob is
 * missing or blocked.
 */
using UnityEngine;

public class UI_LevelReverseButton : MonoBehaviour
{
	public SkeletonAnimation arrow;

	private bool isFlipped;

	private void Start()
	{
		if (GameObject.Find("bob") != null)
		{
			isFlipped = GameObject.Find("bob").GetComponent<BobController>().isFlipped;
		}
		arrow.AnimationName = (isFlipped ? "right" : "left");
		arrow.Reset();
		GetComponent<BaseUIItem>().onPressed_evnt += onFlippedButtonClicked;
	}

	private void onFlippedButtonClicked(BaseUIItem sender)
	{
		if (GameObject.Find("bob") == null || GameObject.Find("bob").GetComponent<BobController>().isBlocked)
		{
			return;
		}
		isFlipped = GameObject.Find("bob").GetComponent<BobController>().isFlipped;
		// Removing the handler before adding it again in playAnim means repeated presses never
		// leave more than one completion handler attached.
		arrow.state.End -= onReverseAnimCompleted;
		isFlipped = !isFlipped;
		playAnim();
	}

	private void playAnim()
	{
		arrow.AnimationName = (isFlipped ? "click_left_to_right" : "click_right_to_left");
		arrow.Reset();
		arrow.state.End += onReverseAnimCompleted;
	}

	private void onReverseAnimCompleted(Spine.AnimationState state, int trackIndex)
	{
		arrow.state.End -= onReverseAnimCompleted;
		arrow.AnimationName = (isFlipped ? "right" : "left");
		arrow.Reset();
	}
}
