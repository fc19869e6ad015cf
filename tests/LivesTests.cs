using UnityEngine;
using Xunit;

public class LivesTests
{
	[Fact]
	public void A_rewarded_video_starts_the_delay_timer_and_leaves_the_roulette_end_time_as_it_was()
	{
		if (Fresh.Rerun(this)) return;
		SavesManager.getI.F2PSettings = f2pSettings.GetSavedSettings();
		SavesManager.getI.SetStartRouletteTimerData();
		var rouletteEnd = SavesManager.getI.GetStartedRouletteLastTimerData();
		IronSource.SetRewardedVideoReady(true);

		Free2PlayManager.instance.ShowRewardedVideoAd("roulette");

		Assert.Equal(rouletteEnd, SavesManager.getI.GetStartedRouletteLastTimerData());
		Assert.True(SavesManager.getI.isDelayTimeDataBetweenLevelsActive);
		var delayMinutes = (SavesManager.getI.GetStartedLastDelayTimeDataBetweenLevels() - System.DateTime.Now).TotalMinutes;
		Assert.InRange(delayMinutes, SavesManager.getI.F2PSettings.delay_between_levels - 1, SavesManager.getI.F2PSettings.delay_between_levels);
	}
}
