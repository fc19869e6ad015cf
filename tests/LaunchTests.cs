/*
 * Tests the first and second launches and the language choice. Each follow-up is reached by
 * handing Fresh.Restart the name of a method that has no Fact attribute of its own. That method
 * repeats Host.Start and checks what the first start kept: the consent answer or the chosen
 * language.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void First_start_shows_the_consent_window_and_closing_it_loads_the_main_menu()
	{
		if (Fresh.Rerun(this)) return;
		Host.Start();

		Assert.True(GameObject.Find("LoadingController/restrict_data").activeInHierarchy);
		// Until the window is answered, GameInitialObjects stays inactive and no AdManager exists.
		Assert.False(GameObject.Find("LoadingController").transform.Find("GameInitialObjects").gameObject.activeSelf);
		Assert.Null(GameObject.Find("AdManager"));

		Host.Tap("LoadingController/restrict_data/yes_btn");
		Host.RunUntilScene("main_menu");

		Assert.True(SavesManager.getI.restrict_data);
		Assert.Equal(true, IronSource.consent);
		Assert.NotNull(GameObject.Find("AdManager"));
		// All three save files must exist under persistentDataPath after consent.
		foreach (var file in new[] { "saves.xml", "prefs.xml", "costumeXML.xml" })
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, file)), file);
		Fresh.Restart(this, nameof(Second_start_skips_the_window_and_goes_through_the_intro));
	}

	public void Second_start_skips_the_window_and_goes_through_the_intro()
	{
		// Unlike the Fact methods, this one does not check the result of Rerun.
		Fresh.Rerun(this);
		Host.Start();

		Assert.Null(GameObject.Find("LoadingController/restrict_data"));
		Assert.NotNull(GameObject.Find("UI_Intro"));
		Host.RunUntilScene("main_menu");
	}

	[Fact]
	public void A_Russian_device_picks_ru_unless_the_player_chose_a_language()
	{
		if (Fresh.Rerun(this)) return;
		Host.Start(SystemLanguage.Russian);
		Assert.Equal("ru", SavesManager.getI.getCurrentLang());

		// Setting de with true as the second argument must outweigh the Russian device language on
		// the next start.
		SavesManager.getI.setCurrentLang("de", true);
		Fresh.Restart(this, nameof(Chosen_language_stays));
	}

	public void Chosen_language_stays()
	{
		Fresh.Rerun(this);
		Host.Start(SystemLanguage.Russian);
		Assert.Equal("de", SavesManager.getI.getCurrentLang());
	}
}
