/*
 * Runs the main menu. Awake applies the saved or system language, sets the music and sound button
 * sprites in the settings panel, runs the one-time package check for premium, creates a hidden
 * restart layer and unlocks chapters. Start wires every button's OnUp to its handler, picks the
 * holiday variant of the menu animation and dresses Bob in the saved skin. Modal windows
 * (settings, shop) disable both skeletons behind a shared overlay, and the Escape handler reads
 * their state. Leaving the scene, for play or credits, waits for the restart layer's onShowed_evnt
 * before switching.
 */
using System;
using UnityEngine;
using Spine;
using UnityEngine.UI;

public class UI_MainMenu : MonoBehaviour
{
	/// <summary>
	/// Menu skeleton whose AnimationName is picked in Start from the holiday name and replayed from
	/// onAnimEnd.
	/// </summary>
	public SkeletonAnimation anim;

	/// <summary>
	/// Bob's skeleton; checkBobSkin rewrites its head and cover slots, and overlays pause it
	/// together with anim.
	/// </summary>
	public SkeletonAnimation bob;

	public tk2dUIItem playBtn;

	public tk2dSprite overlay;

	public tk2dUIItem settingsBtn;

	public tk2dUIItem leadersBtn;

	public UI_Settings settings;

	public tk2dUIItem warbdobeBtn;

	public tk2dUIItem twitterButton;

	public tk2dUIItem facebookButton;

	public tk2dUIItem vkontakteButton;

	private bool isOverlay;

	[SerializeField]
	public bool is_app_of_day = true;

	/// <summary>
	/// True while the shop window is open; Update then ignores Escape instead of quitting.
	/// </summary>
	private bool isShopShow;

	public tk2dSprite patrick;

	public tk2dSprite easter;

	public tk2dUIItem test_btn;

	public tk2dUIItem promocode_button;

	/// <summary>
	/// Created hidden in Awake and shared by the play and credits transitions, each of which hooks
	/// onShowed_evnt only for one firing.
	/// </summary>
	private RestartLayer restartLayer;

	public tk2dUIItem openlevels_btn;

	private void Awake()
	{
		// Language runs first so later UI is built in the chosen language; the package check only
		// runs while is_app_of_day is set.
		checkLang();
		switchMusicSkin();
		if (is_app_of_day)
		{
			checkAppTurbo();
		}
		hideRestartLayer();
		updateGameState();
	}

	private void updateGameState()
	{
		SavesManager.getI.checkToUnlockNextChapters();
	}

	private void checkLang()
	{
		// Any system language missing from the switch keeps this "en" fallback.
		string lang = "en";
		if (!SavesManager.getI.getLangIsChoosedByUser())
		{
			// All three Chinese variants map to the same "zh-CHS" code.
			switch (Application.systemLanguage.ToString())
			{
			case "Russian":
				lang = "ru";
				break;
			case "Spanish":
				lang = "es";
				break;
			case "German":
				lang = "de";
				break;
			case "French":
				lang = "fr";
				break;
			case "Portuguese":
				lang = "pt-BR";
				break;
			case "Chinese":
				lang = "zh-CHS";
				break;
			case "ChineseSimplified":
				lang = "zh-CHS";
				break;
			case "ChineseTraditional":
				lang = "zh-CHS";
				break;
			case "Italian":
				lang = "it";
				break;
			case "Dutch":
				lang = "nl";
				break;
			case "Polish":
				lang = "pl";
				break;
			case "Swedish":
				lang = "sv";
				break;
			case "Czech":
				lang = "cs";
				break;
			case "Ukrainian":
				lang = "uk";
				break;
			case "SerboCroatian":
				lang = "hr";
				break;
			case "Turkish":
				lang = "tr";
				break;
			case "Slovak":
				lang = "sk";
				break;
			case "Arabic":
				lang = "ar";
				break;
			case "Japanese":
				lang = "ja";
				break;
			case "Lithuanian":
				lang = "lt";
				break;
			case "Hebrew":
				lang = "he";
				break;
			case "Korean":
				lang = "ko-KR";
				break;
			case "Slovenian":
				lang = "sl";
				break;
			}
		}
		else
		{
			lang = SavesManager.getI.getCurrentLang();
		}
		// A failure while saving is swallowed, so ChangeLanguage below still runs. The save is
		// made with isByUser false, even when the value came from the stored choice.
		try
		{
			SavesManager.getI.setCurrentLang(lang, isByUser: false);
		}
		catch
		{
		}
		LanguageManager.Instance.ChangeLanguage(lang);
	}

