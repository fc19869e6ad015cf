/*
 * Runs a wardrobe screen that lays skins out in pages of six and lets the player wear an available
 * skin or start buying a locked one. The static add reuses or instantiates the "Shop" object and
 * calls show, which reads the saved skins XML and the costume_order resource, rebuilds the skin
 * objects and scrolls to the page of the current or requested skin. Buttons, swipes and the move
 * coroutine shift the container 5.6 units per page. Picking a skin saves it, rebuilds the grid and
 * runs a curtain close/open sequence that swaps bob's attachments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class UI_Shop : MonoBehaviour {
public tk2dUIItem closeButton;
public tk2dUIItem rightBtn;
public tk2dUIItem leftBtn;
public tk2dTextMesh starsTxt;
public SkeletonAnimation bob;
public SkeletonAnimation curtain;
public GameObject skinsContainer;
public GameObject pagePoints;
public UI_ChooseRooms_Pointer pointer;
public tk2dUIItem swipeCollider;
public UI_About_Skin aboutSkin;
public bool haveOwnScene;
private RestartLayer restartLayer;
/// <summary>
/// Saved skins node from SavesManager; its children carry name and is_available, and the node
/// itself holds current_skin and version_order.
/// </summary>
private XmlNode skinsConfig;
/// <summary>
/// The skins node of the costume_order resource; its children set the display order and each needs
/// name and hide attributes.
/// </summary>
private XmlNode skinsSortedConfig;
private UnityEngine.Object skinPrefab;
private UnityEngine.Object allOutfitsPrefab;
/// <summary>
/// Zero-based page index; numOfSkinPages holds the last page index, not a count, so a single page
/// gives 0.
/// </summary>
private int currentSkinPage;
private int numOfSkinPages;
public bool isTutorialMode;
/// <summary>
/// Local x limits for the container while dragging; past them followFinger moves it at one third of
/// the finger's travel.
/// </summary>
private float leftBorder;
private float rightBorder;
public tk2dUIItem rouletteBtn;
private bool isRoulette;
private bool isLockedMessage;
private float beginSwipePositionX;
private Vector3 skinsContainerPosBeforTouch;
private bool swipeIsDown;
/// <summary>
/// Set once a drag passes the movement threshold; followFinger only moves the container after that.
/// </summary>
private bool isSwipeBegin;
[HideInInspector]
public bool isEnabled = true;
/// <summary>
/// Chooses between the Animator show/hide triggers and plain activation; add sets it from
/// withAnimation and Start clears it for haveOwnScene.
/// </summary>
private bool isNeedAnimation = true;
private List<GameObject> skins = new List<GameObject>();

/// <summary>
/// Handler for restartLayer.onShowed_evnt, attached in hide when haveOwnScene is set; it returns to
/// Game.lastLevelName once and clears it, so a later call reloads the current level instead.
/// </summary>
private void goToPreviousScene(RestartLayer layer) {
if (Game.lastLevelName != string.Empty) {
GlobalScenesManager.instance.loadLevelWithName(Game.lastLevelName);
Game.lastLevelName = string.Empty;
} else {
GlobalScenesManager.instance.loadLevelWithName(GlobalScenesManager.instance.currentLevel);
}
}

public UI_Shop() {}
public event Action<UI_Shop> toClose_evnt;
/// <summary>
/// Finds an existing object named "Shop" or instantiates the prefab, then sets mode flags and calls
/// show. Unity defers Start until after this returns, so isTutorialMode and isRoulette, set here,
/// are already in place when Start wires the buttons.
/// </summary>
public static UI_Shop add(bool withAnimation = true, bool isTutorialMode_in = false, Transform toContainer = null, string newSkinName = "", bool _isRoulette = false) {
GameObject newShopObject ;
UI_Shop shopComponent ;
if (GameObject.Find("Shop") == null) {
UnityEngine.Object shopPrefab = Resources.Load("prefabs/UI/Shop");
newShopObject = Instantiate(shopPrefab) as GameObject;
if (withAnimation) {
GameObject container = new GameObject("Shop Container");
newShopObject.transform.parent = container.transform;
if (GameObject.Find("level_template") != null) {
container.transform.position = new Vector3(4.8f, 3.2f);
} // if
if (toContainer != null) {
newShopObject.transform.parent = toContainer ;
} // if
// The shop sits 70 units along z from the camera; scenes whose loaded name contains "Level" put
// the container at (4.8, 3.2), others at the origin.
Vector3 newPos = Application.loadedLevelName.Contains("Level") ? new Vector3(4.8f, 3.2f, tk2dCamera.Instance.transform.position.z + 70) : new Vector3(0, 0, tk2dCamera.Instance.transform.position.z + 70);
container.transform.position = newPos ;
}
else {
// Without animation no Animator runs, and the shop is centred on the camera 70 units ahead.
newShopObject.GetComponent<Animator>().enabled = false;
newShopObject.transform.position = new Vector3(tk2dCamera.Instance.transform.position.x, tk2dCamera.Instance.transform.position.y, tk2dCamera.Instance.transform.position.z + 70);
} // if
newShopObject.name = "Shop";
shopComponent = newShopObject.GetComponent<UI_Shop>();
}
else {
shopComponent = GameObject.Find("Shop").GetComponent<UI_Shop>();
// hide cleared isEnabled; without resetting it show would return at once.
shopComponent.isEnabled = true;
} // if
shopComponent.isNeedAnimation = withAnimation;
shopComponent.isTutorialMode = isTutorialMode_in;
shopComponent.show(newSkinName);
shopComponent.isRoulette = _isRoulette ;
return shopComponent;
}

/// <summary>
/// Wires handlers once per instance. In tutorial mode there is no close-button handler and Escape
/// is ignored, so the shop closes only through the delayed hide after the "easy" skin is chosen.
/// With haveOwnScene the shop shows without animation and creates the RestartLayer that hide later
/// uses to leave the scene.
/// </summary>
private void Start() {
SoundsManager.getI().callAction("allsounds_unpause");
aboutSkin.onClose_evnt += onLockedSkinInfoClosed;
if (!isTutorialMode) {
closeButton.OnUp += hide;
} // if
setScrollButtonsActive(true);
swipeCollider.OnDown += onSwipeColliderDown;
swipeCollider.OnUp += onSwipeColliderUp;
if (isTutorialMode || isRoulette) {
rouletteBtn.gameObject.SetActive(false);
}
else {
rouletteBtn.OnUp += onRouletteBtnUp;
} // if
if (isTutorialMode) {
// The tutorial overlay is added half a second later.
Invoke("configForTutorialMode", 0.5f);
}
if( haveOwnScene ){
isNeedAnimation = false;
restartLayer = RestartLayer.add(true, false) ;
show(string.Empty) ;
} // if
}

private void configForTutorialMode() {
UnityEngine.Object tutorialPrefab = Resources.Load("prefabs/UI/Shop Tutorial");
GameObject tutorialObject = Instantiate(tutorialPrefab) as GameObject;
tutorialObject.name = "Shop Tutorial";
tutorialObject.transform.parent = transform;
tutorialObject.transform.localPosition = new Vector3(0, 0, -10);
tutorialObject.transform.Find("bubble_container").Find("bubble").GetComponent<LevelBubbleHint>().forcedAnimate();
tutorialObject.transform.Find("hint_select_skin").GetComponent<LevelHint>().forcedAnimate();
}

/// <summary>
/// Does nothing after hide until add resets isEnabled. Both configs must load before
/// resetSkinsInContainer, which sets numOfSkinPages and currentSkinPage for the borders and
/// position below. Example: 13 shown skins give numOfSkinPages (13 - 1) / 6 = 2 and rightBorder
/// -11.2, and page 1 puts the container at x -5.6.
/// </summary>
public void show(string onSkinName = "") {
if (!isEnabled) { return; }
SoundsManager.getI().callAction("wardrobe_enter");
if(isNeedAnimation){
GetComponent<Animator>().SetTrigger("show");
} else {
transform.localPosition = Vector3.zero;
gameObject.SetActive(true);
} // if
loadConfig();
loadSortedConfig();
resetSkinsInContainer(onSkinName);
setCurrentSkin();
curtain.loop = true;
curtain.AnimationName = "open";
updateInfoOfTotalOutfits() ;
leftBorder = 0;
rightBorder = leftBorder - numOfSkinPages * 5.6f;
skinsContainer.transform.localPosition = new Vector3(getSkinsContainerXForPage(currentSkinPage), 0, -0.1f);
}

private void OnDestroy() {
}

/// <summary>
/// isEnabled stops repeated calls from the close button, Escape or the tutorial's delayed Invoke.
/// Skin objects are destroyed 0.5 s later, after the hide trigger has started. With haveOwnScene
/// the object is reactivated, the restart layer shown, and goToPreviousScene runs once it has
/// shown.
/// </summary>
private void hide() {
if (!isEnabled) { return; }
isEnabled = false;
if (isNeedAnimation) {
GetComponent<Animator>().SetTrigger("hide");
} else {
gameObject.SetActive(false);
} // if
if (toClose_evnt != null) { toClose_evnt(this); }
Invoke("clearSkinsContainer", 0.5f);
if (haveOwnScene) {
gameObject.SetActive(true);
restartLayer.show();
restartLayer.onShowed_evnt += goToPreviousScene;
} // if
UI_Overlay.remove();
}

private void loadConfig() {
skinsConfig = SavesManager.getI.getSkinsNewConfig();
}

/// <summary>
/// Parses costume_order again on each call and keeps the first skins element anywhere in it.
/// </summary>
private void loadSortedConfig() {
TextAsset configFile = Resources.Load<TextAsset>("costume_order");

XmlDocument pataProperty = new XmlDocument();
pataProperty.LoadXml(configFile.text);
skinsSortedConfig = pataProperty.SelectSingleNode("//skins");
}

/// <summary>
/// Builds arrSortedSkins by walking costume_order and adding every saved node whose name matches a
/// non-hidden entry, so saved skins absent from the order are not shown. It then lays out one
/// object per entry and picks currentSkinPage. With buy_costume true the page, scroll buttons and
/// colliders are left as they were.
/// </summary>
private void resetSkinsInContainer(string onSkinName = "", bool buy_costume = false ) {
clearSkinsContainer();
if (skinPrefab == null) { skinPrefab = Resources.Load("prefabs/UI/Shop Skin"); }
if (allOutfitsPrefab == null) { allOutfitsPrefab = Resources.Load("prefabs/UI/unlock_all_outfits"); }
XmlNodeList xmlSkins = skinsConfig.ChildNodes;
XmlNodeList xmlSortedSkins = skinsSortedConfig.ChildNodes;
ArrayList arrSortedSkins = new ArrayList();
foreach (XmlNode skin in xmlSortedSkins) {
if (Convert.ToBoolean(skin.Attributes["hide"].Value)) { continue; }
foreach (XmlNode s in xmlSkins) {
if (s.Attributes["name"].Value == skin.Attributes["name"].Value) { arrSortedSkins.Add(s); }
}
}
// The last page index, from the skins shown (six a page); tutorial mode is limited to one page.
numOfSkinPages = isTutorialMode ? 1 : (arrSortedSkins.Count - 1) / 6;
// The saved config takes the order file's version_order and is saved at once, on every rebuild.
skinsConfig.Attributes["version_order"].Value = skinsSortedConfig.Attributes["version_order"].Value;
SavesManager.getI.save();
int counterX = 0;
int counterY = 0;
int counterOffset = 0;
// Placement: counterOffset is the column (0-2), counterY the row and counterX the page, so each
// page is two rows of three. Example: i = 7 is page 1, row 0, column 1, at x = 1 + 5.586 + 1.85 =
// 8.436, y = -1.14.
for (int i = 0; i < arrSortedSkins.Count; i++) {
if (isTutorialMode && i >= 6) { break ; }
XmlNode skin = arrSortedSkins[i] as XmlNode;
// The buy-all entry uses its own prefab and is only selectable while that purchase has not been
// made.
if (skin.Attributes["name"].Value == "unlock_all_outfits") {
GameObject skinObject = Instantiate(allOutfitsPrefab) as GameObject;
skinObject.transform.parent = skinsContainer.transform;
skinObject.name = skin.Attributes["name"].Value;
skinObject.transform.localPosition = new Vector3(1 + (counterX * 1.862f * 3) + (1.85f * counterOffset), -1.14f - (counterY * 2.48f), 0);
skinObject.GetComponent<UI_UnlockAllOutfits>().configurate();
skins.Add(skinObject);
if (!SavesManager.getI.unlockAllOutfits) {
skinObject.GetComponent<UI_UnlockAllOutfits>().onChoosed_evnt += onSkinOutfitsSelected;
} // if
}else{
GameObject skinObject = Instantiate(skinPrefab) as GameObject;
skinObject.transform.parent = skinsContainer.transform;
skinObject.name = skin.Attributes["name"].Value;
skinObject.transform.localPosition = new Vector3(1 + (counterX * 1.862f * 3) + (1.85f * counterOffset), -1.14f - (counterY * 2.48f), 0);
UI_ShopSkin shopSkinView = skinObject.GetComponent<UI_ShopSkin>();
bool isCurrentSkin = skinsConfig.Attributes["current_skin"].Value == skinObject.name;
shopSkinView.configurate(isCurrentSkin, !Convert.ToBoolean(skin.Attributes["is_available"].Value), skin);
// In tutorial mode every entry after index 1 is shown locked.
if (isTutorialMode && i > 1) {
shopSkinView.configurate(isCurrentSkin, true, skin);
}
else {
shopSkinView.configurate(isCurrentSkin, !Convert.ToBoolean(skin.Attributes["is_available"].Value), skin);
} // if
// The current skin's page is used only when no target name is given, e.g. i = 8 gives page 1; if
// nothing matches, currentSkinPage keeps its previous value.
if (!buy_costume && isCurrentSkin && onSkinName == string.Empty){ currentSkinPage = i / 6; }
skins.Add(skinObject);
shopSkinView.onChoosed_evnt += onSkinSelected;
} // if
counterOffset++;
if (counterOffset == 3) {
counterOffset = 0;
if (counterY == 0) {
counterY = 1;
}
else {
counterX++;
counterY = 0;
} // if
} // if
// A requested skin name sets the page instead of the current skin.
if (!buy_costume && onSkinName != string.Empty && onSkinName == skin.Attributes["name"].Value) { currentSkinPage = i / 6; }
}
if (!buy_costume) {
resetScrollButtons();
checkCursorCollidersForCurrentPage();
}
}

/// <summary>
/// Child i belongs to page i / 6, matching the creation order in resetSkinsInContainer, so skins on
/// other pages cannot be tapped.
/// </summary>
private void checkCursorCollidersForCurrentPage() {
for (var i = 0; i < skinsContainer.transform.childCount; i++) {
skinsContainer.transform.GetChild(i).GetComponent<BoxCollider>().enabled = (i / 6) == currentSkinPage;
}
}

/// <summary>
/// Destroys children from last to first so indexes stay valid; DestroyImmediate removes them now,
/// so a rebuild in the same frame counts and indexes only new children. Any exception is swallowed.
/// </summary>
private void clearSkinsContainer() {
try {
skins.Clear();
var childCount = skinsContainer.transform.childCount;
for (int i = childCount-1; i >= 0; i--) {
DestroyImmediate(skinsContainer.transform.GetChild(i).gameObject); ;
}
} catch {}
}

/// <summary>
/// Sets the head and cover slot attachments on the skeleton data, then resets bob. "default" has no
/// head, "easy" uses head_easy_1, and any other name is appended to the path, e.g. "foo" gives
/// head_foo and cover_foo.
/// </summary>
private void setCurrentSkin() {
string currentSkin = SavesManager.getI.getCurrentSkin();
if (currentSkin == "default") {
bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
} else if (currentSkin == "easy") {
bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
} else {
bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + currentSkin;
bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + currentSkin;
} // if
bob.Reset();
}

/// <summary>
/// Locked skins go to purchase. Otherwise the choice is saved and the grid rebuilt with no target,
/// so the page follows the saved current skin; then the curtain plays "closed", and curtainClosed
/// and curtainOpened each unsubscribe themselves from Complete. In tutorial mode choosing "easy"
/// hides the hint and closes the shop 1.3 s later.
/// </summary>
private void onSkinSelected(UI_ShopSkin selectedSkin){
if(selectedSkin.isLocked){
buyLockedSkin(selectedSkin) ;
} else {
if(selectedSkin.name == "easy" && isTutorialMode) {
GameObject.Find("Shop Tutorial").transform.Find("hint_select_skin").GetComponent<LevelHint>().hide(this);
Invoke("hide", 1.3f);
} // if
SoundsManager.getI().callAction("change_clothes");
SavesManager.getI.setCurrentSkin(selectedSkin.name) ;
loadConfig() ;
loadSortedConfig();
resetSkinsInContainer();
curtain.loop = false;
curtain.AnimationName = "closed";
curtain.state.Complete += curtainClosed;
} // if
}

private void showLockedSkinInfo(UI_ShopSkin selectedSkin){
isLockedMessage = true;
XmlNode skinNode = selectedSkin.data ;
string typeOfUnlocking = skinNode.Attributes["need_type"].Value;
aboutSkin.gameObject.SetActive(true);
SoundsManager.getI().callAction("item_locked");
if (typeOfUnlocking == "level") {
aboutSkin.configurate(typeOfUnlocking, string.Empty, skinNode.Attributes["custom_description_pref"].Value, skinNode.Attributes["need_chapter"].Value);
} else {
aboutSkin.configurate(typeOfUnlocking, skinNode.Attributes["num_items_for_unlock"].Value, string.Empty, skinNode.Attributes["need_chapter"].Value);
} // if
}

/// <summary>
/// Hands the entry's name to GameManagerStore.BuyCostumeByName.
/// </summary>
private void buyLockedSkin(UI_ShopSkin selectedSkin){
XmlNode skinNode = selectedSkin.data ;
string outfitName = skinNode.Attributes["name"].Value ;
GameManagerStore.BuyCostumeByName(outfitName) ;
}

/// <summary>
/// Clearing isLockedMessage lets the next Escape close the shop instead of the panel.
/// </summary>
private void onLockedSkinInfoClosed(UI_About_Skin aboutSkin){
this.aboutSkin.gameObject.SetActive(false);
isLockedMessage = false;
}

/// <summary>
/// Runs when "closed" completes: applies the new skin while the curtain is shut, plays "opens" once
/// and hands Complete over to curtainOpened.
/// </summary>
private void curtainClosed(Spine.AnimationState state, int trackIndex, int loopCount) {
setCurrentSkin();
curtain.loop = false;
curtain.AnimationName = "opens";
curtain.state.Complete -= curtainClosed;
curtain.state.Complete += curtainOpened;
}

/// <summary>
/// Returns the curtain to its looping "open" state.
/// </summary>
private void curtainOpened(Spine.AnimationState state, int trackIndex, int loopCount) {
curtain.state.Complete -= curtainOpened;
curtain.loop = true;
curtain.AnimationName = "open";
}

/// <summary>
/// Enables both arrows, then disables the left one on page 0 and the right one on the last page,
/// and both in tutorial mode. Example: numOfSkinPages 2 and page 2 leave only the left arrow
/// active. The pointer is set up once with numOfSkinPages + 1 pages.
/// </summary>
private void resetScrollButtons() {
rightBtn.GetComponent<BoxCollider>().enabled = true;
rightBtn.GetComponent<tk2dSprite>().SetSprite("btn_back_up");
rightBtn.GetComponent<UI_Button>().isEnabled = true;
leftBtn.GetComponent<BoxCollider>().enabled = true;
leftBtn.GetComponent<tk2dSprite>().SetSprite("btn_back_up");
leftBtn.GetComponent<UI_Button>().isEnabled = true;
if (currentSkinPage == 0 || isTutorialMode) {
leftBtn.GetComponent<UI_Button>().isEnabled = false;
leftBtn.GetComponent<BoxCollider>().enabled = false;
leftBtn.GetComponent<tk2dSprite>().SetSprite("btn_back_end");
}
if (currentSkinPage == numOfSkinPages || isTutorialMode) {
rightBtn.GetComponent<UI_Button>().isEnabled = false;
rightBtn.GetComponent<BoxCollider>().enabled = false;
rightBtn.GetComponent<tk2dSprite>().SetSprite("btn_back_end");
}
if (!pointer.isReady) {
pointer.configurate(numOfSkinPages + 1, true);
}
pointer.changeSkinsPage(currentSkinPage);
}

/// <summary>
/// Page 2 gives -11.2; move uses the same 5.6 step.
/// </summary>
private float getSkinsContainerXForPage(int pageNum) {
return (-5.6f * pageNum);
}

/// <summary>
/// On the last page it passes 0, so move only slides the container back to the current page, as
/// after a drag. Otherwise -1 makes move add one page. The first statement of move runs inside
/// StartCoroutine, so currentSkinPage is already updated for the two calls after it.
/// </summary>
private void onButtonRightClick() {
StopCoroutine("move");
var newPage = (currentSkinPage == numOfSkinPages ? 0 : -1);
StartCoroutine("move", newPage);
checkCursorCollidersForCurrentPage();
resetScrollButtons();
}

/// <summary>
/// Detaches the arrow handlers while sliding at 20 units per second and reattaches them on arrival.
/// MoveTowards returns the target exactly once it is within reach, so the equality test ends the
/// loop.
/// </summary>
private IEnumerator move(object value) {
currentSkinPage -= Convert.ToInt32(value);
setScrollButtonsActive(false);
Vector3 targetPosition = new Vector3(-currentSkinPage * 5.6f, skinsContainer.transform.localPosition.y, skinsContainer.transform.localPosition.z);
while (true) {
skinsContainer.transform.localPosition = Vector3.MoveTowards(skinsContainer.transform.localPosition, targetPosition, Time.deltaTime * 20);
if (skinsContainer.transform.localPosition == targetPosition) { break; }
yield return new WaitForSeconds(Time.deltaTime);
}
setScrollButtonsActive(true);
}

private void onButtonLeftClick() {
StopCoroutine("move");
// Page 0 passes 0 to snap back; otherwise 1 makes move go back one page.
var newPage = (currentSkinPage == 0 ? 0 : 1);
StartCoroutine("move", newPage);
checkCursorCollidersForCurrentPage();
resetScrollButtons();
}

/// <summary>
/// Each call with true adds another subscription, so it must alternate with false; Start adds them
/// and move removes and restores them.
/// </summary>
private void setScrollButtonsActive(bool isActive_in){
if(isActive_in){
rightBtn.OnUp += onButtonRightClick;
leftBtn.OnUp += onButtonLeftClick;
}else{
rightBtn.OnUp -= onButtonRightClick;
leftBtn.OnUp -= onButtonLeftClick;
}
}

private void onSwipeColliderDown(){
// Stores the touch's world x and the container's world position as the drag origin.
beginSwipePositionX = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).x;
swipeIsDown = true;
skinsContainerPosBeforTouch = skinsContainer.transform.position;
}

/// <summary>
/// Less than 0.1 world units of travel counts as a tap and is forwarded to the first shop skin or
/// buy-all entry under the pointer. A longer drag to the right goes to the previous page, to the
/// left to the next; tutorial mode ignores drags.
/// </summary>
private void onSwipeColliderUp(){
swipeIsDown = false;
float endSwipePositionX = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).x;
float differenceX = endSwipePositionX - beginSwipePositionX;
if(Math.Abs(differenceX) < 0.1f){
Ray vRay = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
RaycastHit[] vHit = Physics.RaycastAll(vRay);
foreach(RaycastHit ray in vHit){
if(ray.collider.GetComponent<UI_ShopSkin>()){
ray.collider.GetComponent<UI_ShopSkin>().onMouseUp();
break;
}else if(ray.collider.GetComponent<UI_UnlockAllOutfits>()){
ray.collider.GetComponent<UI_UnlockAllOutfits>().onMouseUp();
break ;
} // if
} // foreach
} else {
if(isTutorialMode){return;}
if(differenceX > 0){
onButtonLeftClick();
} else {
onButtonRightClick();
}
} // if
}

private void onRouletteBtnUp(){
// Reuses an existing RestartLayer, activating it, or creates one; the scene name is stored for
// return only when the shop is animated. The roulette scene loads once the layer has shown.
RestartLayer[] layers = Resources.FindObjectsOfTypeAll<RestartLayer>();
if( layers.Length > 0 ){
restartLayer = layers[0] ;
restartLayer.gameObject.SetActive(true) ;
}else{
restartLayer = RestartLayer.add(true, false) ;
} // if
if( isNeedAnimation ){
Game.lastSceneForRoulette = Application.loadedLevelName ;
} // if
UnityAnalyticsIntegration.CustomStringEvent("Roulette_Button", "Scene", "UI_Shop");
restartLayer.onShowed_evnt += restartLayerShowedRoulette ;
restartLayer.show() ;
}

private void restartLayerShowedRoulette( RestartLayer layer_in ){
// Unsubscribes first so the handler runs once per button press.
restartLayer.onShowed_evnt -= restartLayerShowedRoulette ;
GlobalScenesManager.instance.toRouletteScene( this) ;
}

private void Update() {
// Escape closes the locked-skin panel if open, otherwise the shop; tutorial mode ignores it.
if(Input.GetKeyDown(KeyCode.Escape)){
if(isTutorialMode){return;}
if(isLockedMessage){
onLockedSkinInfoClosed(aboutSkin) ;
}else{
hide();
} //if
}
if(swipeIsDown){
float endSwipePositionX = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition).x;
float differenceX = endSwipePositionX - beginSwipePositionX;
if(Math.Abs(differenceX) > 0.1f){
isSwipeBegin = true;
}
}
followFinger();
}

/// <summary>
/// The container follows the finger's x travel since the drag began. If that puts its local x past
/// leftBorder (0) or rightBorder, it is placed again at one third of the travel, giving resistance
/// at the ends.
/// </summary>
private void followFinger() {
if(isTutorialMode){return;}
if (!swipeIsDown) { return; }
Vector3 currentPos = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
if (!isSwipeBegin && Mathf.Abs(currentPos.x - beginSwipePositionX) > 0.11f) {
isSwipeBegin = true;
}
if (isSwipeBegin) {
skinsContainer.transform.position = skinsContainerPosBeforTouch + new Vector3(currentPos.x - beginSwipePositionX, 0);
if (skinsContainer.transform.localPosition.x > leftBorder || skinsContainer.transform.localPosition.x < rightBorder) {
skinsContainer.transform.position = skinsContainerPosBeforTouch + new Vector3(currentPos.x - beginSwipePositionX, 0) / 3;
}
}
}

/// <summary>
/// Rebuilds with buy_costume true so the page and scroll state stay as they were, then updates the
/// count.
/// </summary>
public void updateAfterBuy(UnityEngine.Object arg) {
resetSkinsInContainer(string.Empty, true);
updateInfoOfTotalOutfits() ;
}

/// <summary>
/// Shows collected over total, e.g. "7/12".
/// </summary>
private void updateInfoOfTotalOutfits(){
starsTxt.text = GetCollectedOutfits().ToString() + "/" + GetNumOfTotalOutfits().ToString() ;
starsTxt.Commit() ;
}

/// <summary>
/// Counts non-hidden order entries, other than the buy-all entry, whose matching saved node has
/// is_available true.
/// </summary>
private int GetCollectedOutfits() {
int collectedSkins = 0 ;
XmlNodeList xmlSkins = skinsConfig.ChildNodes;
XmlNodeList xmlSortedSkins = skinsSortedConfig.ChildNodes;

foreach (XmlNode skin in xmlSortedSkins) {
if (Convert.ToBoolean(skin.Attributes["hide"].Value)) { continue; }
if (skin.Attributes["name"].Value == "unlock_all_outfits") { continue; }
foreach (XmlNode s in xmlSkins) {
if (s.Attributes["name"].Value == skin.Attributes["name"].Value) {
if (Convert.ToBoolean(s.Attributes["is_available"].Value))
collectedSkins++ ;
}
}
}

return collectedSkins;
}

/// <summary>
/// Same filter as GetCollectedOutfits, counting entries whether owned or not.
/// </summary>
private int GetNumOfTotalOutfits() {
int allSkins = 0 ;
XmlNodeList xmlSortedSkins = skinsSortedConfig.ChildNodes;

foreach (XmlNode skin in xmlSortedSkins) {
if (skin.Attributes["name"].Value == "unlock_all_outfits") { continue; }
if (Convert.ToBoolean(skin.Attributes["hide"].Value)) { continue; }
allSkins ++;
}
return allSkins;
}

/// <summary>
/// Shows the buy-all locked message instead of a skin.
/// </summary>
private void onSkinOutfitsSelected(UI_UnlockAllOutfits selectedSkin){
UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedBuyAllOutfits, 0, 0);
}
}
