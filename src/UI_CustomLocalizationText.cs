using UnityEngine;

public class UI_CustomLocalizationText : MonoBehaviour {
	
	void Awake() {
		switchLang(LanguageManager.Instance);
		LanguageManager.Instance.OnChangeLanguage += switchLang;
	}
	
	void switchLang(LanguageManager lm){
		hideLangs();
		// Each child must be named exactly after a language code, or Find returns null and this
		// throws.
		transform.Find(LanguageManager.Instance.language).gameObject.SetActive(true);
	}
	
	void hideLangs(){
		for (int i = 0; i < transform.childCount; i++){
			transform.GetChild(i).gameObject.SetActive(false);	
		}
	}

	void OnDestroy(){
		if (GameObject.Find("LanguageManager")!=null){
			GameObject.Find("LanguageManager").GetComponent<LanguageManager>().OnChangeLanguage -= switchLang;
		}
	}
}
