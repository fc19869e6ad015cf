/*
 * Swaps the font of the tk2dTextMesh on this object to match the current language, at start and on
 * every language change, and unbinds on destroy.
 */
using UnityEngine;

public class LocalizationMultiTypeText : MonoBehaviour {
	private tk2dTextMesh textObject;
	public string[] fontNames;
	public tk2dFontData[] fontsData;

	void Start () {
		textObject = GetComponent<tk2dTextMesh>();
		LanguageManager.Instance.OnChangeLanguage += refresh;
		refresh(LanguageManager.Instance);
	}

	void refresh (LanguageManager lm) {
		// fontNames and fontsData are parallel arrays, and the first name equal to the language
		// wins. If no name matches, the font stays unchanged.
		for (int i = 0, count = fontNames.Length; i < count; i++) {
			if (fontNames[i] == lm.language) {
				textObject.font = fontsData[i];
				textObject.Commit();
				break;
			}
		}
	}

	void OnDestroy () {
		LanguageManager.Instance.OnChangeLanguage -= refresh;
	}
}
