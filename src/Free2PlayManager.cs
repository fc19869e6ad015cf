/*
 * Runs a lives system with a refill countdown and shows IronSource interstitial and rewarded ads,
 * pausing game time and music while an ad is open. All persistent state (lives, the timer's stored
 * date, the death counter, the ad delay window and force flags) lives in SavesManager.getI, so
 * this component mostly keeps coroutine handles and counters. InitialManager must be called first:
 * it subscribes the IronSource handlers and either resumes a countdown whose stored date is still
 * in the future or restores lives. The countdown coroutine posts TIMER_COMPLETE through
 * NotificationCenter, and this class's own callback for it stops the timer and refills lives.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Free2PlayManager : MonoBehaviour
{
	private static Free2PlayManager _instance;
	public static Free2PlayManager instance
	{
		get
		{
			// When no instance exists, it creates a GameObject named "free2play" with this
			// component; otherwise it looks the object up again by that name on every access.
			if(_instance == null)
			{
				GameObject obj = new GameObject();
				obj.name = "free2play";
				obj.AddComponent <Free2PlayManager>();
				obj.GetComponent <Free2PlayManager>().isCreated = true;
				_instance = obj.GetComponent < Free2PlayManager > ();
			}
			else
				_instance = GameObject.Find("free2play").GetComponent <Free2PlayManager>();

			return _instance;
		}
	}
	
	public delegate void callback();
	/// <summary>
	/// ShowAd fires when an interstitial or rewarded video opens, HideAd only when a rewarded video
	/// grants its reward, and ErrorAd on any load or show failure.
	/// </summary>
	public event callback ShowAd, HideAd, ErrorAd;

	/// <summary>
	/// Holds the running countdown so stopTimer, removeTimer, OnDisable and OnDestroy can stop that
	/// same coroutine.
	/// </summary>
	IEnumerator timercourotine;
    IEnumerator timerBetweenLevels;

	public bool showMessage{get;set;}

	//события внутренние
	public const string TIMER_COMPLETE = "life_timer_complete";

	//события внешнии
	public const string LIFE_IS_ENDED = "life_is_ended";
	public const string RESTORE_LIFE_TO_DEFAULT = "restore_life_to_default";

	private bool isCreated = false;

	public bool isShowAd = false;

	/// <summary>
	/// Counts ShowInterstitialAd calls since the last interstitial shown through showInterstishial,
	/// which resets it to zero.
	/// </summary>
	private int InterstitialCounter = 0;	

    /// <summary>
    /// Set when a rewarded video is shown; the next ShowInterstitialAd call clears it and skips the
    /// interstitial.
    /// </summary>
    private bool isShowRewarded = false;

	public bool isLevelDecrease = false;

	private void Awake()
	{
		if(isCreated)
		{
			Destroy (gameObject); 
		}
		// Keeps the manager and its coroutine alive across scene loads.
		DontDestroyOnLoad(this);
	}

	public void InitialManager()
	{
		Debug.Log ("Initial Free2Play Manager");
		
		// Each call adds another set of IronSource handlers.
		InitListeners ();
		// A stored date later than now means the countdown is still running, so it restarts;
		// otherwise the flag is cleared and lives are refilled.
		if(SavesManager.getI.isLifeTimerActive == true)
		{
			if(DateTime.Compare(SavesManager.getI.GetStartedLastTimerData(), System.DateTime.Now)>0)
			{
				startTimer();
			}
			else
			{
				SavesManager.getI.isLifeTimerActive = false;
				restoreToDefault();
			}	
		}
		else
		{
			restoreToDefault();
		}

	}

	public void RestoreLife()
	{
		// stopTimer also refills lives through restoreToDefault.
		SavesManager.getI.isLifeTimerActive = false;
		stopTimer();
	}

	public string timeTimer {get;set;}

	private void restoreToDefault()
	{
		timeTimer = "FULL";
		// Only raises lives to the default and never lowers them: with 7 lives and a default of 5,
		// lives stay at 7.
		if(SavesManager.getI.getLife() < SavesManager.getI.getDefaultLife())
		{
			SavesManager.getI.setLife(SavesManager.getI.getDefaultLife());
		}
		NotificationCenter.getI.postNotification(RESTORE_LIFE_TO_DEFAULT, this);
	}

	public void AddLife(int i)
	{
		int value = SavesManager.getI.getLife () + i;
		SavesManager.getI.setLife (value);
		NotificationCenter.getI.postNotification(RESTORE_LIFE_TO_DEFAULT, this);
		// Example: 3 lives plus 2 with a default of 5 gives 5, so the countdown stops; the
		// notification is posted whether or not that happens.
		if (value >= SavesManager.getI.getDefaultLife ())
			RestoreLife ();
	}


	public void DisposeLive(bool _isLevelDecrease = false)
	{
	    if(SavesManager.getI.premiumGame) return;
	    // Premium games and the first four levels of chapter 0 cost no life.
	    if(Game.getI.currentChapter == 0 && Game.getI.currentLevel <= 4) return;
		
		
		isLevelDecrease = _isLevelDecrease;
		SavesManager.getI.setLife(SavesManager.getI.getLife() - 1);

		if(SavesManager.getI.getLife() < 0)
		{
			SavesManager.getI.setLife(0);
		}

		if (SavesManager.getI.getLife() >= 1)
		{
			Debug.Log("Жизней больше");
			// The death counter and ad preloading only apply while at least one life remains. A
			// single call can enter both branches, because once the increment makes the counter
			// read 3, the next check flags the three-deaths interstitial.
			if (SavesManager.getI.GetDeadThreeTimes() < 3)
			{
				Debug.Log("Добавляем в массив");
				SavesManager.getI.AddDeadThreeTimes();
				InitInterstitialAd();
				InitRewardedVideo();
				Debug.Log(SavesManager.getI.GetDeadThreeTimes());
			}
			if (SavesManager.getI.GetDeadThreeTimes() == 3)
			{
					Debug.Log("умерли три раза");
					InitInterstitialAd();
					InitRewardedVideo();
					SavesManager.getI.IsShowInterstitialDead3Times = true;
			}
		}

		// With the default lives or more no refill countdown is started.
		if (SavesManager.getI.getLife() >= SavesManager.getI.getDefaultLife())
			return;

		// The date is stored before the coroutine starts, since the coroutine reads it on its
		// first tick; an already active countdown is left running.
		if(SavesManager.getI.isLifeTimerActive == false)
		{
			SavesManager.getI.isLifeTimerActive = true;
			SavesManager.getI.SetStartTimerData();
			startTimer();
		}
	}

	public bool ExitLevelAndShowMessage()
	{
		// Returns true only when no lives remain; the death counter is cleared at the same time.
		if(SavesManager.getI.getLife() == 0)
		{
			showMessage = true;
			SavesManager.getI.ClearDeadThreeTimes();
			return true;
		}
		return false;
	}

	public void ShowInterstitialDead3Times()
	{
		// Shows without checking availability, then resets the death counter and the flag
		// DisposeLive set.
		IronSource.Agent.showInterstitial();
		Debug.Log("show interstitial");
		SavesManager.getI.ClearDeadThreeTimes();
		SavesManager.getI.IsShowInterstitialDead3Times = false;
	}

	//таймер

	/// <summary>
	/// отвечает за таймер
	/// </summary>
	private void startTimer()
	{
		// The callback is registered before the coroutine starts so the TIMER_COMPLETE it posts is
		// received.
		NotificationCenter.getI.addCallback (TIMER_COMPLETE, timerCompleteEvent);
		timercourotine = courotineStartTimer ();
		StartCoroutine(timercourotine);
	}

	/// <summary>
	/// отвечает за остановку таймера, а также за восстановление жизней
	/// </summary>
	private void stopTimer()
	{
	    Debug.Log("Stoptimer");
		// Besides stopping the coroutine, this clears the active flag and refills lives, so every
		// path that ends the countdown also restores lives.
		NotificationCenter.getI.removeCallback (TIMER_COMPLETE, timerCompleteEvent);
		if(timercourotine!=null) StopCoroutine(timercourotine);
	    SavesManager.getI.isLifeTimerActive = false;
		
		restoreToDefault();
	}

    public void endTimer()
    {
        stopTimer();
        // Unlike stopTimer, this also clears the saved timer data.
        SavesManager.getI.clearTimerSaveData();
    }

	/// <summary>
	/// метод таймера
	/// </summary>
	private IEnumerator courotineStartTimer()
	{
		while (true)
		{
			if(DateTime.Compare(SavesManager.getI.GetStartedLastTimerData(), System.DateTime.Now) > 0)
			{
				TimeSpan ts = SavesManager.getI.GetStartedLastTimerData().Subtract(System.DateTime.Now);
				// Uses only the Minutes and Seconds components, so 1 h 5 min 3 s remaining
				// displays as "05:03".
				timeTimer = String.Format("{0:D2}:{1:D2}",
					ts.Minutes, ts.Seconds);

				yield return new WaitForSeconds(1f);
			}
			else break;
		};
		// Reached once the stored date has passed; timerCompleteEvent then runs stopTimer, which
		// sets timeTimer to "FULL".
		NotificationCenter.getI.postNotification(TIMER_COMPLETE, this);
	}

	public   static IEnumerator WaitAndPrint(float waitTime) 
	{
		// Only waits waitTime seconds.
		yield return new WaitForSeconds(waitTime);
	}
	
	/// <summary>
	/// событие окончания таймера
	/// </summary>
	private void timerCompleteEvent(UnityEngine.Object arg)
	{
		stopTimer ();
	}

	void InitListeners() 
	{
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
		Debug.Log ("InitListeners");
	}


	

    public void InitRewardedVideo()
    {
    }

    public void ShowRewardedVideoAd(string scene)
	{

		// Shows nothing when no video is available. Otherwise it clears the force flag and
		// restarts the delay window before showing, so the next interstitial is held back.
		if (IronSource.Agent.isRewardedVideoAvailable())
		{
			isShowRewarded = true;
			isShowAd = true;
			analiticsRewarded(scene);
			SavesManager.getI.isShowForceAD = false;
			SavesManager.getI.isDelayTimeDataBetweenLevelsActive = true;
			SavesManager.getI.SetStartDelayTimeDataBetweenLevels();
			IronSource.Agent.showRewardedVideo();
		}
	}

	public void ShowRewardedVideoAd2(string scene)
	{
		// Same as ShowRewardedVideoAd but without the availability check.
		isShowRewarded = true;
		isShowAd = true;
		analiticsRewarded(scene);
		SavesManager.getI.isShowForceAD = false;
		SavesManager.getI.isDelayTimeDataBetweenLevelsActive = true;
		SavesManager.getI.SetStartDelayTimeDataBetweenLevels();
		IronSource.Agent.showRewardedVideo();
	}

	public void InitInterstitialAd()
    {
	    if(SavesManager.getI.premiumGame) return;
        IronSource.Agent.loadInterstitial();
    }
	
	public void ShowInterstitialAd()
	{
        try
        {
           
	        // Premium games and chapter 0 return before the counter is incremented.
	        if (SavesManager.getI.premiumGame) return;
	        
	        if (Game.getI.currentChapter == 0) return;

	        // The counter increases even when the pending rewarded flag makes this call skip the
	        // interstitial.
	        InterstitialCounter++;
	        
	        if (isShowRewarded)
	        {
	            isShowRewarded = false;
	            return;
	        }
	        // Once the delay window's stored date has passed, the window closes and the next
	        // interstitial uses the force threshold.
	        if (SavesManager.getI.isDelayTimeDataBetweenLevelsActive == true && DateTime.Compare(SavesManager.getI.GetStartedLastDelayTimeDataBetweenLevels(), System.DateTime.Now) <= 0)
	        {
	            SavesManager.getI.isDelayTimeDataBetweenLevelsActive = false;
	            SavesManager.getI.isShowForceAD = true;
	        }

	        Debug.Log("show interstitial 1 " + SavesManager.getI.isShowForceAD + " " + InterstitialCounter + " " +  SavesManager.getI.getForceInterstitialBetwenLevels());

	        Debug.Log("show interstitial 2 " + SavesManager.getI.gettInterstitialBetwenLevels());

	        // Example: with a force threshold of 2 and a normal threshold of 4, the second call
	        // after an ad shows one when the force flag is set, and the fourth call shows one when
	        // it is not.
	        if (SavesManager.getI.isShowForceAD == true && InterstitialCounter >= SavesManager.getI.getForceInterstitialBetwenLevels())
	        {
	            showInterstishial();
	        }
	        else if (InterstitialCounter >= SavesManager.getI.gettInterstitialBetwenLevels())
	        {
	            showInterstishial();
	        }

        }
	    catch (Exception e)
	    {
	        // Any exception is logged and swallowed, so a failure never breaks the caller.
	        Debug.Log(e);
	    }
	}

	void showInterstishial()
    {
        
        Debug.Log("show interstitial 3");
        
        try
        {
        	// Clearing the force flag and restarting the delay window before showing keeps the
        	// forced threshold from applying again right away.
        	SavesManager.getI.isShowForceAD = false;
            SavesManager.getI.isDelayTimeDataBetweenLevelsActive = true;
            SavesManager.getI.SetStartDelayTimeDataBetweenLevels();
            
	        InterstitialCounter = 0;                
            IronSource.Agent.showInterstitial();
	    }
	    catch (Exception e)
	    {
	        Debug.Log(e);
	    }

    }
	
	
	
	public void ShowInterstitialAdMainMenu()
	{
	
        if (SavesManager.getI.premiumGame) return;
        
		// Shows only when the main-menu setting is on and getAvailableLevel(1, 4) returns true;
		// analytics are sent before the ad.
		if(SavesManager.getI.getInterstitialInMainMenu() == false) return;

		if(SavesManager.getI.getAvailableLevel(1, 4) == true)
		{
			Debug.Log("Уровень открыт");
			GoogleAnalytics.SendEventAnalytics("InterstitialAds_AfterMainMenu_IsRun", "MainMenu", "Scene");
			var parameters = new Dictionary<string, object>();
			parameters["Scene "] = "MainMenu";
			UnityAnalyticsIntegration.CustomEvent("InterstitialAds_AfterMainMenu_IsRun", parameters);
			IronSource.Agent.showInterstitial();
		}
	}

    void InterstitialAdLoadFailedEvent (IronSourceError error) 
    {     
    	AddFailed(error);
    }

    void InterstitialAdShowSucceededEvent () 
    {
    }

    void InterstitialAdShowFailedEvent (IronSourceError error) 
    {         
         AddFailed (error);
    }

    void InterstitialAdClosedEvent () 
    {
    	AdClose();
    }

    void InterstitialAdOpenedEvent () 
    {        
        AdStart();
    }

    void RewardedVideoAdOpenedEvent () 
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
        AdStart();
    }
    
    void AdStart()
    {
        // Setting timeScale to 0 freezes time-based gameplay while the ad is on screen; AdClose
        // sets it back to 1.
        Time.timeScale = 0f;
        sPause ();
        // Null check avoids raising the event when nobody has subscribed.
        if (ShowAd != null)
            ShowAd();
    }

	void RewardedVideoAdClosedEvent () 
	{
	    Debug.Log("RewardedVideoAdClosedEvent");
	    AdClose ();
	}
	
	void AdClose()
	{
		Time.timeScale = 1f;
		isShowAd = false;
		// Music is resumed through sUnPause; HideAd is not raised here but on the reward event.
		sUnPause ();
	}

	void RewardedVideoAdRewardedEvent (IronSourcePlacement placement)
	{
		Debug.Log("RewardedVideoAdRewardedEvent");
		if (HideAd != null)
				HideAd();
	}

	void RewardedVideoAdShowFailedEvent (IronSourceError error)
	{
		AddFailed (error);		
	}

	void AddFailed(IronSourceError error)
	{
		if (ErrorAd != null)
			ErrorAd();
		Debug.Log ("[FAILED AD]" + error.getDescription ());
	}

	void listenerAd(string adState, string adTag)
	{
		// Maps string ad states to the same actions as the IronSource handlers. Unlike AdStart,
		// "show" does not pause music; that happens only on "audio_starting".
		if (adState.Equals ("show"))
		{
			Time.timeScale = 0f;
			if (ShowAd != null)
				ShowAd();
		}
		if (adState.Equals ("hide")) 
		{
			Time.timeScale = 1f;
			isShowAd = false;
			if (HideAd != null)
				HideAd();
		}
		if (adState.Equals ("click")) {
		}
		if (adState.Equals ("failed")) {
			if (ErrorAd != null)
				ErrorAd();
			Debug.Log ("[FAILED AD]" + adState + " " + adTag);
		}

		if(adState.Equals("available"))
		{}

		if (adState.Equals ("fetch_failed")) {
		}

		if (adState.Equals ("audio_starting")) {
		    sPause ();	    
		}
		if (adState.Equals ("audio_finished")) {
		    sUnPause ();
		}
	}


	void sPause ()
	{
		// Music is switched only when the music setting is on, so music the player turned off
		// stays off.
		if(SavesManager.getI.getMusic() == true)
		{
		    GameMusicController_new.GetI().switchMusicState(false);
		}
		Debug.Log ("[audio_starting AD]");
	}

	void sUnPause ()
	{
		if(SavesManager.getI.getMusic() == true)
		{
		    GameMusicController_new.GetI().switchMusicState(true);
		}
		Debug.Log ("[audio_finished AD]");
	}

	
	/// <summary>
	/// google analitics
	/// </summary>
    void analiticsRewarded(string scene)
	{
		if (scene == "level")
		{
			// Example: level 7 of chapter 2 is reported as "Level_07_2".
			GoogleAnalytics.SendEventAnalytics ("VideoAds_ShowStars_IsRun", "Level_" + getL() + "_" + Game.getI.currentChapter.ToString(), "LevelName");
			var parameters = new Dictionary<string, object>();
			parameters["LevelName"] = "Level_" + getL() + "_" + Game.getI.currentChapter.ToString();
			UnityAnalyticsIntegration.CustomEvent("VideoAds_ShowStars_IsRun", parameters);
		}
		else if (scene == "restore_lives")
		{
			// Sends the current lives count. Any scene value other than "level" or "restore_lives"
			// sends nothing.
			GoogleAnalytics.SendEventAnalytics ("VideoAds_RestoreLives_IsRun", SavesManager.getI.getLife().ToString(), "NumLives");
			var parameters = new Dictionary<string, object>();
			parameters["NumLives "] = SavesManager.getI.getLife();
			UnityAnalyticsIntegration.CustomEvent("VideoAds_RestoreLives_IsRun", parameters);
		}
		else if (scene == "roulette"){}
	}

	void analiticsInterstitial()
	{
	}

	private string getL(){
		int value = Game.getI.currentLevel;
		// Pads single digits: 7 becomes "07", 12 stays "12".
		if (value < 10) return "0" + value.ToString();
		else return value.ToString();
	}

	public void removeTimer()
	{
		// Stops only the coroutine; the callback registration and the active flag are left
		// unchanged.
		if (timercourotine!=null) {StopCoroutine(timercourotine);}
	}

	public void OnDisable() 
	{ 
		// Cleanup runs only when enabled still reads true at this point.
		if (this.enabled) 
		{
			NotificationCenter.getI.removeCallback(TIMER_COMPLETE, timerCompleteEvent);
			if (timercourotine!=null) {StopCoroutine(timercourotine);}
		}
	}

	public void OnDestroy()
	{
		// Released even when the component was disabled first, which skipped OnDisable's cleanup.
		NotificationCenter.getI.removeCallback(TIMER_COMPLETE, timerCompleteEvent);
		if (timercourotine!=null) {StopCoroutine(timercourotine);}
	}
}
