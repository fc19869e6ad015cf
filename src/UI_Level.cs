using System;
using UnityEngine;

/// <summary>
/// Routes in-level navigation requests through the restart layer so every exit (restart, menu, next
/// level, puzzle, shop) runs the same life-cost and ad checks before it happens.
/// </summary>
public class UI_Level : MonoBehaviour
{
	public tk2dSprite restartLayer;
	public RestartLayer restartLayerPanel;

	private bool IsSwitchPanel;
	/// <summary>
	/// Chooses what restartLayerShowed does once the layer is up; any value other than the five
	/// handled there does nothing after the layer shows.
	/// </summary>
	private string navigateType = "restart";

	public event Action<UI_Level> onPuzzleClosed_evnt;

	public UI_Level()
	{
	}

	private void Start()
	{
		this.correctUI();
		// These four callbacks must stay paired with the removals in OnDestroy, or the
		// notification center keeps calling into a destroyed object.
		NotificationCenter.getI.addCallback("reload_level_request", new NotificationCenter.callback(this.restartLayerShow));
		NotificationCenter.getI.addCallback("to_levels_menu_request", new NotificationCenter.callback(this.toLevelsMenu));
		NotificationCenter.getI.addCallback("to_next_level_request", new NotificationCenter.callback(this.toNextLevel));
		NotificationCenter.getI.addCallback("lock_restart_button", new NotificationCenter.callback(this.toRestarButton));
		// Clears the failed flag so a fresh level starts counting restarts against a life again.
		SavesManager.getI.SetLevelFailed(false);
		Free2PlayManager.instance.InitInterstitialAd();
		Free2PlayManager.instance.InitRewardedVideo();
		// Created here, so the navigation methods must not run before Start.
		this.restartLayerPanel = RestartLayer.add(true, false);
		if (SavesManager.getI.SecretButton)
		{
			// Only reached when SecretButton is set; the path assumes this exact child hierarchy
			// and throws if any level is missing.
			GameObject gameObject = transform.Find("gameplay_ui_container").transform.Find("level_stars").transform.Find("secret_button").gameObject;
			gameObject.transform.localPosition = new Vector3(0.5f, -1.2f, -1f);
			gameObject.SetActive(true);
		}
	}

	private void toLevelsMenu(object sender)
	{
		// Restores normal time in case the game was paused with timeScale at zero before leaving.
		Time.timeScale = 1f;
		this.navigateType = "levels_menu";
		this.restartLayerShow(this);
	}

	private void toNextLevel(object sender)
	{
		SoundsManager.getI().callAction("allsounds_pause");
		Free2PlayManager.instance.ShowInterstitialAd();
		IsSwitchPanel = true;
		this.navigateType = "next_level";
		this.restartLayerShow(this);
	}

	public void toPuzzle()
	{
		this.navigateType = "to_puzzle";
		this.restartLayerShow(this);
	}

	public void toShop()
	{
		Time.timeScale = 1f;
		this.navigateType = "to_shop";
		this.restartLayerShow(this);
	}

	/// <summary>
	/// Pins each UI group to the matching tk2d camera anchor in x and y while keeping its own z, so
	/// draw order is unchanged on any screen size.
	/// </summary>
	private void correctUI()
	{
		Transform transform = tk2dCamera.Instance.transform;
		Transform transform2 = base.transform.Find("gameplay_ui_container");
		Transform transform3 = transform.Find("Anchor (LowerRight)");
		transform2.Find("bottom_right_buttons").position = new Vector3(transform3.position.x, transform3.position.y, transform2.Find("bottom_right_buttons").position.z);
		Transform transform4 = transform.Find("Anchor (UpperRight)");
		transform2.Find("top_right_buttons").position = new Vector3(transform4.position.x, transform4.position.y, transform2.Find("top_right_buttons").position.z);
		Transform transform5 = transform.Find("Anchor (UpperLeft)");
		transform2.Find("level_stars").position = new Vector3(transform5.position.x, transform5.position.y, transform2.Find("level_stars").position.z);
		Transform transform6 = transform.Find("Anchor (MiddleCenter)");
		base.transform.Find("level_complete_panel").position = new Vector3(transform6.position.x, transform6.position.y, base.transform.Find("level_complete_panel").position.z);
		// Pause UI shares the complete panel's centered position, so it must be set after that
		// panel is moved.
		base.transform.Find("level_pause_ui").position = base.transform.Find("level_complete_panel").position;
		Transform transform7 = transform.Find("Anchor (LowerLeft)");
		transform2.Find("live_panel").position = new Vector3(transform7.position.x, transform7.position.y, transform2.Find("live_panel").position.z);
	}

	/// <summary>
	/// Shows the "lose one life" prompt instead of the layer only when every condition holds:
	/// restart costs a life, non-premium, level still running and unpaused, not chapter 0, not
	/// already failed, and at least one life left. Otherwise it goes straight to the layer.
	/// </summary>
	private void restartLayerShow(object sender_in)
	{
		Level level = UnityEngine.Object.FindObjectOfType<Level>();
		if (SavesManager.getI.GetDecreaseOneLifeOnLevelRestart() && !SavesManager.getI.premiumGame && !level.isLevelComplete && !level.isPaused && Game.getI.currentChapter != 0 && !SavesManager.getI.GetLevelFailed() && SavesManager.getI.getLife() > 0)
		{
			this.ShowDecreaseMessage();
			return;
		}
		this.ShowRestartLayer();
	}

