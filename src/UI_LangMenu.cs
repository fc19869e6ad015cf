/*
 * Language chooser with two horizontal pages of buttons under langs, each named by its language
 * identifier. A tap saves that language, switches LanguageManager to it and refreshes the
 * highlight. On enable, the current language is marked as selected, its collider is disabled, and
 * the page holding it is shown, with two dots indicating which page is visible.
 */
using UnityEngine;

public class UI_LangMenu : MonoBehaviour {
	
	/*		MENU		*/
	// Back button
	public tk2dUIItem backBtn;
	
	public tk2dUIItem leftBtn;
	public tk2dUIItem rightBtn;
	
	public Transform langs;

	public tk2dSprite dot1;
	public tk2dSprite dot2;
	
	// This flag needs for opening only the last modal window. 
	// Previously the windows opened simultaneously and "backBtn" events was called for both
	[HideInInspector]
	public bool isEnabled = false;
	
	public event System.Action<UI_LangMenu> toClose_evnt;
	
	// Use this for initialization
	void Start () {
		backBtn.OnUp += close;
		leftBtn.OnUp += moveLeft;
		rightBtn.OnUp +=  moveRight;
		
		for(int i = 0; i<langs.childCount;i++){
			langs.GetChild(i).GetComponent<tk2dUIItem>().OnUpUIItem += onLangButtonClicked;
		}
		
	}

	void moveRight(){
		// The two pages sit at local x 0 and -8.48. The dot sprites mirror which page is shown.
		MovePanel(-8.48f);
		dot1.SetSprite("btn_next_dot_off");
		dot2.SetSprite("btn_next_dot_on");
	}

	void moveLeft(){
		MovePanel(0f);
		dot1.SetSprite("btn_next_dot_on");
		dot2.SetSprite("btn_next_dot_off");
	}

	void MovePanel(float v){
		Vector3 temp = langs.localPosition;
		temp.x = v;
		langs.localPosition = temp;
	}


	void OnEnable(){
		restoreLangs();
	}


	void close(){
		if (!isEnabled) 
			return;
		if(toClose_evnt != null)
			toClose_evnt(this);
	}
	
	void restoreLangs(){
		clearSelectedLangs();
		// Children of langs must be named exactly as LanguageManager.language values, or Find
		// returns null here.
		langs.Find(LanguageManager.Instance.language).Find("selected").gameObject.SetActive(true);
		langs.Find(LanguageManager.Instance.language).GetComponent<Collider>().enabled = false;
		var langX = langs.Find(LanguageManager.Instance.language).localPosition.x;
		// Buttons with local x below 5 are on the first page; the rest are on the second.
		if(langX < 5f){
			moveLeft();
		}else{
			moveRight();
		}
	}
	
	void clearSelectedLangs(){
		for(int i = 0; i< langs.childCount; i++){
			langs.GetChild(i).Find("selected").gameObject.SetActive(false);
			// Every collider is re-enabled first, so after restoreLangs only the current
			// language's button cannot be tapped.
			langs.GetChild(i).GetComponent<Collider>().enabled = true;
		}
	}
	
	void onLangButtonClicked(tk2dUIItem clickedButton){		
		// The button's object name is the language identifier that is saved and passed to
		// LanguageManager.
		SavesManager.getI.setCurrentLang(clickedButton.name, true);
		SoundsManager.getI().callAction("i_tap");
		LanguageManager.Instance.ChangeLanguage(clickedButton.name);
		
		restoreLangs();
		
	}
	
	
}
