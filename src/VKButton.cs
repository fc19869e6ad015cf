/*
 * Shows its object only while the language is "ru" or "uk", and hides it for every other language.
 * It checks again on each language change.
 */
using UnityEngine;

public class VKButton : MonoBehaviour {

	void Start () {
		LanguageManager.Instance.OnChangeLanguage += langSwitched;
		langSwitched (LanguageManager.Instance);
	}

	void langSwitched (LanguageManager lm) {
					if (lm.language == "ru" || lm.language == "uk") {
							gameObject.SetActive (true);
					} else {
							gameObject.SetActive (false);
					}
			}

	void OnDestroy () {
		LanguageManager.Instance.OnChangeLanguage -= langSwitched;
	}
}
