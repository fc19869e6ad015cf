/*
 * Keeps the skin of the SkeletonAnimation equal to the current language name, both at start and on
 * every language change.
 */
using UnityEngine;

public class UI_localozatedSkeleton : MonoBehaviour {

	void OnEnable () {

	}

	void Start () {
		LanguageManager.Instance.OnChangeLanguage += switchLang;
		switchLang (null);
	}

	void switchLang (LanguageManager lm) {
				// Resets only when the skin differs, so a repeated language does not restart the
				// animation.
				if (GetComponent<SkeletonAnimation> ().initialSkinName != LanguageManager.Instance.language) {
						GetComponent<SkeletonAnimation> ().initialSkinName = LanguageManager.Instance.language;
						GetComponent<SkeletonAnimation> ().Reset ();
				}
		}

	void OnDestroy () {
		// Unbinds only while a LanguageManager object is still in the scene.
		if (GameObject.Find ("LanguageManager") != null) {
			LanguageManager.Instance.OnChangeLanguage -= switchLang;
		}
	}
}
