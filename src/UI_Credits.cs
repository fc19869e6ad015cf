/*
 * Credits screen with two subpanels, testers and localizators. Each opens with an overlay and an
 * Animator show trigger, and closes through its own close event or Escape. isTesters and isLocaliz
 * record which panel is open, so Escape closes that panel first and only leaves for the main menu
 * when neither is open. Leaving shows a RestartLayer and loads the main menu scene once the layer
 * reports that it is shown.
 */
using UnityEngine;

public class UI_Credits : MonoBehaviour {
	public tk2dUIItem backButton;
	public tk2dUIItem testersBtn;
	public tk2dUIItem localizatorsBtn;
	public UI_Testers testers;
	public UI_Localizators localizators;
	private bool isLocaliz;
	private bool isTesters;
	private RestartLayer restartLayer;

	public UI_Credits () {}
	/// <summary>
	/// Creates the restart layer with RestartLayer.add(true) and keeps it for leaving the screen.
	/// Start calls this before any button can need it.
	/// </summary>
	private void hideRestartLayer () {
		restartLayer = RestartLayer.add(true);
	}

	void Start () {
		hideRestartLayer();
		backButton.OnUp += toMainMenuClicked;
		testersBtn.OnUp += showTesters;
		testers.toClose_evnt += hideTesters;
		localizatorsBtn.OnUp += showLocalizators;
		localizators.toClose_evnt += hideLocalizators;
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (isTesters) {
				hideTesters(testers);
			} else if (isLocaliz){
				hideLocalizators(localizators);
			} else {
				toMainMenuClicked();
			}
		}
	}


	void toMainMenuClicked () {
		// Loading waits for the layer to be fully shown, and is bound once.
		restartLayer.onShowed_evnt -= toMainMenu;
		restartLayer.onShowed_evnt += toMainMenu;
		restartLayer.show();
	}

	void toMainMenu (RestartLayer layer) {
		restartLayer.onShowed_evnt -= toMainMenu;
		Application.LoadLevel("main_menu");
	}

	void showTesters () {
		isTesters = true;
		testers.isEnabled = true;
		showOverlay();
		testers.gameObject.SetActive(true);
		testers.gameObject.GetComponent<Animator>().SetTrigger("show");
	}

	void showLocalizators () {
		isLocaliz = true;
		localizators.isEnabled = true;
		showOverlay();
		localizators.gameObject.SetActive(true);
		localizators.gameObject.GetComponent<Animator>().SetTrigger("show");
	}

	/// <summary>
	/// Hiding does not deactivate the panel object; it only fires the Animator hide trigger and
	/// removes the overlay.
	/// </summary>
	void hideTesters (UI_Testers Testers_in) {
		testers.isEnabled = false;
		hideOverlay();
		testers.gameObject.GetComponent<Animator>().SetTrigger("hide");
		isTesters = false;
	}

	void hideLocalizators (UI_Localizators Localizators_in) {
		localizators.isEnabled = false;
		hideOverlay();
		localizators.gameObject.GetComponent<Animator>().SetTrigger("hide");
		isLocaliz = false;
	}

	void showOverlay () {
		SoundsManager.getI ().callAction ("i_upper-window-appear");
		UI_Overlay.add (71);
	}

	void hideOverlay () {
		SoundsManager.getI ().callAction ("i_upper-window-disappear");
		UI_Overlay.remove ();
	}
}
