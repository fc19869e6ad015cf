/*
 * Shows the player's life count and the refill timer from Free2PlayManager. In a premium game
 * outside the roulette, the count is hidden, the restore button is greyed and disabled, and an
 * infinity marker appears. Otherwise a tap on the restore button opens a locked message offering
 * premium, plus an ad while lives are below the default. Watching that ad restores life once the
 * ad is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_ChooseLevelLifePanel : MonoBehaviour {

	/* Public GameObject */
	public tk2dUIItem toRestoreLifeBtn;
	public tk2dTextMesh lifeText;
	public tk2dTextMesh timerText;
	public bool isRoulette = false;
	public bool isNeedTimer = true;


	void Start () {
		if(SavesManager.getI.premiumGame && !isRoulette){

			lifeText.gameObject.SetActive(false);
			toRestoreLifeBtn.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_recovery_inactive");
			toRestoreLifeBtn.gameObject.GetComponent<UI_Button>().enabled = false;
			toRestoreLifeBtn.gameObject.GetComponent<tk2dUIItem>().enabled = false;
			toRestoreLifeBtn.gameObject.GetComponent<BoxCollider>().enabled = false;
			transform.Find ("infinity").gameObject.SetActive(true);
		}else{
			// restore_life_to_default notifications refresh the count through updateImages, which
			// ignores its argument.
			NotificationCenter.getI.addCallback("restore_life_to_default", updateImages);

			if(!isRoulette) {
				Free2PlayManager.instance.InitRewardedVideo ();
				Free2PlayManager.instance.InitInterstitialAd ();
			}

			if(toRestoreLifeBtn) {
				toRestoreLifeBtn.OnUp += toRestoreLifeBtnClicked;
			}
			loadLife();
		}
	}

	void loadLife() {
		lifeText.text = "x " + SavesManager.getI.getLife().ToString();
		lifeText.Commit();
	}

	void updateImages(UnityEngine.Object arg) {
		loadLife();
	}

	void Update() {
		if(!isNeedTimer) {
			return;
		}
		// Runs every frame regardless of premium state, copying the manager's timer string unless
		// isNeedTimer is false.
		timerText.text = Free2PlayManager.instance.timeTimer;
		timerText.Commit();
	}

	void toRestoreLifeBtnClicked() {
		showMessageAboutLife();
	}

	void toBuyPremiumBtnClicked() {
	}

	void ShowRewardedVideoAd() {
		GoogleAnalytics.SendEventAnalytics("AddLivesButton_IsPressed", Application.loadedLevelName, "Scene");

		UnityAnalyticsIntegration.CustomEvent("AddLivesButton_IsPressed", new Dictionary<string, object>
                    {
                    {"Scene ", Application.loadedLevelName}
                });



		Free2PlayManager.instance.ShowRewardedVideoAd ("restore_lives");
		// The handler removes itself when the ad closes, and a tap with no video ready left it
		// bound already, so one watch restores lives once.
		Free2PlayManager.instance.HideAd -= Instance_HideAd;
		Free2PlayManager.instance.HideAd += Instance_HideAd;
	}

	/// <summary>
	/// The handler unbinds itself before restoring, so a later ad closing elsewhere does not
	/// restore life again.
	/// </summary>
	void Instance_HideAd(){
		Free2PlayManager.instance.HideAd -= Instance_HideAd;
		Debug.Log ("Instance_HideAd");

		Free2PlayManager.instance.RestoreLife ();
	}

	void showMessageAboutLife() {
		// At or above the default life count only the premium offer is shown. Below it, the ad
		// offer is bound as well.
		if(SavesManager.getI.getLife() >= SavesManager.getI.getDefaultLife()) {
			UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedPremium, 0, 0);
			UI_LockedMessage.BuyPremium += toBuyPremiumBtnClicked;
		} else {
			UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedNeedLife, 0, 0);
			UI_LockedMessage.WatchADs += ShowRewardedVideoAd;
			UI_LockedMessage.BuyPremium += toBuyPremiumBtnClicked;
		}
	}

	void OnDestroy() {
	}
}
