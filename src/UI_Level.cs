/*
 * Routes the level's navigation requests (restart, levels menu, next level, puzzle, shop) through
 * one shared restart layer. Each request stores a destination in navigateType and shows the layer.
 * Only when the layer reports it has shown does restartLayerShowed act on that stored destination.
 * Requests arrive as NotificationCenter callbacks, registered in Start and removed in OnDestroy,
 * or as the public calls toPuzzle and toShop. Before the layer shows, restartLayerShow may first
 * offer a lose-one-life message, whose watch-ad event leads back to ShowRestartLayer.
 */
using System;
using UnityEngine;

public class UI_Level : MonoBehaviour
{
	public tk2dSprite restartLayer;
	public RestartLayer restartLayerPanel;

	private bool IsSwitchPanel;
	/// <summary>
	/// Destination acted on once the restart layer has shown. Its starting value "restart" makes a
	/// bare reload request reload the level. The value persists between requests until another
	/// request or onPuzzleClosed changes it.
	/// </summary>
	private string navigateType = "restart";

	/// <summary>
	/// Raised from onPuzzleClosed after the puzzle opened by toPuzzle closes; UI_LevelCompletePanel
	/// subscribes to it to reapply Bob's skin.
	/// </summary>
	public event Action<UI_Level> onPuzzleClosed_evnt;

	private void Start()
	{
		correctUI();
		// The reload request goes straight to restartLayerShow without setting navigateType, so it
		// reuses whatever destination was stored last.
		NotificationCenter.getI.addCallback("reload_level_request", restartLayerShow);
		NotificationCenter.getI.addCallback("to_levels_menu_request", toLevelsMenu);
		NotificationCenter.getI.addCallback("to_next_level_request", toNextLevel);
		NotificationCenter.getI.addCallback("lock_restart_button", toRestarButton);
		// Starts the level not marked as failed; while the flag stays false, restartLayerShow may
		// offer the lose-one-life message.
		SavesManager.getI.SetLevelFailed(false);
		Free2PlayManager.instance.InitInterstitialAd();
		Free2PlayManager.instance.InitRewardedVideo();
		// The layer is created once here, and every navigation path reuses this instance.
		restartLayerPanel = RestartLayer.add(true, false);
		if (SavesManager.getI.SecretButton)
		{
			GameObject gameObject = transform.Find("gameplay_ui_container").transform.Find("level_stars").transform.Find("secret_button").gameObject;
			gameObject.transform.localPosition = new Vector3(0.5f, -1.2f, -1f);
			gameObject.SetActive(true);
		}
	}

	private void toLevelsMenu(object sender)
	{
		Time.timeScale = 1f;
		navigateType = "levels_menu";
		restartLayerShow(this);
	}

	private void toNextLevel(object sender)
	{
		SoundsManager.getI().callAction("allsounds_pause");
		Free2PlayManager.instance.ShowInterstitialAd();
		IsSwitchPanel = true;
		navigateType = "next_level";
		restartLayerShow(this);
	}

	public void toPuzzle()
	{
		navigateType = "to_puzzle";
		restartLayerShow(this);
	}

	public void toShop()
	{
		Time.timeScale = 1f;
		navigateType = "to_shop";
		restartLayerShow(this);
	}

	private void correctUI()
	{
		// Moves each UI group to the world position of the matching tk2d camera anchor while
		// keeping that group's own z, so draw depth is unchanged. The pause UI takes the complete
		// panel's centred position.
		Transform cameraTransform = tk2dCamera.Instance.transform;
		Transform gameplayUI = transform.Find("gameplay_ui_container");
		Transform lowerRight = cameraTransform.Find("Anchor (LowerRight)");
		gameplayUI.Find("bottom_right_buttons").position = new Vector3(lowerRight.position.x, lowerRight.position.y, gameplayUI.Find("bottom_right_buttons").position.z);
		Transform upperRight = cameraTransform.Find("Anchor (UpperRight)");
		gameplayUI.Find("top_right_buttons").position = new Vector3(upperRight.position.x, upperRight.position.y, gameplayUI.Find("top_right_buttons").position.z);
		Transform upperLeft = cameraTransform.Find("Anchor (UpperLeft)");
		gameplayUI.Find("level_stars").position = new Vector3(upperLeft.position.x, upperLeft.position.y, gameplayUI.Find("level_stars").position.z);
		Transform middleCenter = cameraTransform.Find("Anchor (MiddleCenter)");
		transform.Find("level_complete_panel").position = new Vector3(middleCenter.position.x, middleCenter.position.y, transform.Find("level_complete_panel").position.z);
		transform.Find("level_pause_ui").position = transform.Find("level_complete_panel").position;
		Transform lowerLeft = cameraTransform.Find("Anchor (LowerLeft)");
		gameplayUI.Find("live_panel").position = new Vector3(lowerLeft.position.x, lowerLeft.position.y, gameplayUI.Find("live_panel").position.z);
	}

