/*
 * A button that offers a rewarded video and then reveals the level's hidden stars and puzzle.
 * Releasing it opens a locked-message panel and subscribes ShowADByPanel to
 * UI_LockedMessage.WatchADs; that plays the ad and waits for HideAd, after which AfterAd schedules
 * the reveal 1.5 s later, only once per object because of isShowStars.
 */
using UnityEngine;

public class UI_ShowStars : MonoBehaviour {
private tk2dUIItem button;
private LevelCollectableStar[] stars;
private bool isShowStars;

private void Awake() {
button = GetComponent<tk2dUIItem>();
button.OnUp += Button_OnUp;
}

private void Start() {
Free2PlayManager.instance.InitRewardedVideo();
Free2PlayManager.instance.InitInterstitialAd();
}

private void Button_OnUp() {
UI_LockedMessage panel = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedShowStars, 0, 0);
panel.gameObject.transform.parent.transform.position = new Vector3(4.5f, 3.5f, tk2dCamera.Instance.transform.position.z + 70);
UI_LockedMessage.WatchADs += ShowADByPanel;
}

private void ShowADByPanel() {
Free2PlayManager.instance.ShowRewardedVideoAd("level");
// Removing first keeps a single AfterAd subscription however often an ad is requested.
Free2PlayManager.instance.HideAd -= AfterAd;
Free2PlayManager.instance.HideAd += AfterAd;
}

private void AfterAd() {
Free2PlayManager.instance.HideAd -= AfterAd;
if (isShowStars) { return; }

isShowStars = true;
Invoke("delayShowStarAndPuzzle", 1.5f);
}

private void delayShowStarAndPuzzle() {
stars = FindObjectsOfType<LevelCollectableStar>();
foreach (var star in stars) {
star.showHiddenStar();
}

LevelCollectablePuzzle puzzle = FindObjectOfType<LevelCollectablePuzzle>();
if (puzzle != null) {
puzzle.showHiddenPuzzle();
}
}
}