	private void switchMusicSkin()
	{
		if (!SavesManager.getI.getMusic())
		{
			// Each branch walks settings/inside/<button> by name and sets both the sprite and the
			// UI_Button buttonName to the same on/off base, so renaming any node in that path
			// gives a null reference here.
			transform.Find("settings").transform.Find("inside").transform.Find("music_btn")
				.GetComponent<tk2dSprite>()
				.SetSprite("btn_music_off_up");
			transform.Find("settings").transform.Find("inside").transform.Find("music_btn")
				.GetComponent<UI_Button>()
				.buttonName = "btn_music_off";
		}
		else
		{
			transform.Find("settings").transform.Find("inside").transform.Find("music_btn")
				.GetComponent<tk2dSprite>()
				.SetSprite("btn_music_on_up");
			transform.Find("settings").transform.Find("inside").transform.Find("music_btn")
				.GetComponent<UI_Button>()
				.buttonName = "btn_music_on";
		}
		if (!SavesManager.getI.getSounds())
		{
			transform.Find("settings").transform.Find("inside").transform.Find("sounds_btn")
				.GetComponent<tk2dSprite>()
				.SetSprite("btn_sound_off_up");
			transform.Find("settings").transform.Find("inside").transform.Find("sounds_btn")
				.GetComponent<UI_Button>()
				.buttonName = "btn_sound_off";
		}
		else
		{
			transform.Find("settings").transform.Find("inside").transform.Find("sounds_btn")
				.GetComponent<tk2dSprite>()
				.SetSprite("btn_sound_on_up");
			transform.Find("settings").transform.Find("inside").transform.Find("sounds_btn")
				.GetComponent<UI_Button>()
				.buttonName = "btn_sound_on";
		}
	}