	private void toRestarButton(object sender_in)
	{
		// Disables the replay and pause colliders so neither can be tapped; nothing here enables
		// them again.
		GameObject gameObject = GameObject.Find("level_template").transform.Find("UI").Find("gameplay_ui_container").Find("top_right_buttons").Find("replay_button").gameObject;
		BoxCollider component = gameObject.GetComponent<BoxCollider>();
		component.enabled = false;
		GameObject gameObject2 = GameObject.Find("level_template").transform.Find("UI").Find("gameplay_ui_container").Find("top_right_buttons").Find("pause_button").gameObject;
		BoxCollider component2 = gameObject2.GetComponent<BoxCollider>();
		component2.enabled = false;
	}

	private void ShowRestartLayer()
	{
		Time.timeScale = 1f;
		if(SavesManager.getI.IsShowInterstitialDead3Times)
			Free2PlayManager.instance.ShowInterstitialDead3Times();
		
		SoundsManager.getI().callAction("allsounds_pause");
		this.restartLayerPanel.show();
		// Subscribed after show(); each show adds one handler, which restartLayerShowed removes.
		this.restartLayerPanel.onShowed_evnt += new Action<RestartLayer>(this.restartLayerShowed);
		SoundsManager.getI().callAction("allsounds_pause");
	}

	private void ShowDecreaseMessage()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Restart_ShowNewPanel", "PressRestartInButtonGame", "Press");
		UI_LockedMessage uI_LockedMessage = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.locked_decrease_one_life, 0, 0);
		// Positioned relative to the camera z plus 70 so the prompt draws in front of the level.
		uI_LockedMessage.gameObject.transform.parent.transform.position = new Vector3(4.5f, 3.5f, tk2dCamera.Instance.transform.position.z + 70f);
		UI_LockedMessage.WatchADs += new UI_LockedMessage.callback(this.ShowADByPanel);
	}

	private void ShowADByPanel()
	{
		// Unsubscribes first so one panel press triggers only one restart.
		UI_LockedMessage.WatchADs -= new UI_LockedMessage.callback(this.ShowADByPanel);
		UnityAnalyticsIntegration.CustomStringEvent("Restart_ShowNewPanel", "PressRestartOnPanel", "Press");
		this.ShowRestartLayer();
		// Charges the life after the layer has started showing.
		Free2PlayManager.instance.DisposeLive(true);
	}

	private void restartLayerShowed(RestartLayer layer)
	{
		this.restartLayerPanel.onShowed_evnt -= new Action<RestartLayer>(this.restartLayerShowed);
		SoundsManager.getI().callAction("allsounds_pause");
		AchievementsManager.instance.UpdateSave();
		if (this.navigateType == "restart")
		{
			SavesManager.getI._numRestart++;
		}
		else
		{
			SavesManager.getI._numRestart = 0;
		}
		// This check can override the chosen destination and send the player to the levels menu.
		if (Free2PlayManager.instance.ExitLevelAndShowMessage())
		{
			this.navigateType = "levels_menu";
		}
		string text = this.navigateType;
		switch (text)
		{
		case "restart":
			NotificationCenter.getI.postNotification("reload_level", this);
			break;
		case "levels_menu":
			NotificationCenter.getI.postNotification("to_levels_menu", this);
			break;
		case "next_level":
			NotificationCenter.getI.postNotification("to_next_level", this);
			break;
		case "to_puzzle":
		{
			UnityEngine.Object original = Resources.Load("prefabs/UI/Puzzle");
			GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
			// Places the puzzle 5 units behind the layer in z; the layer is hidden right after.
			gameObject.transform.position = layer.transform.position + new Vector3(0f, 0f, 5f);
			gameObject.GetComponent<UI_Puzzle>().onClose_evnt += new Action<UI_Puzzle>(this.onPuzzleClosed);
			layer.hide();
			break;
		}
		case "to_shop":
			// Saved so the shop knows which scene to return to.
			Game.lastLevelName = Application.loadedLevelName;
			GlobalScenesManager.instance.toShopMenu(this);
			break;
		}
	}
	
	private void onPuzzleClosed(UI_Puzzle puzzle_in)
	{
		puzzle_in.onClose_evnt -= new Action<UI_Puzzle>(this.onPuzzleClosed);
		if (this.onPuzzleClosed_evnt != null)
		{
			this.onPuzzleClosed_evnt(this);
		}
		// Only inside a level scene is the next action reset to a plain restart, so a later
		// reload_level_request restarts instead of reopening the puzzle.
		if (Application.loadedLevelName.IndexOf("_Level") != -1)
		{
			this.navigateType = "restart";
		}
	}

	private void restartLayerOut()
	{
		this.restartLayerPanel.hide();
	}

	private void OnDestroy()
	{
		NotificationCenter.getI.removeCallback("reload_level_request", new NotificationCenter.callback(this.restartLayerShow));
		NotificationCenter.getI.removeCallback("to_levels_menu_request", new NotificationCenter.callback(this.toLevelsMenu));
		NotificationCenter.getI.removeCallback("to_next_level_request", new NotificationCenter.callback(this.toNextLevel));
		NotificationCenter.getI.removeCallback("lock_restart_button", new NotificationCenter.callback(this.toRestarButton));
	}
}
