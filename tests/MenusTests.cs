/*
 * Checks the settings, the language menu, the progress reset and the credits from the main menu.
 * Prefs reads prefs.xml fresh on each access, so the assertions see what has been saved so far.
 * Two tests end with Fresh.Restart, naming a method without [Fact] that checks the saved state
 * after a new start.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenusTests
{
	static UI_MainMenu Menu { get { return GameObject.Find("main_menu").GetComponent<UI_MainMenu>(); } }
	static Transform Settings { get { return GameObject.Find("main_menu/settings").transform; } }
	static string Prefs { get { return File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.xml")); } }

	[Fact]
	public void Settings_switch_music_and_sounds_save_them_and_show_them_again_on_the_next_start()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Menu.settingsBtn.Tap();
		Assert.Contains("show", Settings.GetComponent<Animator>().triggers);
		var music = GameObject.Find("PlaylistController").GetComponent<DarkTonic.MasterAudio.EventSounds>();

		Host.Tap("main_menu/settings/inside/music_btn");
		Host.Tap("main_menu/settings/inside/sounds_btn");
		// Each switch is written to the preferences file right away, and turning music off sends
		// music_pause.
		Assert.Contains("<music>False</music>", Prefs);
		Assert.Contains("<sounds>False</sounds>", Prefs);
		Assert.Contains("music_pause", music.received);
		// With sounds off, a tap sound must raise no MasterAudio event, so the event count is
		// taken before the call and compared after it.
		int events = DarkTonic.MasterAudio.MasterAudio.receivedEvents.Count;
		SoundsManager.getI().callAction("i_tap");
		Assert.Equal(events, DarkTonic.MasterAudio.MasterAudio.receivedEvents.Count);

		Menu.settings.privacypolicyButton.Tap();
		Assert.Single(Application.openedURLs);
		// The named method runs after the restart and expects both buttons to show their off
		// state.
		Fresh.Restart(this, nameof(Music_and_sounds_stay_off));
	}

	public void Music_and_sounds_stay_off()
	{
		// The return value is ignored here, because this method is reached only through Restart.
		Fresh.Rerun(this);
		Host.ToMainMenu();
		Assert.Equal("btn_music_off", GameObject.Find("main_menu/settings/inside/music_btn").GetComponent<UI_Button>().buttonName);
		Assert.Equal("btn_sound_off", GameObject.Find("main_menu/settings/inside/sounds_btn").GetComponent<UI_Button>().buttonName);
	}

	[Fact]
	public void Picking_a_language_saves_it_switches_the_texts_and_stays_after_a_restart()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Assert.Equal("Play", GameObject.Find("main_menu/play_label").GetComponent<tk2dTextMesh>().text);
		// This button stays hidden while the language is English and appears for Russian.
		Assert.False(GameObject.Find("main_menu").transform.Find("vkontakteButton").gameObject.activeSelf);
		Menu.settingsBtn.Tap();
		Host.Tap("main_menu/settings/lang_btn");
		Host.Tap("main_menu/settings/lang_menu/langs/ru");

		Assert.Contains("<lang>ru</lang>", Prefs);
		Assert.Contains("<lang_is_choosed>True</lang_is_choosed>", Prefs);
		Assert.Equal("ru", LanguageManager.Instance.language);
		Assert.Equal("Играть", GameObject.Find("main_menu/play_label").GetComponent<tk2dTextMesh>().text);
		Assert.True(GameObject.Find("main_menu/title").transform.Find("ru").gameObject.activeSelf);
		Assert.False(GameObject.Find("main_menu/title").transform.Find("en").gameObject.activeSelf);
		Assert.True(GameObject.Find("main_menu").transform.Find("vkontakteButton").gameObject.activeSelf);
		Assert.True(GameObject.Find("main_menu/settings/lang_menu/langs/ru/selected").activeSelf);

		var cycler = new GameObject("cycler");
		cycler.AddComponent<tk2dUIItem>();
		cycler.AddComponent<BaseUIButton>();
		// One step lets the new button start before it is tapped.
		Engine.Step();
		cycler.GetComponent<tk2dUIItem>().Tap();
		var available = LanguageManager.Instance.AvailableLanguages;
		// The tap moves to the next available language, wrapping with modulo: if "ru" is last in
		// the list, the next language is at index 0.
		Assert.Equal(available[(available.IndexOf("ru") + 1) % available.Count], LanguageManager.Instance.language);
		// After the restart the language is expected to be "ru", so the change made by the cycler
		// is not what gets loaded.
		Fresh.Restart(this, nameof(Russian_stays));
	}

	public void Russian_stays()
	{
		Fresh.Rerun(this);
		Host.ToMainMenu();
		Assert.Equal("ru", LanguageManager.Instance.language);
		Assert.Equal("Играть", GameObject.Find("main_menu/play_label").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void Resetting_the_progress_asks_first_and_then_keeps_only_the_preferences_and_outfits()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		SavesManager.getI.saveLevelResults(1, 1, 3, false);
		SavesManager.getI.setCurrentSkin("easy");
		// Spending a life before the reset gives the reset a running timer and less than full
		// lives to restore.
		Free2PlayManager.instance.DisposeLive();
		Menu.settingsBtn.Tap();
		Menu.settings.progressButton.Tap();
		Engine.Step();
		var progress = Menu.settings.progressMenu;
		// The yes button does not respond before the reset has opened the confirmation.
		Assert.False(progress.yes_btn.Tap());

		progress.resetBtn.Tap();
		Assert.True(progress.sureMenu.activeSelf);
		progress.no_btn.Tap();
		Assert.False(progress.sureMenu.activeSelf);
		// No keeps all progress, so the 3 saved stars are still there.
		Assert.Equal(3, SavesManager.getI.getNumOfCollectedStars());

		progress.resetBtn.Tap();
		progress.yes_btn.Tap();
		// Yes clears the stars and resets the lives to full without a timer, but keeps the skin
		// and the sound preference.
		Assert.Equal(0, SavesManager.getI.getNumOfCollectedStars());
		Assert.Equal(3, SavesManager.getI.getLife());
		Assert.False(SavesManager.getI.isLifeTimerActive);
		Assert.Equal("easy", SavesManager.getI.getCurrentSkin());
		Assert.Contains("<sounds>True</sounds>", Prefs);

		progress.cloudBtn.Tap();
		// The cloud button switches its label to the on state.
		Assert.Equal("Cloud: On", progress.cloudBtn.transform.Find("TextMesh").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void The_credits_open_their_panels_the_letters_in_order_unlock_dev_mode_and_back_goes_to_the_menu()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Menu.settingsBtn.Tap();
		Menu.settings.creditsButton.Tap();
		Host.RunUntilScene("Credits");
		var credits = GameObject.Find("Credits").GetComponent<UI_Credits>();

		credits.testersBtn.Tap();
		Engine.Step();
		Assert.True(credits.testers.gameObject.activeSelf);
		credits.testers.closeButton.Tap();
		Assert.Contains("hide", credits.testers.GetComponent<Animator>().triggers);

		credits.localizatorsBtn.Tap();
		Engine.Step();
		// The letters tapped out of order do not unlock dev mode; the same letters in a, b, c, d,
		// e order do.
		foreach (var letter in "abced") Host.Tap("Credits/localizators/" + letter);
		Assert.False(SavesManager.getI.SecretButton);
		foreach (var letter in "abcde") Host.Tap("Credits/localizators/" + letter);
		Assert.True(SavesManager.getI.SecretButton);
		Assert.True(credits.localizators.devmode.activeSelf);

		credits.backButton.Tap();
		Host.RunUntilScene("main_menu");
		// Once dev mode is on, the main menu shows its test button, and the open-levels button
		// fills the stars and opens chapters 0 to 4 down to level 30 of chapter 4.
		Assert.True(Menu.test_btn.gameObject.activeSelf);
		Menu.openlevels_btn.Tap();
		Assert.Equal(360, SavesManager.getI.getNumOfCollectedStars());
		for (int chapter = 0; chapter <= 4; chapter++) Assert.True(SavesManager.getI.getAvailableChapter(chapter));
		Assert.True(SavesManager.getI.getAvailableLevel(4, 30));
	}
}
