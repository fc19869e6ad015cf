/*
 * Runs one level's pause, completion and life-loss flow through NotificationCenter callbacks
 * registered in Awake and removed in OnDestroy. Pausing freezes time and shows the pause panel,
 * and closing the menu restores time. Completion sends analytics, then either posts to_next_level
 * for early chapter 0 levels or shows the complete panel and saves results. The Escape key and
 * Android application pause can also open the pause menu. Analytics names are built with the
 * zero-padded level number from getL.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Analytics;

public class Level : MonoBehaviour
{
	public bool isPaused = false;
	public bool isLevelComplete = false;

	void Awake ()
	{
		// Each registration has a matching removal in OnDestroy, so event names added or renamed
		// here must be changed there too.
		NotificationCenter.getI.addCallback ("pause_button_pressed", pauseLevel);
		NotificationCenter.getI.addCallback ("level_completed", levelCompleted);
		NotificationCenter.getI.addCallback ("to_close_pause_menu", closePauseMenu);
		NotificationCenter.getI.addCallback ("life_is_ended", lifeIsEnded);

		#region SNOW
		// Snow is spawned only in chapter 4, and only in scenes whose name does not contain the
		// barnacles level name.
		if (SavesManager.getI.getCurrentChapter() == 4 && !Application.loadedLevelName.Contains("2BarnaclesOnStart_Level"))
		{
			Instantiate(Resources.Load("prefabs/particles/Snow Particle"), new Vector3(5f, 8f, -13f), Quaternion.identity);
		}
		#endregion
		
		
		#region Analitics
		// Chapter 2, level 7 is reported as "World2" and "Level_07", and the Unity event name
		// becomes "Level_2_07".
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, "World" + Game.getI.currentChapter.ToString (), "Level_" + getL ());

		string levelEvent = "Level_" + Game.getI.currentChapter.ToString () + "_" + getL ();
		Debug.Log ("-----> LevelStart " + levelEvent);
		AnalyticsEvent.LevelStart (levelEvent);
		#endregion

	}
	#region PAUSE
	private void pauseLevel (object sender_in = null)
	{
		
		SoundsManager.getI().callAction("allsounds_pause");
		// A time scale of 0 stops scaled time, which freezes physics and time-based motion until
		// closePauseMenu sets it back to 1.
		Time.timeScale = 0;
		isPaused = true;
		transform.Find ("UI").Find ("level_pause_ui").gameObject.SetActive (true);
		transform.Find ("UI").Find ("level_pause_ui").localPosition = new Vector3 (4.8f, 3.2f, -2);
	}

	private void closePauseMenu (object sender_in = null)
	{
		Time.timeScale = 1;
		SoundsManager.getI().callAction("allsounds_unpause");
		isPaused = false;
		transform.Find ("UI").Find ("level_pause_ui").gameObject.SetActive (false);
	}
	#endregion

	#region LevelResult
	private void levelCompleted (object sender_in)
	{
		SoundsManager.getI().callAction("allsounds_stop");
		checkAnalitics ();

		// Chapter 0 levels below 4 skip the result panel and saving and go straight to the next
		// level, but their analytics were already sent just above.
		if(Game.getI.currentChapter == 0 && Game.getI.currentLevel < 4 ){ 
			NotificationCenter.getI.postNotification ("to_next_level", this);
		} else {

			isLevelComplete = true;
			// Time is reset in case completion arrives while the game is paused, so the complete
			// panel runs at normal speed.
			Time.timeScale = 1;
			isPaused = false;
			transform.Find ("UI").Find ("gameplay_ui_container").gameObject.SetActive (false);
			transform.Find ("UI").Find ("level_complete_panel").gameObject.SetActive (true);
			
			SavesManager.getI.saveLevelResults (Game.getI.currentChapter, Game.getI.currentLevel, LevelParams.getInstance ().getNumOfStars (), LevelParams.getInstance ().getIsPuzzleCollected (), LevelParams.getInstance().isHelped);
		}
	}
	#endregion

	private void checkAnalitics ()
	{
		#region Unity GA
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Complete, "World" + Game.getI.currentChapter.ToString (), "Level_" + getL ());

		UnityAnalyticsIntegration.CustomEvent ("LevelComplete", new Dictionary<string, object> {
			{ "LevelName", "Level_" + getL () + "_" + Game.getI.currentChapter.ToString () },
			{ "StarsCompleted", "Stars_" + LevelParams.getInstance ().getNumOfStars () },
			{ "PuzzleCollected", LevelParams.getInstance ().isLevelWithPuzzle ? LevelParams.getInstance ().getIsPuzzleCollected ().ToString () : "NA" },
			{ "TotalStars", SavesManager.getI.getNumOfCollectedStars () },
			{ "Outfit", Game.getI.currentSkin }
		});
		#endregion

		#region UnityAnalitics
		AnalyticsEvent.LevelComplete ("Level_" + Game.getI.currentChapter.ToString () + "_" + getL ());
		Debug.Log ("++++++> LevelComplete Level_" + Game.getI.currentChapter.ToString () + "_" + getL ());
		#endregion
	}
	private void lifeIsEnded (object sender_in)
	{
		SoundsManager.getI().callAction("allsounds_stop");
		
		// The empty branch means these early chapter 0 levels send no LostAllLives event.
		if(Game.getI.currentChapter == 0 && Game.getI.currentLevel < 4 ){ 

		}
		else  {

			UnityAnalyticsIntegration.CustomEvent ("LostAllLives", new Dictionary<string, object> {
				{ "LevelName", "Level_" + getL () + "_" + Game.getI.currentChapter.ToString () }
			});
		}
	}

	void OnApplicationPause ()
	{
		// Only on Android, and only if none of the early returns apply: the level is complete, a
		// shop container exists, a level-decrease or three-deaths interstitial flag is set, or an
		// ad is showing.
		if (Application.platform == RuntimePlatform.Android) {
			if (isLevelComplete)
				return;
			if (GameObject.Find ("Shop Container"))
				return;
			if (Free2PlayManager.instance.isLevelDecrease)
				return;
			if (SavesManager.getI.IsShowInterstitialDead3Times)
				return;
			if (!Free2PlayManager.instance.isShowAd)
				pauseLevel ();
		}
	}

	private string getL ()
	{
		int level = Game.getI.currentLevel;
		// Single digits are padded, so 7 becomes "07" and 12 stays "12".
		if (level < 10)
			return "0" + level.ToString ();
		else
			return level.ToString ();
	}

	void Update ()
	{
		#region  ESCAPE and BACK pause etc
		// Escape, which Unity also uses for the Android back button, toggles the pause menu but is
		// ignored after completion or while a shop container exists.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (isLevelComplete)
				return;
			
			if (GameObject.Find ("Shop Container"))
				return;
			
			if (!isPaused) {
				pauseLevel ();
			} else if (isPaused) {
				closePauseMenu ();
			}
		}
		#endregion
	}

	void OnDestroy ()
	{
		NotificationCenter.getI.removeCallback ("pause_button_pressed", pauseLevel);
		NotificationCenter.getI.removeCallback ("level_completed", levelCompleted);
		NotificationCenter.getI.removeCallback ("to_close_pause_menu", closePauseMenu);
		NotificationCenter.getI.removeCallback ("life_is_ended", lifeIsEnded);
	}
}
