/*
 * Exercises the game's service integrations end to end through a scripted engine: analytics setup
 * driven by the saved privacy flags, achievement counting and reporting, local reminder
 * scheduling, push start-up, cross-promotion and XML loading, routing of sound events, and a few
 * standalone test UI components. Each test returns at once when Fresh.Rerun(this) is true.
 * Otherwise it drives the game with Host, LevelHost and Engine calls and inspects recorded
 * collections such as Social.reported, Notifications.pending, Debug.lines and
 * MasterAudio.receivedEvents. SavesManager.getI and AchievementsManager.instance keep their state
 * from step to step within a test, so the order of steps matters.
 */
using System;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using EasyMobile;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void Google_analytics_anonymizes_and_drops_the_ad_id_exactly_when_the_player_restricted_analytics()
	{
		if (Fresh.Rerun(this)) return;
		// Both values of the flag run in one test. The GameObject is destroyed at the end of each
		// pass, so the second pass builds its analytics components from scratch.
		foreach (bool restricted in new[] { true, false })
		{
			SavesManager.getI.restrict_analytic = restricted;
			var ga = new GameObject("GAv4");
			var v4 = ga.AddComponent<GoogleAnalyticsV4>();
			ga.AddComponent<GoogleAnalytics>();
			// One engine step lets the components start and read the flag. The asserts expect
			// anonymizeIP to equal the flag and enableAdId to be its negation: true gives
			// anonymizing on and the ad id off.
			Engine.Step();

			Assert.Equal(restricted, v4.anonymizeIP);
			Assert.Equal(!restricted, v4.enableAdId);
			UnityEngine.Object.DestroyImmediate(ga);
		}
	}

	[Fact]
	public void Achievement_counters_report_at_their_goal_when_signed_in_and_the_local_file_keeps_the_count()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// Ten increments while signed out reach the goal locally, yet nothing is reported. The
		// count of 10 is kept only in achievements.xml under persistentDataPath, with complete
		// still false.
		for (int i = 0; i < 10; i++) AchievementsManager.instance.CounterToAchievements("Crab_10_Times");
		Assert.Empty(Social.reported);
		Assert.Contains("name=\"Crab_10_Times\" complete=\"false\" validation=\"false\" count=\"10\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "achievements.xml")));

		// After sign-in is allowed and authentication runs, an eleventh increment reports the
		// achievement at 100. After the dictionary is cleared, a further increment reports
		// nothing.
		GameServices.AllowSignIn(true);
		AchievementsManager.instance.Authenticate(true);
		AchievementsManager.instance.CounterToAchievements("Crab_10_Times");
		Assert.Equal(100.0, Social.reported["ACHIEVEMENT_ID_CRAB_10_TIMES"]);
		Social.reported.Clear();
		AchievementsManager.instance.CounterToAchievements("Crab_10_Times");
		Assert.Empty(Social.reported);

		// With all levels opened and the position set to chapter 2, level 25, the level, stars and
		// puzzle checks report each listed id. The chapter 1 level id stays unreported.
		new GameObject("debug").AddComponent<DebugOptions>().OpenAllLevels();
		Game.getI.currentChapter = 2;
		Game.getI.currentLevel = 25;
		AchievementsManager.instance.checkLevelAchievements();
		AchievementsManager.instance.checkStarsAchievements();
		AchievementsManager.instance.checkPuzzleAchievements();
		foreach (var id in new[] { "ACHIEVEMENT_ID_LEVEL_CHAPTER_2", "ACHIEVEMENT_ID_STARS_350", "ACHIEVEMENT_ID_STARS_CHAPTER_4", "ACHIEVEMENT_ID_PUZZLE_CHAPTER_3" })
			Assert.True(Social.reported.ContainsKey(id), id);
		Assert.False(Social.reported.ContainsKey("ACHIEVEMENT_ID_LEVEL_CHAPTER_1"));
	}

	[Fact]
	public void Local_reminders_follow_the_progress_the_language_the_consent_and_the_empty_lives()
	{
		if (Fresh.Rerun(this)) return;
		// Push is restricted and Russian is selected before the menu loads, so the consent flag
		// must come out false and the reminder titles must be in Russian.
		SavesManager.getI.restrict_push = true;
		SavesManager.getI.setCurrentLang("ru", true);
		Host.ToMainMenu();
		Assert.Equal(false, EasyMobile.Notifications.dataPrivacyConsent);
		Assert.Equal(3, EasyMobile.Notifications.pending.Count);
		var reminders = EasyMobile.Notifications.pending.Values.OrderBy(v => v.Key).ToList();
		// Reminder times are rounded to whole days from now. Sorted by fire time, the three
		// reminders must fall at 2, 4 and 7 days.
		Assert.Equal(new[] { 2, 4, 7 }, reminders.Select(r => (int)Math.Round((r.Key - DateTime.Now).TotalDays)).ToArray());
		Assert.Equal("Помочь Улитке Бобу", reminders[0].Value.title);

		// Zero lives with an active life timer add one reminder when the app pauses, taking the
		// count from 3 to 4.
		SavesManager.getI.setLife(0);
		SavesManager.getI.isLifeTimerActive = true;
		SavesManager.getI.SetStartTimerData();
		Engine.Broadcast("OnApplicationPause", true);
		Assert.Equal(4, EasyMobile.Notifications.pending.Count);

		new GameObject("debug").AddComponent<DebugOptions>().OpenAllLevels();
		// After all levels are opened and a level result is saved, a pause leaves exactly one
		// pending reminder.
		SavesManager.getI.saveLevelResults(0, 1, 3, false);
		Engine.Broadcast("OnApplicationPause", true);
		Assert.Single(EasyMobile.Notifications.pending);
	}

	[Fact]
	public void Push_starts_with_the_game_and_an_opened_notification_reaches_its_handler()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Assert.True(OneSignal.initialized);
		// Whether the opened notification reached its handler is checked only through the last
		// debug line, which must name the result type.
		OneSignal.OpenNotification(new OSNotificationOpenedResult { title = "news" });
		Assert.Contains("OSNotificationOpenedResult", Debug.lines.Last());
	}

	[Fact]
	public void Cross_promotion_reads_its_settings_and_finds_a_promo_by_placement_and_the_xml_loads_from_a_file()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		var promo = CrossPromo.Instance;
		Assert.Equal("promo_banner.png", promo.GetPromoSettings("banner").name);
		Assert.Equal(1, promo.GetPromoImage("banner").width);
		Assert.Null(promo.GetPromoSettings("interstitial"));

		// The loader is added while its GameObject is inactive, so the URL is set before
		// activation starts the component. One step then performs the file load.
		string xml = Path.Combine(Application.persistentDataPath, "dynamic.xml");
		File.WriteAllText(xml, "<items><item/></items>");
		var loader = new GameObject("xml");
		loader.SetActive(false);
		loader.AddComponent<DynamicXMLManager>().URL = "file://" + xml;
		loader.SetActive(true);
		Engine.Step();
		// A well-formed file produces no line starting with the error or read prefixes. The
		// truncated XML written next must produce a line starting with read.
		Assert.DoesNotContain(Debug.lines, l => l.StartsWith("[www.error]") || l.StartsWith("read"));
		File.WriteAllText(xml, "<items>");
		var broken = new GameObject("xml2");
		broken.SetActive(false);
		broken.AddComponent<DynamicXMLManager>().URL = "file://" + xml;
		broken.SetActive(true);
		Engine.Step();
		Assert.Contains(Debug.lines, l => l.StartsWith("read"));
	}

	[Fact]
	public void Sounds_reach_the_audio_events_unless_switched_off_and_the_music_follows_the_scene()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		// The playlist controller's EventSounds receives the scene's music name: main_menu here,
		// and chapter_2 after the level starts.
		var music = GameObject.Find("PlaylistController").GetComponent<EventSounds>();
		Assert.Contains("main_menu", music.received);
		SoundsManager.getI().callAction("i_tap");
		Assert.Equal("i_tap", GameObject.Find("EventSounds").GetComponent<EventSounds>().received.Last());
		Assert.NotNull(GameObject.Find("MasterAudio").GetComponent<SoundsManager>());

		// PlaySoundAtTime must send its named sound within half a second of activation.
		var timed = new GameObject("timed");
		timed.SetActive(false);
		timed.AddComponent<PlaySoundAtTime>().namesound = "bell";
		timed.SetActive(true);
		Engine.Run(0.5f);
		Assert.Contains("bell", MasterAudio.receivedEvents);

		LevelHost.Start(2, 5);
		Assert.Contains("chapter_2", music.received);
		Assert.Contains("Start:World2:Level_05", GameAnalyticsSDK.GameAnalytics.events);
		Assert.Contains(UnityEngine.Analytics.Analytics.events, e => e.Key == "level_start:Level_2_05");
		// A LevelObject with EnableSounds false sends nothing from either PlaySound or
		// DelayPlaySound, so the count of received events stays at its earlier value.
		var quiet = LevelHost.Place("quiet\n  + LevelItem\n  + LevelObject\n      EnableSounds = false");
		int before = MasterAudio.receivedEvents.Count;
		quiet.GetComponent<LevelObject>().PlaySound("boom");
		quiet.GetComponent<LevelObject>().DelayPlaySound("boom", 0.1f);
		Engine.Run(0.5f);
		Assert.Equal(before, MasterAudio.receivedEvents.Count);

		// Switching sounds off in the saves also stops SoundsManager actions from reaching the
		// audio events.
		SavesManager.getI.setSounds(false);
		SoundsManager.getI().callAction("i_tap");
		Assert.Equal(before, MasterAudio.receivedEvents.Count);
	}

	[Fact]
	public void The_leftover_test_buttons_run_when_tapped()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		var shopButton = Prefabs.Parse("test_shop\n  + tk2dUIItem\n  + TestScript".Split('\n'), "test");
		var cancel = Prefabs.Parse("test_soomla\n  + tk2dUIItem\n  + TestSoomlaShop".Split('\n'), "test");
		var name = Prefabs.Parse("name\n  + GUIText\n  + guirtr".Split('\n'), "test");
		var debugText = Prefabs.Parse("debug_text\n  + tk2dTextMesh\n  + UI_debug_text".Split('\n'), "test");
		// Toggling each object off and on runs its activation. The step after lets startup finish
		// before the taps and the input.
		foreach (var go in new[] { shopButton, cancel, name, debugText }) { go.SetActive(false); go.SetActive(true); }
		Engine.Step();
		shopButton.GetComponent<tk2dUIItem>().Tap();
		Engine.Run(1f);
		Assert.True(GameObject.Find("Shop").GetComponent<UI_Shop>().isEnabled);
		cancel.GetComponent<tk2dUIItem>().Tap();
		Engine.Step();
		// The input holds an extra x, a backspace and a newline. The expected name Bob shows that
		// the backspace removes the x and the newline submits the name.
		Input.inputString = "Bobx\b\n";
		Engine.Step();
		Assert.Equal("Bob", name.GetComponent<GUIText>().text);
		Assert.Contains("User entered his name: Bob", Debug.lines);
		Assert.Equal("S_P False", debugText.GetComponent<tk2dTextMesh>().text);
	}
}
