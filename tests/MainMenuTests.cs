/*
 * Checks the main menu buttons and the data consent window shown at start. Menu finds the main
 * menu component again on each use, so it always reads the current scene.
 */
using UnityEngine;
using Xunit;

public class MainMenuTests
{
	static UI_MainMenu Menu { get { return GameObject.Find("main_menu").GetComponent<UI_MainMenu>(); } }

	[Fact]
	public void Leaders_signs_in_and_shows_the_achievements_only_when_signed_in()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Menu.leadersBtn.Tap();
		// When sign-in is not allowed, the leaders button changes the attempt counter and shows no
		// achievements.
		Assert.Equal(2, SavesManager.getI.login_atempt);
		Assert.Equal(0, EasyMobile.GameServices.achievementsUIShown);

		EasyMobile.GameServices.AllowSignIn(true);
		// Once sign-in is allowed, this tap only signs in; the achievements screen opens on the
		// next tap.
		Menu.leadersBtn.Tap();
		Assert.Equal(1, SavesManager.getI.login_atempt);
		Menu.leadersBtn.Tap();
		Assert.Equal(1, EasyMobile.GameServices.achievementsUIShown);
	}

	[Fact]
	public void The_menu_buttons_open_links_and_the_wardrobe_and_Escape_quits()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Menu.facebookButton.Tap();
		Menu.twitterButton.Tap();
		Assert.Equal(2, Application.openedURLs.Count);
		// The test button stays hidden until dev mode is unlocked from the credits.
		Assert.False(Menu.test_btn.gameObject.activeSelf);

		Menu.warbdobeBtn.Tap();
		Engine.Run(1f);
		Assert.True(GameObject.Find("Shop").GetComponent<UI_Shop>().isEnabled);
		Assert.NotNull(GameObject.Find("overlay"));
		// With the shop open, Escape does not ask the app to quit.
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.False(Application.quitRequested);

		GameObject.Find("Shop").GetComponent<UI_Shop>().closeButton.Tap();
		Engine.Run(1f);
		// Once the shop is closed, Escape asks to quit.
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void The_menu_hides_the_promocode_offer_past_its_date_and_clears_a_past_holiday_and_grants_no_app_of_the_day()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		Assert.False(SavesManager.getI.premiumGame);
		Assert.False(SavesManager.getI.isAppOfDayMessage);
		// The promocode button is hidden because its offer date has passed.
		Assert.False(Menu.promocode_button.gameObject.activeSelf);
		SavesManager.getI.isHoliday = true;
		SavesManager.getI.holidayName = "patrik";
		// A reload through the preload scene clears a holiday whose date has passed, and the menu
		// goes back to its default animation.
		GlobalScenesManager.instance.toMainMenu(null);
		Host.RunUntilScene("preload_scene");
		Host.RunUntilScene("main_menu");
		Assert.False(SavesManager.getI.isHoliday);
		Assert.Equal("animation", Menu.anim.AnimationName);
	}

	[Fact]
	public void The_consent_window_stores_each_choice_and_opens_its_links()
	{
		if (Fresh.Rerun(this)) return;
		Host.Start();
		var window = GameObject.Find("LoadingController/restrict_data").GetComponent<UI_RestrtictData>();
		// "V" marks an option as on and an empty text marks it as off; the ads option starts on.
		Assert.Equal("V", window.text_ads_opt.text);
		Assert.False(window.settings_panel.activeSelf);
		window.settings_btn.Tap();
		Assert.True(window.settings_panel.activeSelf);
		Host.Tap("LoadingController/restrict_data/settings_panel/ads_btn");
		Host.Tap("LoadingController/restrict_data/settings_panel/push_btn");
		Host.Tap("LoadingController/restrict_data/settings_panel/analytic_btn");
		// Analytics is tapped twice, so it ends on again, while ads and push are tapped once and
		// end off.
		Host.Tap("LoadingController/restrict_data/settings_panel/analytic_btn");
		Assert.Equal("", window.text_ads_opt.text);
		Assert.Equal("V", window.text_analit_opt.text);
		window.privacy_btn.Tap();
		window.term2_btn.Tap();
		Assert.Equal(new[] { "https://example.invalid/privacy", "https://example.invalid/terms" }, Application.openedURLs);
		window.save_btn.Tap();
		Assert.True(window.message_panel.activeSelf);
		// The choices are stored only after save and then yes, and they are passed on as no
		// consent to the ad and notification SDKs.
		Host.Tap("LoadingController/restrict_data/yes_btn");
		Host.RunUntilScene("main_menu");
		Assert.True(SavesManager.getI.restrict_ads);
		Assert.True(SavesManager.getI.restrict_push);
		Assert.False(SavesManager.getI.restrict_analytic);
		Assert.Equal(false, IronSource.consent);
		Assert.Equal(false, EasyMobile.Notifications.dataPrivacyConsent);
	}
}
