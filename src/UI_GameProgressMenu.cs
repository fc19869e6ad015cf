/*
 * Drives the progress settings dialog. Reset asks for confirmation in sureMenu, and a yes clears
 * all achievements and the saves. The cloud button flips the stored cloud setting and relabels
 * itself with localized text. Back raises toClose_evnt only while isEnabled is set, and the
 * subscriber decides how the dialog closes.
 */
using UnityEngine;

public class UI_GameProgressMenu : MonoBehaviour {

	public tk2dUIItem backBtn;
	public tk2dUIItem resetBtn;
	public tk2dUIItem cloudBtn;

	public GameObject sureMenu;
	public tk2dUIItem yes_btn;
	public tk2dUIItem no_btn;



	// This flag needs for opening only the last modal window. 
	// Previously the windows opened simultaneously and "backBtn" events was called for both
	[HideInInspector]
	public bool isEnabled = false;
	
	public event System.Action<UI_GameProgressMenu> toClose_evnt;
	
	// Use this for initialization
	void Start () {
		backBtn.OnUp += close;
		resetBtn.OnUp += onRefreshSavesButtonPressed;
		yes_btn.OnUp += onYesPressed;
		no_btn.OnUp += onNoPressed;

		cloudBtn.OnUp += onCloudButtonClick;
	}
	
	void close(){
		if (!isEnabled) 
			return;
		if(toClose_evnt != null)
			toClose_evnt(this);
	}
	
	void onRefreshSavesButtonPressed(){
		sureMenu.gameObject.SetActive(true);
	}

	void onYesPressed(){
		AchievementsManager.instance.ResetAllAchievements();
		// Achievements are reset before the saves are removed, and the confirmation panel is then
		// hidden.
		SavesManager.getI.removeSaves();
		sureMenu.gameObject.SetActive(false);
	}

	void onNoPressed(){
		sureMenu.gameObject.SetActive(false);
	}
	
	void onCloudButtonClick(){
		// The label is built from the value read back after toggling, so it shows what was stored:
		// "CLOUD" text, a colon, then localized "ON" or "OFF".
		SavesManager.getI.setCloud(!SavesManager.getI.getCloud());
		string _cloud = SavesManager.getI.getCloud()?"ON":"OFF"; 
		cloudBtn.transform.Find("TextMesh").GetComponent<tk2dTextMesh>().text = LanguageManager.Instance.GetTextValue("CLOUD") + ": " + LanguageManager.Instance.GetTextValue(_cloud);
		cloudBtn.transform.Find("TextMesh").GetComponent<tk2dTextMesh>().Commit();
	}
	
	
}
