/*
 * Shows a data-consent dialog with links to the privacy and terms pages and a settings panel
 * holding three toggles, for ads, analytics and push restriction, each stored in SavesManager.
 * Start wires every button and draws each toggle's mark. Accepting marks data as restricted, hides
 * the dialog and calls close, which passes consent to the ads SDK and raises toClose_evnt.
 */
using System;
using UnityEngine;
using Leguar.TotalJSON;

public class UI_RestrtictData : MonoBehaviour 
{
	public tk2dUIItem yes_btn;
	public tk2dUIItem privacy_btn;
	public tk2dUIItem term_btn;
	public tk2dUIItem privacy2_btn;
	public tk2dUIItem term2_btn;
	public tk2dUIItem settings_btn;
	public tk2dUIItem save_btn;

	public tk2dTextMesh text_ads_opt;
	public tk2dTextMesh text_analit_opt;
	public tk2dTextMesh text_push_opt;

	public GameObject settings_panel;
	public GameObject message_panel;

	public string privacy_url;
	public string term_url;

	public event Action<UI_RestrtictData> toClose_evnt;

	void Start()
	{
		yes_btn.OnUp += onYesPressed;
		privacy_btn.OnUp += onPrivacyPressed;
		term_btn.OnUp += onTermsPressed;

		privacy2_btn.OnUp += onPrivacyPressed;
		term2_btn.OnUp += onTermsPressed;

		settings_btn.OnUp += onSettingsPressed;
		save_btn.OnUp += onSavePressed;

		// A toggle shows "V" when its restriction is off and stays blank when it is on.
		text_ads_opt.text = SavesManager.getI.restrict_ads ? "" : "V" ;
		text_analit_opt.text = SavesManager.getI.restrict_analytic ? "" : "V" ;
		text_push_opt.text = SavesManager.getI.restrict_push ? "" : "V" ;
	}

	/// <summary>
	/// Save and settings only swap which panel is visible; the toggles already wrote to
	/// SavesManager when clicked.
	/// </summary>
	void onSavePressed()
	{
		message_panel.SetActive (true);
		settings_panel.SetActive (false);
	}

	void onSettingsPressed()
	{
		message_panel.SetActive (false);
		settings_panel.SetActive (true);
	}

	void onYesPressed()
	{
		SavesManager.getI.restrict_data = true;
		// The dialog is hidden before close notifies listeners.
		gameObject.SetActive (false);
		close();
	}

	void onPrivacyPressed()
	{
		Application.OpenURL(privacy_url);
	}

	void onTermsPressed()
	{
		Application.OpenURL(term_url);
	}

	void close()
	{
		// Passes the stored consent, less a restriction of ads, to the ironSource SDK before
		// listeners are told the dialog closed.
		IronSource.Agent.setConsent(SavesManager.getI.restrict_data && !SavesManager.getI.restrict_ads);


		if (toClose_evnt != null) 
		{
			toClose_evnt (this);
		}


	}

	/// <summary>
	/// Each toggle handler flips its stored flag and redraws the mark; e.g. restrict_ads false
	/// shows V, and one click sets it true and blanks the mark.
	/// </summary>
	public void OnClickAds()
	{
		SavesManager.getI.restrict_ads = !SavesManager.getI.restrict_ads;
		text_ads_opt.text = SavesManager.getI.restrict_ads ? "" : "V" ;
	}

	public void OnClickAnalytic()
	{
		SavesManager.getI.restrict_analytic = !SavesManager.getI.restrict_analytic;
		text_analit_opt.text = SavesManager.getI.restrict_analytic ? "" : "V" ;
	}

	public void OnClickPush()
	{
		SavesManager.getI.restrict_push = !SavesManager.getI.restrict_push;
		text_push_opt.text = SavesManager.getI.restrict_push ? "" : "V" ;
	}
}
