using UnityEngine;

public class UI_LevelReverseButton : MonoBehaviour
{
	public SkeletonAnimation arrow;

	private bool isFlipped;

	public UI_LevelReverseButton()
	{
	}

	private void Start()
	{
		// Without a "bob" object the arrow starts as not flipped, showing "left".
		if (GameObject.Find("bob") != null)
		{
			this.isFlipped = GameObject.Find("bob").GetComponent<BobController>().isFlipped;
		}
		this.arrow.AnimationName = (this.isFlipped ? "right" : "left");
		this.arrow.Reset();
		base.GetComponent<BaseUIItem>().onPressed_evnt += new System.Action<BaseUIItem>(this.onFlippedButtonClicked);
	}

	private void onFlippedButtonClicked(BaseUIItem sender)
	{
		// Clicks are ignored while the character is missing or blocked.
		if (GameObject.Find("bob") == null || GameObject.Find("bob").GetComponent<BobController>().isBlocked)
		{
			return;
		}
		// Read from the character, not the cached value, so the arrow cannot drift from the real
		// direction.
		this.isFlipped = GameObject.Find("bob").GetComponent<BobController>().isFlipped;
		// Drops any pending completion handler so a fast second click does not leave two
		// subscribed.
		this.arrow.state.End -= new Spine.AnimationState.StartEndDelegate(this.onReverseAnimCompleted);
		this.isFlipped = !this.isFlipped;
		this.playAnim();
	}

	private void playAnim()
	{
		this.arrow.AnimationName = (this.isFlipped ? "click_left_to_right" : "click_right_to_left");
		this.arrow.Reset();
		this.arrow.state.End += new Spine.AnimationState.StartEndDelegate(this.onReverseAnimCompleted);
	}

	private void onReverseAnimCompleted(Spine.AnimationState state, int trackIndex)
	{
		this.arrow.state.End -= new Spine.AnimationState.StartEndDelegate(this.onReverseAnimCompleted);
		// Settles on the static pose for the new direction after the click animation ends.
		this.arrow.AnimationName = (this.isFlipped ? "right" : "left");
		this.arrow.Reset();
	}
}