	private void Start()
	{
		print("!!___>>>> " + SavesManager.getI.restrict_data);
		playBtn.OnUp += onPlayButtonPressed;
		settingsBtn.OnUp += showSettings;
		settings.toClose_evnt += hideSettings;
		settings.toCredits_evnt += onCreditsClicked;
		warbdobeBtn.OnUp += onShopBtnClicked;
		leadersBtn.OnUp += showAchievementsUI;
		facebookButton.OnUp += onFBButtonClicked;
		twitterButton.OnUp += onTwitterButtonClicked;
		vkontakteButton.OnUp += onVkontakteButtonClicked;
		promocode_button.OnUp += promocodeButtonClicked;
		if (SavesManager.getI.SecretButton)
		{
			test_btn.gameObject.SetActive(true);
			openlevels_btn.gameObject.SetActive(true);
		}
		// Empty, null or "animation" give the default animation. A holiday name matching no branch
		// leaves AnimationName as set in the scene.
		if (SavesManager.getI.holidayName == string.Empty || SavesManager.getI.holidayName == null || SavesManager.getI.holidayName == "animation")
		{
			anim.AnimationName = "animation";
		}
		else if (SavesManager.getI.holidayName == "patrik")
		{
			anim.AnimationName = "animation_patrick";
			patrick.gameObject.SetActive(true);
		}
		else if (SavesManager.getI.holidayName == "easter")
		{
			anim.AnimationName = "animation_easter";
			easter.gameObject.SetActive(true);
		}
		if (SavesManager.getI.isBatchMessage)
		{
			promocode_button.gameObject.SetActive(false);
		}
		// Hooked on the state once here; onAnimEnd re-hooks after each reset.
		anim.state.Complete += onAnimEnd;
		checkBobSkin();
		Free2PlayManager.instance.InitInterstitialAd();
		Free2PlayManager.instance.InitRewardedVideo();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape closes settings only when neither the language nor the progress submenu is
			// open. With settings closed it quits unless the shop is showing.
			if (settings.isEnabled)
			{
				if (!settings.isLangMenu)
				{
					if (!settings.isProgressMenu)
					{
						hideSettings(settings);
					}
				}
			}
			else if (!isShopShow)
			{
				Application.Quit();
			}
		}
	}

	private void hideRestartLayer()
	{
		restartLayer = RestartLayer.add(isLoading: true, isToShowOnStart_in: false);
	}

	private void onAnimEnd(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Resetting restarts the menu animation from the start, and the handler is added again to
		// anim.state so the next completion repeats this.
		anim.Reset();
		anim.state.Complete += onAnimEnd;
	}

	private void onPlayButtonPressed()
	{
		// The handler unhooks itself once the layer is fully shown, so a later show for credits
		// does not also open the rooms menu.
		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show();
		Free2PlayManager.instance.ShowInterstitialAdMainMenu();
	}

	private void restartLayerShowed(RestartLayer layer_in)
	{
		restartLayer.onShowed_evnt -= restartLayerShowed;
		GlobalScenesManager.instance.toRoomsMenu(this);
	}

	private void showOverlay()
	{
		// Both skeletons stop animating while a window covers the menu; hideOverlay turns them
		// back on.
		anim.enabled = false;
		bob.enabled = false;
		SoundsManager.getI().callAction("i_upper-window-appear");
		UI_Overlay.add();
	}

	private void hideOverlay()
	{
		SoundsManager.getI().callAction("i_upper-window-disappear");
		UI_Overlay.remove();
		anim.enabled = true;
		bob.enabled = true;
	}

	private void showSettings()
	{
		// isEnabled is set before the Animator trigger so Update's Escape check sees the panel as
		// open right away.
		settings.isEnabled = true;
		showOverlay();
		settings.gameObject.SetActive(true);
		settings.GetComponent<Animator>().SetTrigger("show");
		Debug.Log(settings.GetComponent<Animator>());
	}

	private void hideSettings(UI_Settings settings_in)
	{
		settings.isEnabled = false;
		hideOverlay();
		settings.GetComponent<Animator>().SetTrigger("hide");
	}

	private void onFBButtonClicked()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Facebook_Button", "Scene", "MainMenu");
		Application.OpenURL("http://www.studio.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Facebook.php?utm_source=google_play&utm_medium=snail_bob_2_free_gp&utm_term=facebook_button&utm_content=main_menu&utm_campaign=snail_bob_2_1_0_0");
	}

	private void onTwitterButtonClicked()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Twitter_Button", "Scene", "MainMenu");
		Application.OpenURL("http://www.studio.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Twitter.php?utm_source=google_play&utm_medium=snail_bob_2_free_gp&utm_term=twitter_button&utm_content=main_menu&utm_campaign=snail_bob_2_1_0_0");
	}

	private void onVkontakteButtonClicked()
	{
		UnityAnalyticsIntegration.CustomStringEvent("VK_Button", "Scene", "MainMenu");
		Application.OpenURL("http://www.studio.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_VK.php?utm_source=google_play&utm_medium=snail_bob_2_free_gp&utm_term=twitter_button&utm_content=main_menu&utm_campaign=snail_bob_2_1_0_0");
	}

	private void onShopBtnClicked()
	{
		// Set before the shop opens so Escape cannot quit while it is shown. The shop is then
		// looked up by its object name "Shop" to hook the close event.
		isShopShow = true;
		showOverlay();
		UI_Shop.add(true, false, null, string.Empty, false);
		GameObject.Find("Shop").GetComponent<UI_Shop>().toClose_evnt += onShopClosed;
	}

	private void onShopClosed(UI_Shop shop)
	{
		Debug.Log(GameObject.Find("Shop"));
		hideOverlay();
		// The skin may have been changed in the shop, so Bob is dressed again before the flag
		// clears.
		checkBobSkin();
		isShopShow = false;
	}

	private void onCreditsClicked(UI_Settings settings_in)
	{
		// Same one-shot hook pattern as play, but loads the "Credits" scene.
		restartLayer.onShowed_evnt += restartLayerShowedForCredits;
		restartLayer.show();
	}

	private void restartLayerShowedForCredits(RestartLayer layer_in)
	{
		restartLayer.onShowed_evnt -= restartLayerShowedForCredits;
		Application.LoadLevel("Credits");
	}

	public void UpdateBobSkin()
	{
		checkBobSkin();
	}

	private void checkBobSkin()
	{
		// "default" clears the head attachment, and "easy" uses head_easy_1; both use cover_easy.
		// Any other name is appended, so skin "x" gives head_x and cover_x. The slot data is
		// changed, and Reset then rebuilds the skeleton so the new attachments show.
		string currentSkin = SavesManager.getI.getCurrentSkin();

		if (currentSkin == "default")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (currentSkin == "easy")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + currentSkin;
		}
		bob.Reset();
	}

	private void showAchievementsUI()
	{
		// The first press only starts sign-in with a forced retry; the achievements UI opens on a
		// later press once authenticated.
		if (!AchievementsManager.instance.GetAuthenticated())
		{
			AchievementsManager.instance.Authenticate(forceRetry: true);
		}
		else
		{
			AchievementsManager.instance.showAchievementsManager();
		}
	}

	private void checkAppTurbo()
	{
		// Runs only once per save: isAppOfDayMessage is set at the end. The grant shows the locked
		// message, activates premium, logs to both analytics services and makes three consumables
		// available.
		if (isAppTurboUnlockable() && !SavesManager.getI.isAppOfDayMessage)
		{
			UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedAppTurbo, 0, 0);
			GameManagerStore.ActivatePremium();
			UnityAnalyticsIntegration.CustomStringEvent("AppTurbo Unlock", "Scene", "MainMenu");
			GoogleAnalytics.SendEventAnalytics("AppTurbo Unlock", "Main Menu", "Scene");
			SavesManager.getI.setAvailableCosume("king", slice: false);
			SavesManager.getI.setAvailableCosume("batman", slice: false);
			SavesManager.getI.setAvailableCosume("puzzle4", slice: false);
			SavesManager.getI.isAppOfDayMessage = true;
		}
	}

	private bool isAppTurboUnlockable()
	{
		// Lower-cased like each packageName below, so the match ignores case.
		string[] appTurboPackages = new string[3]
		{
			"com.appturbo.appturboCA2015".ToLower(),
			"com.appturbo.appoftheday2015".ToLower(),
			"com.appturbo.appofthenight".ToLower()
		};
		AndroidJavaClass packageManagerClass = new AndroidJavaClass("android.content.pm.PackageManager");
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		int getMetaData = packageManagerClass.GetStatic<int>("GET_META_DATA");
		AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
		// Lists every installed application through the Android package manager, reached from
		// Unity's current activity.
		AndroidJavaObject installedApplications = packageManager.Call<AndroidJavaObject>("getInstalledApplications", getMetaData);
		int applicationCount = installedApplications.Call<int>("size");
		string packageName = null;
		for (int i = 0; i < applicationCount; i++)
		{
			AndroidJavaObject application = installedApplications.Call<AndroidJavaObject>("get", i);
			// A package whose name cannot be read is logged and skipped, so one bad entry does not
			// stop the scan.
			try
			{
				packageName = application.Get<string>("packageName").ToLower();
				foreach (string appTurboPackage in appTurboPackages)
				{
					if (packageName.Equals(appTurboPackage))
					{
						return true;
					}
				}
			}
			catch
			{
				Debug.Log("Skipping package with index: " + i);
			}
		}
		// If no listed package is installed, the result falls back to whether any activity handles
		// a view intent for the listed custom URI; a size above zero returns true.
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		string actionView = intentClass.GetStatic<string>("ACTION_VIEW");
		int newTaskFlag = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
		int matchDefaultOnly = packageManagerClass.GetStatic<int>("MATCH_DEFAULT_ONLY");
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", actionView);
		intent.Call<AndroidJavaObject>("setFlags", newTaskFlag);
		intent.Call<AndroidJavaObject>("setData", uriClass.CallStatic<AndroidJavaObject>("parse", "appturbo://check"));
		AndroidJavaObject appTurboActivities = packageManager.Call<AndroidJavaObject>("queryIntentActivities", intent, matchDefaultOnly);
		return appTurboActivities.Call<int>("size") > 0;
	}

	private void promocodeButtonClicked()
	{
		GameObject.Find("Batch").GetComponent<BatchManager>().EnterPromocode();
	}

	public void ClickAdsTest()
	{
		FindObjectOfType<AdManager>().ShowTest();
	}

	public void ClickTestReward(tk2dUIItem btn)
	{
		// Test toggle: flips the super-premium flag, saves it and shows it on the button label as
		// "S_P True" or "S_P False".
		GameManagerStore.Instance.IsSuper = !GameManagerStore.Instance.IsSuper;
		SavesManager.getI.super_premium = GameManagerStore.Instance.IsSuper;
		btn.transform.Find("label").GetComponent<tk2dTextMesh>().text = "S_P " + GameManagerStore.Instance.IsSuper;
	}

	public void ClickTestInterstitial()
	{
		// Shows the current interstitial and starts loading the next one.
		IronSource.Agent.showInterstitial();
		IronSource.Agent.loadInterstitial();
	}
}
