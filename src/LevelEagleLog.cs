/*
 * Animates a log creature through three Spine stages and relays two animation events to the level.
 * It starts on a non-looping "worm_static". The "show_worm" notification plays "worm on stage"
 * once and then loops "worm_crawls". The "end_anim_evnt" notification plays "breaks_the_beam" with
 * two delayed sounds. During that animation, Spine events are posted as
 * "physics_button_189_pressed". Stage callbacks are registered in configurate and level-end
 * callbacks elsewhere, and removeEventsFromNotificationCenter removes all of them.
 */
using UnityEngine;
using Spine;

public class LevelEagleLog : LevelObject
{
	private SkeletonAnimation graphix;

	public LevelEagleLog ()
	{
	}

	public override void configurate ()
	{
		base.configurate ();
		graphix = transform.Find ("graphics").GetComponent<SkeletonAnimation> ();
		setState ("worm_static", false);
		NotificationCenter.getI.addCallback ("show_worm", showWormAnim);
		NotificationCenter.getI.addCallback ("end_anim_evnt", showEndAnim);
	}

	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter ();
		NotificationCenter.getI.addCallback ("level_completed", onLevelEnded);
		NotificationCenter.getI.addCallback ("levelFailed", onLevelEnded);
	}

	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter ();
		graphix.state.Event -= graphicsEvent;
		graphix.state.Complete -= loopAnimation;
		NotificationCenter.getI.removeCallback ("show_worm", showWormAnim);
		NotificationCenter.getI.removeCallback ("end_anim_evnt", showEndAnim);
		NotificationCenter.getI.removeCallback ("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback ("levelFailed", onLevelEnded);

	}

	/// <summary>
	/// Runs once, after the intro finishes, and switches to the looping crawl.
	/// </summary>
	private void loopAnimation (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= loopAnimation;
		setState ("worm_crawls");
	}

	private void showWormAnim (Object arg)
	{
		PlaySound ("cater_appears");
		setState ("worm on stage", false);
		graphix.state.Complete += loopAnimation;
	}

	private void showEndAnim (Object arg)
	{
		// The sounds are delayed 1 s and 4 s to line up with the non-looping beam animation.
		DelayPlaySound ("cater_angry", 1f);
		DelayPlaySound ("cater_fights", 4f);
		setState ("breaks_the_beam", false);
		graphix.state.Event += graphicsEvent;
	}

	private void graphicsEvent (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// Both events post the same notification, so it can go out twice during one animation. The
		// handler stays subscribed until "off_button" arrives.
		if (e.Data.Name == "button_is_activated") {
			PlaySound ("tree_breaks");
			NotificationCenter.getI.postNotification ("physics_button_189_pressed", this);
		} else if (e.Data.Name == "off_button") {
			PlaySound ("giant_bird_flap");
			NotificationCenter.getI.postNotification ("physics_button_189_pressed", this);
			graphix.state.Event -= graphicsEvent;
		}
	}

	protected void onLevelEnded (object sender_in)
	{
		// This destroys only this component; its GameObject remains.
		Destroy (this);
	}

	public void setState (string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard)
			return;

		graphix.gameObject.SetActive (false);
		var state = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset ();
		graphix.skeleton.flipX = state;
		graphix.gameObject.SetActive (true);
	}
}
