/*
 * Checks lives, their restore timer, the free-to-play settings and the ads shown through
 * IronSource and Free2PlayManager, using the settings and counters that SavesManager keeps.
 * LifeTimeGoesBy makes the saved life timer run out by writing its end time into PlayerPrefs. The
 * tests move through levels and menus and then read the lives, the timer flags and the list of ads
 * shown. LifeRestoreTests checks the rewarded video offered from the levels menu.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LivesTests
{
	/// <summary>The device clock moves on: the life timer's saved end comes to now.</summary>
	static void LifeTimeGoesBy()
	{
		// The end time is set one second in the past rather than at now, so that it has already
		// run out at the next check.
		var now = DateTime.Now.AddSeconds(-1);
		PlayerPrefs.SetInt("Timer_y", now.Year); PlayerPrefs.SetInt("Timer_m", now.Month); PlayerPrefs.SetInt("Timer_d", now.Day);
		PlayerPrefs.SetInt("Timer_hh", now.Hour); PlayerPrefs.SetInt("Timer_mm", now.Minute); PlayerPrefs.SetInt("Timer_ss", now.Second);
	}

	[Fact]
	public void A_rewarded_video_starts_the_delay_timer_and_leaves_the_roulette_end_time_as_it_was()
	{
		if (Fresh.Rerun(this)) return;
		// The saved settings are loaded first because the delay checked below is read from
		// F2PSettings.
		SavesManager.getI.F2PSettings = f2pSettings.GetSavedSettings();
		SavesManager.getI.SetStartRouletteTimerData();
		var rouletteEnd = SavesManager.getI.GetStartedRouletteLastTimerData();
		IronSource.SetRewardedVideoReady(true);

		Free2PlayManager.instance.ShowRewardedVideoAd("roulette");

		// The roulette end time must stay as it was: the rewarded video sets only the delay
		// between levels.
		Assert.Equal(rouletteEnd, SavesManager.getI.GetStartedRouletteLastTimerData());
		Assert.True(SavesManager.getI.isDelayTimeDataBetweenLevelsActive);
		// The remaining delay is measured against now, so it falls a little under the full
		// setting; with a delay of 5 it would lie between 4 and 5.
		var delayMinutes = (SavesManager.getI.GetStartedLastDelayTimeDataBetweenLevels() - DateTime.Now).TotalMinutes;
		Assert.InRange(delayMinutes, SavesManager.getI.F2PSettings.delay_between_levels - 1, SavesManager.getI.F2PSettings.delay_between_levels);
	}

	[Fact]
	public void The_cached_settings_win_over_the_bundled_ones_when_the_server_cant_be_reached()
	{
		if (Fresh.Rerun(this)) return;
		// The cached copy is the bundled file with its life count changed from 3 to 5. If the
		// bundled text ever stops containing exactly "life": 3, Replace changes nothing and the
		// assertions below fail.
		var cached = File.ReadAllText(Path.Combine(Engine.ResourcesPath, "free2playJSONsettings.json")).Replace("\"life\": 3", "\"life\": 5");
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "JSONSettings.json"), cached);
		Host.ToMainMenu();
		Assert.Equal(5, SavesManager.getI.F2PSettings.life);
		Assert.Equal(5, SavesManager.getI.getLife());

		// A server reply without a byte order mark is kept and read whole.
		string served = Path.Combine(Application.persistentDataPath, "served.json");
		File.WriteAllText(served, cached.Replace("\"life\": 5", "\"life\": 4"));
		// The object is kept inactive while its fields are filled in, because Unity does not run
		// Awake on a component added to an inactive object until that object is activated.
		var loader = new GameObject("f2pSettings");
		loader.SetActive(false);
		var settings = loader.AddComponent<f2pSettings>();
		settings.UrlToJson = "file://" + served;
		settings.objects = new System.Collections.Generic.List<GameObject>();
		settings.crosspromo = new GameObject("promo");
		loader.SetActive(true);
		Engine.Run(0.1f);
		Assert.Equal(4, SavesManager.getI.F2PSettings.life);
		// The cache file must now match the served file byte for byte.
		Assert.Equal(File.ReadAllText(served), File.ReadAllText(Path.Combine(Application.persistentDataPath, "JSONSettings.json")));
	}

	[Fact]
	public void A_lost_life_starts_the_timer_its_countdown_shows_and_the_lives_come_back_after_life_time()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// Firing bob fails the level, which costs one life out of three and starts the restore
		// timer.
		GameObject.Find("level_container/bob").GetComponent<BobController>().fire();
		Engine.Run(1.5f);
		Assert.Equal(2, SavesManager.getI.getLife());
		Assert.True(SavesManager.getI.isLifeTimerActive);
		Assert.Matches("^(19|20):[0-9][0-9]$", Free2PlayManager.instance.timeTimer);

		GlobalScenesManager.instance.toLevelsMenu(null);
		Host.RunUntilScene("choose_levels");
		var panel = GameObject.Find("life_stats").GetComponent<UI_ChooseLevelLifePanel>();
		// The levels menu panel shows the same count and the same countdown text as
		// Free2PlayManager.
		Assert.Equal("x 2", panel.lifeText.text);
		Assert.Equal(Free2PlayManager.instance.timeTimer, panel.timerText.text);

		LifeTimeGoesBy();
		// Once the timer has run out, the lives come back to 3, the timer stops and the panel
		// shows FULL.
		Engine.Run(1.5f);
		Assert.Equal(3, SavesManager.getI.getLife());
		Assert.False(SavesManager.getI.isLifeTimerActive);
		Assert.Equal("x 3", panel.lifeText.text);
		Assert.Equal("FULL", panel.timerText.text);

		// Starting from 4, spending one life leaves 3, the full count, so no timer is started.
		SavesManager.getI.setLife(4);
		Free2PlayManager.instance.DisposeLive();
		Assert.Equal(3, SavesManager.getI.getLife());
		Assert.False(SavesManager.getI.isLifeTimerActive);
	}

	[Fact]
	public void With_no_life_left_a_failed_level_goes_back_to_the_levels_menu_and_asks_for_a_life()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		// With only one life left, a failed level ends with 0 lives and returns to the levels menu
		// instead of restarting.
		SavesManager.getI.setLife(1);
		GameObject.Find("level_container/bob").GetComponent<BobController>().fire();
		Host.RunUntilScene("choose_levels");
		Engine.Run(1.5f);
		Assert.Equal(0, SavesManager.getI.getLife());
		Assert.True(GameObject.Find("Locked Message Container/LockedMessage(Clone)/locked_need_life").activeSelf);
	}

	[Fact]
	public void Interstitials_come_every_few_levels_and_after_three_deaths_but_never_for_premium()
	{
		if (Fresh.Rerun(this)) return;
		IronSource.SetInterstitialReady(true);
		LevelHost.Start(1, 3);
		var ui = GameObject.Find("level_template/UI").transform;
		// These calls use up all but one step of the interval, so no ad is shown yet; if the
		// interval were 3, two calls would show nothing and the next level change would show the
		// ad.
		for (int i = 0; i < SavesManager.getI.gettInterstitialBetwenLevels() - 1; i++) Free2PlayManager.instance.ShowInterstitialAd();
		Assert.Empty(IronSource.shown);
		NotificationCenter.getI.postNotification("level_completed", null);
		NotificationCenter.getI.postNotification("to_next_level_request", null);
		Engine.Step();
		Assert.Equal(new[] { "interstitial" }, IronSource.shown);
		// Going on from level 3 loads level 4, and the ad shown on the way starts the delay
		// between levels.
		Host.RunUntilScene("ch1_04_Level");
		Assert.True(SavesManager.getI.isDelayTimeDataBetweenLevelsActive);

		Engine.Run(3f);
		// Five lives are enough for three deaths without running out.
		SavesManager.getI.setLife(5);
		for (int death = 0; death < 3; death++)
		{
			GameObject.Find("level_container/bob").GetComponent<BobController>().fire();
			Host.RunUntilScene("preload_scene");
			Host.RunUntilScene("ch1_04_Level");
			Engine.Run(3f);
			// The interstitial is made ready again after each death, so an ad can appear whenever
			// the death count calls for one.
			IronSource.SetInterstitialReady(true);
		}
		// Three deaths add exactly one interstitial to the one shown earlier.
		Assert.Equal(new[] { "interstitial", "interstitial" }, IronSource.shown);

		SavesManager.getI.premiumGame = true;
		// Once premium is set, neither these calls nor the main menu call add to the two ads
		// already shown.
		for (int i = 0; i < 5; i++) Free2PlayManager.instance.ShowInterstitialAd();
		Free2PlayManager.instance.ShowInterstitialAdMainMenu();
		Assert.Equal(2, IronSource.shown.Count);
	}

	[Fact]
	public void Music_pauses_while_an_ad_shows_and_the_main_menu_interstitial_follows_its_setting()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		IronSource.SetInterstitialReady(true);
		Host.Tap("main_menu/playBtn");
		// Before the saved settings are loaded and a level is finished, the play button shows no
		// ad.
		Assert.Empty(IronSource.shown);

		SavesManager.getI.F2PSettings = f2pSettings.GetSavedSettings();
		SavesManager.getI.saveLevelResults(1, 3, 1, false);
		GlobalScenesManager.instance.toMainMenu(null);
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("main_menu");
		var music = GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>();
		// The event list is cleared so that index 0 holds the first event caused by the play tap,
		// which must pause the music.
		music.received.Clear();
		Host.Tap("main_menu/playBtn");
		Assert.Equal(new[] { "interstitial" }, IronSource.shown);
		Assert.Equal("music_pause", music.received[0]);
	}
}

public class LifeRestoreTests
{
	[Fact]
	public void The_levels_menu_restores_the_lives_after_a_rewarded_video()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// With 1 life, the restore button opens the locked message, and its watch button plays the
		// ready rewarded video, which brings the lives back to 3.
		SavesManager.getI.setLife(1);
		Game.getI.currentChapter = 1;
		GlobalScenesManager.instance.toLevelsMenu(null);
		Host.RunUntilScene("choose_levels");
		IronSource.SetRewardedVideoReady(true);
		GameObject.Find("life_stats").GetComponent<UI_ChooseLevelLifePanel>().toRestoreLifeBtn.Tap();
		GameObject.Find("Locked Message Container/LockedMessage(Clone)/locked_need_life/watch_btn").GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		Assert.Equal(3, SavesManager.getI.getLife());
		Assert.Equal("x 3", GameObject.Find("life_stats").GetComponent<UI_ChooseLevelLifePanel>().lifeText.text);
	}
}
