/*
 * Picks the UI language when the loading scene wakes, then gates the start of the game behind a
 * one-time restrict-data window. Awake chooses a language code: the saved choice if the user
 * picked one, otherwise one mapped from the system language. It then stores the code, applies it
 * and starts achievements authentication. Start either shows the restrict window and waits for its
 * close event, or directly activates the initial game objects.
 */
using UnityEngine;

public class LoadingController : MonoBehaviour {

    public UI_RestrtictData restrictWindow;
    public GameObject GameInitialObjects;
    
    void Awake()
    {
         string lang_to_set = "en"; ;
         
        // With no user choice, the system language decides; any language without a case here keeps
        // the "en" default.
        if(!SavesManager.getI.getLangIsChoosedByUser())
        {
             string lang_sys = Application.systemLanguage.ToString();
            // Application.systemLanguage is an enum, so these cases match its member names; the
            // three Chinese variants all map to "zh-CHS".
            switch (lang_sys)
            {
                case "Russian":
                    lang_to_set = "ru";
                    break;
                case "Spanish":
                    lang_to_set = "es";
                    break;
                case "German":
                    lang_to_set = "de";
                    break;
                case "French":
                    lang_to_set = "fr";
                    break;
                case "Portuguese":
                    lang_to_set = "pt-BR";
                    break;
                case "Chinese":
                    lang_to_set = "zh-CHS";
                    break;
                case "ChineseSimplified":
                    lang_to_set = "zh-CHS";
                    break;
                case "ChineseTraditional":
                    lang_to_set = "zh-CHS";
                    break;
                case "Italian":
                    lang_to_set = "it";
                    break;
                case "Dutch":
                    lang_to_set = "nl";
                    break;
                case "Polish":
                    lang_to_set = "pl";
                    break;
                case "Swedish":
                    lang_to_set = "sv";
                    break;
                case "Czech":
                    lang_to_set = "cs";
                    break;
                case "Ukrainian":
                    lang_to_set = "uk";
                    break;
                case "SerboCroatian":
                    lang_to_set = "hr";
                    break;
                case "Turkish":
                    lang_to_set = "tr";
                    break;
                case "Slovak":
                    lang_to_set = "sk";
                    break;
                case "Arabic":
                    lang_to_set = "ar";
                    break;
                case "Japanese":
                    lang_to_set = "ja";
                    break;
                case "Lithuanian":
                    lang_to_set = "lt";
                    break;
                case "Hebrew":
                    lang_to_set = "he";
                    break;
                case "Korean":
                    lang_to_set = "ko-KR";
                    break;
                case "Slovenian":
                    lang_to_set = "sl";
                    break;
            }

        }else
        {
            lang_to_set = SavesManager.getI.getCurrentLang();
        }

        // A failure to store the language is ignored so the language below is still applied.
        try
        {
            SavesManager.getI.setCurrentLang(lang_to_set, false);
        }catch
        {

        }
       

        LanguageManager.Instance.ChangeLanguage(lang_to_set);

        // Authentication errors are only logged, so a failing achievements service never stops
        // loading.
        try
        {
            AchievementsManager.instance.Authenticate(false);
        }catch(System.Exception e)
        {
            Debug.Log("[INTRO ERROR] " + e);
        }
        
    }

	// Use this for initialization
	void Start () 
    {
	    // The flag is set before the window opens, so the window appears only on the first run
	    // that reaches here. GameInitialObjects stays inactive until CloseEvent runs.
	    if(!SavesManager.getI.is_show_restrict_data)
        {
            SavesManager.getI.is_show_restrict_data = true;

            restrictWindow.gameObject.SetActive(true);
            restrictWindow.toClose_evnt += CloseEvent;
            return;
        }

        GameInitialObjects.SetActive(true);
	}

    void CloseEvent(UI_RestrtictData progressMenu_in)
    {
        // Unsubscribing first keeps a later close from running this handler again.
        restrictWindow.toClose_evnt -= CloseEvent;

        // An object named "MasterAudio" is removed if it exists, ahead of the jump to the main
        // menu.
        GameObject master = GameObject.Find("MasterAudio");
        if(master!=null)
        {
            Destroy(master); 
        }
        // Activation must come first: GetComponentInChildren skips inactive objects, so the intro
        // would not be found while GameInitialObjects is inactive.
        GameInitialObjects.SetActive(true);
        GameInitialObjects.GetComponentInChildren<UI_Intro>().gameObject.SetActive(false);
        GlobalScenesManager.instance.toMainMenu(this);

    }

}
