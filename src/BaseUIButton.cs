using UnityEngine;

public class BaseUIButton : MonoBehaviour {
	// Use this for initialization
	void Start () {
		gameObject.GetComponent<tk2dUIItem>().OnDown += onButtonPressed;
	}
	
	void onButtonPressed () {
		changeLang();
	}
	
	/// <summary>
	/// Steps to the next available language and wraps from the last to the first. A current
	/// language not in the list gives -1, which steps to index 0.
	/// </summary>
	void changeLang(){
		int languageIndex=LanguageManager.Instance.AvailableLanguages.IndexOf(LanguageManager.Instance.language);
		if (languageIndex==LanguageManager.Instance.AvailableLanguages.Count-1){
			languageIndex=0;	
		}else{
			languageIndex++;
		}
		Debug.Log(LanguageManager.Instance.AvailableLanguages[languageIndex].ToString());
		LanguageManager.Instance.ChangeLanguage(LanguageManager.Instance.AvailableLanguages[languageIndex].ToString());
	}
	
	void testCallback(Object testOwner){
		Debug.Log("button callback");
	}
}
