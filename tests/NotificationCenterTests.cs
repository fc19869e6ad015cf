/*
 * Checks the notification hub: callbacks registered under a name run once each, in registration
 * order, when that name is posted, and callbacks under other names do not run. A removed callback
 * gets nothing, and a callback that removes itself during a post does not stop the others. A name
 * the level lists with a delay reaches its callbacks only after that many seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NotificationCenterTests
{
	[Fact]
	public void A_post_reaches_each_callback_under_its_name_once_and_no_other()
	{
		if (Fresh.Rerun(this)) return;
		var calls = new List<string>();
		var sender = new GameObject("sender");
		NotificationCenter.getI.addCallback("a", s => calls.Add("a1:" + s.name));
		NotificationCenter.getI.addCallback("a", s => calls.Add("a2:" + s.name));
		NotificationCenter.getI.addCallback("b", s => calls.Add("b"));

		NotificationCenter.getI.postNotification("a", sender);

		Assert.Equal(new[] { "a1:sender", "a2:sender" }, calls);
	}

	[Fact]
	public void A_removed_callback_gets_nothing_and_removing_an_unknown_one_is_harmless()
	{
		if (Fresh.Rerun(this)) return;
		int calls = 0;
		NotificationCenter.callback counter = s => calls++;
		// Removing under a name that was never registered must not throw, because any exception
		// here fails the test.
		NotificationCenter.getI.removeCallback("never", counter);
		NotificationCenter.getI.addCallback("e", counter);
		NotificationCenter.getI.removeCallback("e", counter);

		NotificationCenter.getI.postNotification("e", null);

		Assert.Equal(0, calls);
	}

	[Fact]
	public void A_handler_that_removes_itself_during_a_post_does_not_stop_the_others()
	{
		if (Fresh.Rerun(this)) return;
		var calls = new List<string>();
		NotificationCenter.callback once = null;
		// once is declared before its lambda is built, so the lambda captures the variable and can
		// pass itself to removeCallback.
		once = s => { calls.Add("once"); NotificationCenter.getI.removeCallback("e", once); };
		NotificationCenter.getI.addCallback("e", once);
		NotificationCenter.getI.addCallback("e", s => calls.Add("other"));

		NotificationCenter.getI.postNotification("e", null);
		NotificationCenter.getI.postNotification("e", null);

		// The first post runs once and then other; the second post finds only other left.
		Assert.Equal(new[] { "once", "other", "other" }, calls);
	}

	[Fact]
	public void An_event_that_the_level_delays_reaches_its_callbacks_only_after_the_delay()
	{
		if (Fresh.Rerun(this)) return;
		var manager = new GameObject("LevelEventsManager").AddComponent<LevelEventsManager>();
		manager.delayNamesList = new[] { "door_open" };
		manager.delayList = new[] { 1.5f };
		int calls = 0;
		NotificationCenter.getI.addCallback("door_open", s => calls++);

		NotificationCenter.getI.postNotification("door_open", null);
		// 1.4 s falls short of the 1.5 s delay, and the extra 0.2 s passes it at 1.6 s in total.
		Engine.Run(1.4f);
		Assert.Equal(0, calls);
		Engine.Run(0.2f);
		Assert.Equal(1, calls);
		// Once the delayed post has fired, no object named after the delayed event is left in the
		// scene.
		Assert.Null(GameObject.Find("DelayedNotification_door_open"));
	}
}