	private void restartLayerShow(object sender_in)
	{
		Level level = FindObjectOfType<Level>();
		// The lose-one-life message appears only when all of these hold: the restart-costs-a-life
		// setting is on, the game isn't premium, the level is neither complete nor paused, the
		// chapter isn't 0, the level isn't already marked failed, and at least one life remains.
		// The check runs for every destination, not just restarts. For example, with 0 lives the
		// layer shows at once.
		if (SavesManager.getI.GetDecreaseOneLifeOnLevelRestart() && !SavesManager.getI.premiumGame && !level.isLevelComplete && !level.isPaused && Game.getI.currentChapter != 0 && !SavesManager.getI.GetLevelFailed() && SavesManager.getI.getLife() > 0)
		{
			ShowDecreaseMessage();
			return;
		}
		ShowRestartLayer();
	}

	private void toRestarButton(object sender_in)
	{
		// Turns off the colliders of the replay and pause buttons so they no longer take presses.
		// Both are looked up by path from the object named level_template.
		GameObject replayButton = GameObject.Find("level_template").transform.Find("UI").Find("gameplay_ui_container").Find("top_right_buttons").Find("replay_button").gameObject;
		replayButton.GetComponent<BoxCollider>().enabled = false;
		GameObject pauseButton = GameObject.Find("level_template").transform.Find("UI").Find("gameplay_ui_container").Find("top_right_buttons").Find("pause_button").gameObject;
		pauseButton.GetComponent<BoxCollider>().enabled = false;
	}

	private void ShowRestartLayer()
	{
		Time.timeScale = 1f;
		if(SavesManager.getI.IsShowInterstitialDead3Times)
			Free2PlayManager.instance.ShowInterstitialDead3Times();
		
		SoundsManager.getI().callAction("allsounds_pause");
		restartLayerPanel.show();
		// restartLayerShowed unsubscribes itself when it runs, so each show of the layer performs
		// one navigation.
		restartLayerPanel.onShowed_evnt += restartLayerShowed;
		SoundsManager.getI().callAction("allsounds_pause");
	}

	private void ShowDecreaseMessage()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Restart_ShowNewPanel", "PressRestartInButtonGame", "Press");
		UI_LockedMessage lockedMessage = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.locked_decrease_one_life, 0, 0);
		lockedMessage.gameObject.transform.parent.transform.position = new Vector3(4.5f, 3.5f, tk2dCamera.Instance.transform.position.z + 70f);
		// WatchADs is static. ShowADByPanel removes itself on its first call, so one watched ad
		// leads to one ShowRestartLayer.
		UI_LockedMessage.WatchADs += ShowADByPanel;
	}

	private void ShowADByPanel()
	{
		UI_LockedMessage.WatchADs -= ShowADByPanel;
		UnityAnalyticsIntegration.CustomStringEvent("Restart_ShowNewPanel", "PressRestartOnPanel", "Press");
		ShowRestartLayer();
		Free2PlayManager.instance.DisposeLive(true);
	}

	private void restartLayerShowed(RestartLayer layer)
	{
		restartLayerPanel.onShowed_evnt -= restartLayerShowed;
		SoundsManager.getI().callAction("allsounds_pause");
		AchievementsManager.instance.UpdateSave();
		// _numRestart counts consecutive restarts: a restart adds one, and any other destination
		// resets it to 0.
		if (navigateType == "restart")
		{
			SavesManager.getI._numRestart++;
		}
		else
		{
			SavesManager.getI._numRestart = 0;
		}
		// ExitLevelAndShowMessage can override the chosen destination and send the player to the
		// levels menu instead.
		if (Free2PlayManager.instance.ExitLevelAndShowMessage())
		{
			navigateType = "levels_menu";
		}
		switch (navigateType)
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
			// The puzzle is placed 5 units behind the layer on z. The layer is then hidden, so no
			// scene change follows.
			GameObject puzzle = Instantiate(Resources.Load("prefabs/UI/Puzzle")) as GameObject;
			puzzle.transform.position = layer.transform.position + new Vector3(0f, 0f, 5f);
			puzzle.GetComponent<UI_Puzzle>().onClose_evnt += onPuzzleClosed;
			layer.hide();
			break;
		}
		case "to_shop":
			// Records the current scene name in Game.lastLevelName before the shop scene is
			// opened.
			Game.lastLevelName = Application.loadedLevelName;
			GlobalScenesManager.instance.toShopMenu(this);
			break;
		}
	}
	
	private void onPuzzleClosed(UI_Puzzle puzzle_in)
	{
		puzzle_in.onClose_evnt -= onPuzzleClosed;
		if (onPuzzleClosed_evnt != null)
		{
			onPuzzleClosed_evnt(this);
		}
		// Only in scenes whose name contains "_Level" is the destination set back to "restart", so
		// later reload requests restart the level again.
		if (Application.loadedLevelName.IndexOf("_Level") != -1)
		{
			navigateType = "restart";
		}
	}

	private void restartLayerOut()
	{
		restartLayerPanel.hide();
	}

	private void OnDestroy()
	{
		// Removing the four callbacks added in Start stops NotificationCenter from calling into
		// this destroyed object.
		NotificationCenter.getI.removeCallback("reload_level_request", restartLayerShow);
		NotificationCenter.getI.removeCallback("to_levels_menu_request", toLevelsMenu);
		NotificationCenter.getI.removeCallback("to_next_level_request", toNextLevel);
		NotificationCenter.getI.removeCallback("lock_restart_button", toRestarButton);
	}
}
