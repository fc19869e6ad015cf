using UnityEngine;

public class LocalizationText : MonoBehaviour {
	private tk2dTextMesh textField;
	
    public string localizationKey;
	// Use this for initialization
	void Start () {
		switchLang(LanguageManager.Instance);
		LanguageManager.Instance.OnChangeLanguage += switchLang;
	}
	
	/// <summary>
	/// Escaped "\n" sequences in the text are turned into real line breaks.
	/// </summary>
	void switchLang (LanguageManager lm) {
		textField=gameObject.GetComponent<tk2dTextMesh>();
		textField.text = LanguageManager.Instance.GetTextValue(localizationKey).Replace(@"\n", "\n");
		textField.Commit();
	}
	
    /// <summary>
    /// Unsubscribes only while an object named "LanguageManager" still exists, so the manager keeps
    /// no reference to this destroyed object.
    /// </summary>
    void OnDestroy(){
		if (GameObject.Find("LanguageManager")!=null){
			GameObject.Find("LanguageManager").GetComponent<LanguageManager>().OnChangeLanguage -= switchLang;
		}
	}
}
