/*
 * Drives a settings panel: Start wires each button's OnUp and each submenu's toClose_evnt to
 * handlers, then syncs the language icon and the music and sound button names from saved state.
 * Opening the language or progress submenu activates it, hides the other and fires the "to_left"
 * animator trigger. Closing fires "to_right", refreshes the language icon and clears the matching
 * flag, which Update reads so Escape closes whichever submenu is open. The music and sound toggles
 * read the saved flag, invert it, update the button visuals and save it back. Close and credits
 * are reported to listeners through events.
 */
using UnityEngine;
using System;

public class UI_Settings : MonoBehaviour
{
    public tk2dUIItem closeButton;
    public tk2dUIItem langButton;
    public tk2dUIItem progressButton;
    public tk2dUIItem musicButton;
    public tk2dUIItem soundsButton;
    public tk2dUIItem creditsButton;
    public tk2dUIItem privacypolicyButton;

    public UI_LangMenu langMenu;
    public UI_GameProgressMenu progressMenu;

    [HideInInspector]
    public bool isLangMenu = false;

    [HideInInspector]
    public bool isProgressMenu = false;

    [HideInInspector]
    public bool isEnabled;

    
    /// <summary>
    /// Raised only when isEnabled is true, and listeners receive this panel.
    /// </summary>
    public event Action<UI_Settings> toClose_evnt;
    public event Action<UI_Settings> toLangMenu_evnt;
    public event Action<UI_Settings> toCredits_evnt;

    // Use this for initialization
    void Start()
    {
        closeButton.OnUp += close;
        langButton.OnUp += showLangMenu;
        progressButton.OnUp += showProgressMenu;
        musicButton.OnUp += switchMusic;
        soundsButton.OnUp += switchSounds;
        creditsButton.OnUp += onCreditsButton;
        langMenu.toClose_evnt += hideLangMenu;
        progressMenu.toClose_evnt += hideProgressMenu;
        privacypolicyButton.OnUp += onPrivacyPolicyButton;

        // Runs after the handlers are attached, so the icon and button names match saved state
        // from the start.
        refresh();
        updateGraphicsButtonsSoundAndMusic();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The language submenu is checked first. If neither flag is set, Escape does nothing
            // here.
            if (isLangMenu)
            {
                // Null is passed because the handler ignores its argument and uses the langMenu
                // field.
                hideLangMenu(null);
            }
            else if (isProgressMenu)
            {
                hideProgressMenu(null);
            }
        }
    }

    void close()
    {
        if (!isEnabled)
        { return; }

        if (toClose_evnt != null)
            toClose_evnt(this);
    }

    void showLangMenu()
    {
        isLangMenu = true;

        // The other submenu is hidden first, so only one submenu is active at a time.
        progressMenu.gameObject.SetActive(false);

        langMenu.gameObject.SetActive(true);
        langMenu.isEnabled = true;
        GetComponent<Animator>().SetTrigger("to_left");
    }

    void hideLangMenu(UI_LangMenu langMenu_in)
    {
        GetComponent<Animator>().SetTrigger("to_right");
        langMenu.isEnabled = false;
        langMenu.gameObject.SetActive(false);

        // Re-reads the current language so the flag icon shows a choice made in the submenu.
        refresh();

        isLangMenu = false;
    }

    void showProgressMenu()
    {
        isProgressMenu = true;

        langMenu.gameObject.SetActive(false);

        progressMenu.gameObject.SetActive(true);
        progressMenu.isEnabled = true;

        GetComponent<Animator>().SetTrigger("to_left");
    }

    void hideProgressMenu(UI_GameProgressMenu progressMenu_in)
    {
        GetComponent<Animator>().SetTrigger("to_right");
        progressMenu.isEnabled = false;

        refresh();

        isProgressMenu = false;
    }

    void switchMusic()
    {
        // For example, if saved music is true, state becomes false, the button shows the off
        // sprite, the controller is switched off and false is saved.
        bool state = SavesManager.getI.getMusic();
        state = !state;
        if (state)
        {
            musicButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_music_on_up");
            musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_on";
        }
        else
        {
            musicButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_music_off_up");
            musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_off";
        }
        GameMusicController_new.GetI().switchMusicState(state);
        SavesManager.getI.setMusic(state);
    }

    void switchSounds()
    {
        bool state = SavesManager.getI.getSounds();
        state = !state;
        if (state)
        {
            soundsButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_sound_on_up");
            soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_on";
        }
        else
        {
            soundsButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_sound_off_up");
            soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_off";
        }
        // Only the button and the saved flag change here, and no controller is called.
        SavesManager.getI.setSounds(state);
    }

    /// <summary>
    /// Only buttonName is set here, while the toggle handlers also set the sprite directly.
    /// </summary>
    void updateGraphicsButtonsSoundAndMusic()
    {
        Debug.Log("update graphics mus/sfx");
        if (SavesManager.getI.getMusic())
        {
            musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_on";
        }
        else
        {
            musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_off";
        }

        if (SavesManager.getI.getSounds())
        {
            soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_on";
        }
        else
        {
            soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_off";
        }
    }

    void refresh()
    {
        // The sprite name is the current language followed by "_smal", so "en" gives "en_smal".
        langButton.transform.Find("lang_img").GetComponent<tk2dSprite>().SetSprite(LanguageManager.Instance.language + "_smal");
    }

    void onCreditsButton()
    {
        if (toCredits_evnt != null)
            toCredits_evnt(this);
    }
    void onPrivacyPolicyButton() 
    {
        // Logs an analytics event tagged with the main-menu scene, then opens the policy page
        // through Application.OpenURL.
        UnityAnalyticsIntegration.CustomStringEvent("PrivacyPolicy", "Scene", "MainMenu");
        Application.OpenURL("http://www.gamestudio.example/privacy-policy/");
    }
}
