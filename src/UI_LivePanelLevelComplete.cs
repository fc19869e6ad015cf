/*
 * Level-complete panel showing the life count and a button that grants lives for a rewarded video.
 * It is hidden in chapter 0 up to level 4, and premium games show an infinity mark without the
 * button. After a tap, the ad's close triggers AfterAd, which hides the button and starts the
 * heart flight 0.5 seconds later. When the flight completes, lives are added and, until the
 * watched count reaches the saved limit, the button returns with a larger reward.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using Spine;
using EasyMobile;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_LivePanelLevelComplete : MonoBehaviour {

	tk2dTextMesh _text;
	public tk2dUIItem _button;
	public tk2dSprite _babl;
	public SkeletonAnimation hearth;
	bool isAfterAds = false;
	int countLife = 0;
	public SkeletonAnimation Arrow;
	bool ShowedArrow = false;
	int countShow = 0;


	void Awake () {

		if(Game.getI.currentChapter == 0 && Game.getI.currentLevel<=4){
			this.gameObject.SetActive(false);
			return;
		}

		_text = transform.Find ("text").GetComponent<tk2dTextMesh>();

		if(SavesManager.getI.premiumGame){
			return;
		}
		// Refreshes the displayed count when lives are restored to default; OnDestroy removes the
		// callback.
		NotificationCenter.getI.addCallback ("restore_life_to_default", updateImages);
		_button.OnUp +=_buttonPress_OnUp;
		_button.transform.Find("text").GetComponent<tk2dTextMesh>().text = "+" + SavesManager.getI.getLifeLevelCoompletePanel().ToString();
		_button.transform.Find("text").GetComponent<tk2dTextMesh>().Commit();

		// The button and bubble start at zero scale and grow in ShowAnimation.
		_button.gameObject.transform.localScale = Vector3.zero;
		_babl.gameObject.transform.localScale = Vector2.zero;

		StartCoroutine("ShowAnimation");

	}

	void Start () {
		if(SavesManager.getI.premiumGame){
			_text.gameObject.SetActive(false);
			gameObject.transform.Find ("infinity").gameObject.SetActive (true);
		}else{
			loadLife();
		}
	}

	IEnumerator ShowAnimation(){
		bool buttonComplete = false;
		bool bablComplete = false;
		// Each frame, the bubble grows at 2.8 per second up to 1 and the button at 2 per second up
		// to 0.7, so both finish in about 0.35 seconds. The final frame's step can overshoot
		// slightly.
		while(true){
			if(_babl.gameObject.transform.localScale.x<1f)
				_babl.gameObject.transform.localScale += Vector3.one * Time.deltaTime * 2.8f;
			else
				bablComplete = true;
			if(_button.gameObject.transform.localScale.x<0.7f)
				_button.gameObject.transform.localScale += Vector3.one * Time.deltaTime * 2f;
			else
				buttonComplete = true;
			if(buttonComplete && bablComplete)
				break;
			yield return null;
		}
	}

	void OnDestroy () {
		NotificationCenter.getI.removeCallback ("restore_life_to_default", updateImages);
	}

	void updateImages(Object arg){
		loadLife ();
	}
	
	void loadLife(){
		_text.text = "x " + SavesManager.getI.getLife().ToString();
		_text.Commit();
	}
	
	void _buttonPress_OnUp(){
		Free2PlayManager.instance.ShowRewardedVideoAd("level_complete_panel");
		// A tap while no video is ready left it bound already: it is bound once.
		Free2PlayManager.instance.HideAd -= AfterAd;
		Free2PlayManager.instance.HideAd += AfterAd;
	}
	void AfterAd(){
		Free2PlayManager.instance.HideAd -= AfterAd;
		countShow++;
		UnityAnalyticsIntegration.CustomStringEvent("NumLives", SavesManager.getI.getLife().ToString(),	"VideoAds_RestoreLives_PanelLevelComplete_IsRun");
		GoogleAnalytics.SendEventAnalytics("VideoAds_RestoreLives_PanelLevelComplete_IsRun", SavesManager.getI.getLife().ToString(),	"NumLives");
		UnityAnalyticsIntegration.CustomStringEvent("Attempt", countShow.ToString(),	"VideoAds_RestoreLives_PanelLevelComplete_IsRun");
		GoogleAnalytics.SendEventAnalytics("VideoAds_RestoreLives_PanelLevelComplete_IsRun", countShow.ToString(),	"Attempt");
		_button.gameObject.SetActive (false);
		_babl.gameObject.SetActive(false);
		ShowedArrow = false;
		Arrow.gameObject.SetActive(false);
		Invoke ("startRouletteOnClick", 0.5f);
	}

	/// <summary>
	/// After the arrow's first animation completes, it switches to looping "animation". The handler
	/// unsubscribes itself, so this happens once per display.
	/// </summary>
	void ArrowState_Complete(Spine.AnimationState state, int trackIndex, int loopCount) {
		Arrow.state.Complete -= ArrowState_Complete;
		Arrow.loop = true;
		Arrow.AnimationName = "animation";
	}

	void startRouletteOnClick(){
		hearth.gameObject.SetActive (true);
		// The completion handler unsubscribes itself, so each flight adds lives once.
		hearth.state.Complete += HearthFlightState_Complete;
	}

	void HearthFlightState_Complete(Spine.AnimationState state, int trackIndex, int loopCount) {
		hearth.state.Complete -= HearthFlightState_Complete;

		// The first reward is the base panel value; later rewards add the accumulated countLife.
		// For example, a base of 1 with 1 extra per re-offer gives +1, then +2, then +3.
		if(!isAfterAds)
			Free2PlayManager.instance.AddLife(SavesManager.getI.getLifeLevelCoompletePanel());
		else
			Free2PlayManager.instance.AddLife(SavesManager.getI.getLifeLevelCoompletePanel() + countLife);
		hearth.gameObject.SetActive (false);

		// countShow counts videos watched on this panel, and re-offers stop once it reaches the
		// saved limit.
		if(countShow >= SavesManager.getI.GetCountShowLifePlusAfterAdsInPLC())
			return;
		ShowAgain();
	}

	void ShowAgain(){
		isAfterAds = true;
		// The bonus grows with every re-offer, and the button label shows the total that the next
		// flight will add.
		countLife = countLife + SavesManager.getI.GetLifePlusAfterAdsInPanelLevelComplete();
		int plus = SavesManager.getI.getLifeLevelCoompletePanel() + countLife;
		_button.transform.Find("text").GetComponent<tk2dTextMesh>().text = "+" + plus.ToString();
		_button.transform.Find("text").GetComponent<tk2dTextMesh>().Commit();

		SkeletonAnimation mySkeletonAnimation = hearth.GetComponent<SkeletonAnimation> ();
		mySkeletonAnimation.AnimationName = "life_3_animation";
		// Reset makes the next flight play "life_3_animation" from the start.
		mySkeletonAnimation.Reset();

		_button.gameObject.SetActive (true);
		_babl.gameObject.SetActive(true);

		// AfterAd clears ShowedArrow and hides the arrow, so each re-offer shows the arrow again
		// and subscribes its completion handler once.
		if(!ShowedArrow){
			ShowedArrow = true;
			Arrow.gameObject.gameObject.SetActive(true);
			Arrow.state.Complete += ArrowState_Complete;
		}
	}
}
