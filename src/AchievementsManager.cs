/*
 * Keeps achievements in two places: the platform service, reached through GameServices and Social,
 * and a local XML document whose achievement nodes carry name, count, percent, complete and
 * validation attributes. The check methods and CounterToAchievements call achievementUnlocked, and
 * its success callback updates the matching local node. The XML is loaded lazily, from the saved
 * copy or a bundled template, and is kept in memory with saves at chosen steps. Login status lives
 * in SavesManager as a code that Authenticate reads and that the login handlers and CheckStatus
 * write.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using EasyMobile;
using UnityEngine.SocialPlatforms;

public class AchievementsManager {
	private XmlDocument _AchievementXML = null;
	/// <summary>
	/// Created eagerly, so every caller of instance shares this object and its cached XML.
	/// </summary>
	private static AchievementsManager _instance = new AchievementsManager();

	public AchievementsManager() {
	}

	public static AchievementsManager instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// Starts a login only when GameServices isn't initialized and the stored code is 0 or 1. The
	/// handlers set 1 on success and 2 on failure, so after a failure later calls do nothing until
	/// forceRetry resets the code to 0.
	/// </summary>
	public void Authenticate (bool forceRetry = false){
		Debug.Log ("Authenticate " + GameServices.IsInitialized());
		int loginAttempt = SavesManager.getI.login_atempt;
		if (forceRetry)
			loginAttempt = 0;

		if (!GameServices.IsInitialized ()) {
			if (loginAttempt == 0 || loginAttempt == 1) {
				GameServices.UserLoginSucceeded += OnUserLoginSucceeded;
				GameServices.UserLoginFailed += OnUserLoginFailed;
				GameServices.Init ();
			}
		}
	}

	/// <summary>
	/// Detaches both handlers before recording code 1, so a later Authenticate subscribes them
	/// afresh.
	/// </summary>
	void OnUserLoginSucceeded ()
	{
		Debug.Log ("User logged in successfully.");
		GameServices.UserLoginSucceeded -= OnUserLoginSucceeded;
		GameServices.UserLoginFailed -= OnUserLoginFailed;
		SavesManager.getI.login_atempt = 1;
	}

	void OnUserLoginFailed ()
	{
		Debug.Log ("User login failed.");
		GameServices.UserLoginSucceeded -= OnUserLoginSucceeded;
		GameServices.UserLoginFailed -= OnUserLoginFailed;
		SavesManager.getI.login_atempt = 2;
	}

	/// <summary>
	/// Overwrites the stored code from the current init state, replacing any earlier failure code.
	/// </summary>
	internal void CheckStatus ()
	{
		if(GameServices.IsInitialized ())
			SavesManager.getI.login_atempt = 1;
		else
			SavesManager.getI.login_atempt = 2;
	}

	private void onProcessAuthentication(bool success) {
		Debug.Log("onProcessAuthentication: " + success);
	}

	public bool GetAuthenticated() {				
		return GameServices.IsInitialized();
	}

	/// <summary>
	/// percents defaults to 100, which marks the node complete on success. localName names the XML
	/// node when it differs from the platform ID. Errors thrown while starting the report are
	/// caught and logged.
	/// </summary>
	public void achievementUnlocked(string achievementID, float percents = 100.0f, string localName = null) {
		Debug.Log (achievementID + " " + percents);
		try {
            // Parsed as (authenticated == true) == false, so this returns when the user isn't
            // authenticated.
            if (Social.localUser.authenticated == true == false)
                return;
		
			// A success marks the local node (the counter's name, when a counter reports) validated and,
			// at 100 percent, complete; updateAchievementXML saves the file.
			Social.ReportProgress (achievementID, percents, (bool success) => {
				if (success) {
					Debug.Log ("Successfully reported progress");
					string node = localName ?? achievementID;
					writeValidation(node);
					// The count comes from the node's own attribute, so it is written back
					// unchanged; writeCount saves the file.
					updateAchievementXML(node, System.Convert.ToInt32(localAchievementCount(node)), percents);
				} else {
					Debug.Log ("Failed to report progress");
				}
			});
		} catch {
			Debug.Log ("Horrible things happened! Achievement manager!!!");
		}
	}

	public void achievementIncrementUnlocked(string achievementID, int steps) {
		try {
		} catch {
			Debug.Log ("Horrible things happened! Achievement manager!!!");
		}
	}

	/// <summary>
	/// Falls back to a non-forced login, so nothing is shown on that call.
	/// </summary>
	public void showAchievementsManager() {
		if(GameServices.IsInitialized())
			GameServices.ShowAchievementsUI ();
		else
			Authenticate(false);
	}
		
	public void ResetAllAchievements() {
		if (Social.localUser.authenticated) {
			WWW wwwResetAchievements = new WWW("https://www.googleapis.com/games/v1management/achievements/reset");
		}
	}
	void onAllAchievementsReset (bool success){
		Debug.Log ("----> onAllAchievementsReset: " + success);
	}

	/// <summary>
	/// Every XML helper goes through this property, so the first one used triggers loadDocument.
	/// </summary>
	private XmlDocument AchievementXML {
		get {
			if(_AchievementXML == null)
				loadDocument ();
			return _AchievementXML;
		}
	}
	/// <summary>
	/// Prefers the copy in persistentDataPath and falls back to the achievements_template text
	/// asset. It saves at once, so the template reaches disk on first load. With XmlResolver
	/// cleared, no external resources are fetched while parsing.
	/// </summary>
	public void loadDocument() {
		Debug.Log ("load achievements xml document");
		if(File.Exists(Application.persistentDataPath + "/achievements.xml")) {
			_AchievementXML = new XmlDocument ();
			_AchievementXML.XmlResolver = null;
			_AchievementXML.Load(Application.persistentDataPath + "/achievements.xml");
		} else {
			TextAsset txt = (TextAsset)Resources.Load("achievements_template", typeof(TextAsset));
			string content = txt.text;
			_AchievementXML = new XmlDocument ();
			_AchievementXML.XmlResolver = null;
			// _AchievementXML is already set, so this property read doesn't recurse into
			// loadDocument.
			AchievementXML.LoadXml(content);
		}
		saveDocument ();
	}
	/// <summary>
	/// File.Delete does nothing when the file is missing, so the first save works too.
	/// </summary>
	private void saveDocument(){
		File.Delete(Application.persistentDataPath + "/achievements.xml");
		AchievementXML.Save (Application.persistentDataPath + "/achievements.xml");
	}
	/// <summary>
	/// The name must match a node, because returnNodeByName gives null otherwise. complete is set
	/// only on an exact 100.0f, so 99.9 leaves it alone. writeCount saves before writePercent runs,
	/// so the new percent stays in memory until the next save, such as UpdateSave.
	/// </summary>
	private void updateAchievementXML(string achivementId, int count, float percent) {
		XmlNode achievementNode = returnNodeByName(achivementId);
		if (percent == 100.0f)
			achievementNode.Attributes ["complete"].Value = "true";
		writeCount (achivementId, count);
		writePercent (achivementId, percent);
	}
	public void UpdateSave() {
		saveDocument();
	}
	public bool localAchievementComplete(string value){
		XmlNode achievementNode = returnNodeByName(value);
		return MyToBoolean(achievementNode.Attributes["complete"].Value);
	}
	/// <summary>
	/// count is returned as raw text for callers to parse with Convert.ToInt32.
	/// </summary>
	public string localAchievementCount(string value){
		XmlNode achievementNode = returnNodeByName(value);
		return achievementNode.Attributes["count"].Value;
	}
	public bool localAchievementValidation(string value){
		XmlNode achievementNode = returnNodeByName(value);
		return MyToBoolean(achievementNode.Attributes["validation"].Value);
	}
	public void writeCount(string value, int count) {
		XmlNode achievementNode = returnNodeByName (value);
		achievementNode.Attributes ["count"].Value = System.Convert.ToString (count);
		saveDocument ();
	}
	/// <summary>
	/// Neither this nor writePercent saves; the change waits for a later save.
	/// </summary>
	public void writeValidation(string value) {
		XmlNode achievementNode = returnNodeByName (value);
		achievementNode.Attributes ["validation"].Value = "true";
	}
	public void writePercent(string value, float count) {
		XmlNode achievementNode = returnNodeByName (value);
		achievementNode.Attributes ["percent"].Value = System.Convert.ToString(count);
	}
	/// <summary>
	/// Scans all achievement elements at any depth in document order. It returns the first whose
	/// name attribute equals NodeName exactly, or null when none does.
	/// </summary>
	private XmlNode returnNodeByName(string NodeName) {
		XmlNodeList achievementNodeList = AchievementXML.SelectNodes("//achievement");
		foreach (XmlNode requestUsersTask in achievementNodeList)
		{
			if(requestUsersTask.Attributes["name"].Value == NodeName)
				return requestUsersTask;
		}
		return null;
	}

	/// <summary>
	/// True once a node is both complete and validated, as a successful report at 100 percent
	/// leaves it.
	/// </summary>
	private bool isReturnAchievements(string name){
		if (localAchievementComplete(name) && localAchievementValidation(name))
			return true;
		return false;
	}

	/// <summary>
	/// Adds one to the stored count and reports when that name's threshold is reached. For example,
	/// Crab_10_Times stored as 9 becomes 10 and reports. Past the threshold each call reports again
	/// until the node is complete and validated. Names outside the switch are only counted, and the
	/// new count is saved either way.
	/// </summary>
	public void CounterToAchievements(string nameValue) {
		int count = 0;
		if (isReturnAchievements (nameValue))
			return;
		count = System.Convert.ToInt32 (localAchievementCount (nameValue));
		count++;
		switch(nameValue) {
		case "Lizzard_10_Times":
			if(count >= 10)
				achievementUnlocked("ACHIEVEMENT_ID_LIZZARD_10_TIMES", 100.0f, nameValue);
			break;
		case "Crab_10_Times":
			if(count >= 10)
				achievementUnlocked("ACHIEVEMENT_ID_CRAB_10_TIMES", 100.0f, nameValue);
			break;
		case "Pit_10_Times":
			if(count >= 10)
				achievementUnlocked("ACHIEVEMENT_ID_PIT_10_TIMES", 100.0f, nameValue);
			break;
		case "Ghosts_20_Times":
			if(count >= 20)
				achievementUnlocked("ACHIEVEMENT_ID_GHOSTS_20_TIMES", 100.0f, nameValue);
			break;
		case "Frog_10_Times":
			if(count >= 10)
				achievementUnlocked("ACHIEVEMENT_ID_FROG_10_TIMES", 100.0f, nameValue);
			break;
		case "Fire_10_Times":
			if(count >= 10)
				achievementUnlocked("ACHIEVEMENT_ID_FIRE_10_TIMES", 100.0f, nameValue);
			break;
		case "Ice_Blocks_200_Times":
			if(count >= 200)
				achievementUnlocked("ACHIEVEMENT_ID_ICE_BLOCKS_200_TIMES", 100.0f, nameValue);
			break;
		case "Hockey_Star":
			Debug.Log (count);
			if(count >= 10)
				achievementUnlocked("ACHIEVEMENT_ID_HOCKEY_STAR", 100.0f, nameValue);
			break;
		case "New_Ace_Age":
			Debug.Log (count);
			if(count >= 5) {
				Debug.Log ("Sdsdf");
				achievementUnlocked("ACHIEVEMENT_ID_NEW_ACE_AGE", 100.0f, nameValue);
			}
			break;
		}
		writeCount (nameValue, count);
	}

	/// <summary>
	/// Chapter 0 ends its check at level 4, and chapters 1 to 4 at level 25. With no localName,
	/// success updates the XML node named by the ID itself.
	/// </summary>
	public void checkLevelAchievements() {
		if(Game.getI.currentChapter == 0 && Game.getI.currentLevel == 4)
			achievementUnlocked("ACHIEVEMENT_ID_LEVEL_CHAPTER_0");
		if(Game.getI.currentChapter == 1 && Game.getI.currentLevel == 25)
			achievementUnlocked("ACHIEVEMENT_ID_LEVEL_CHAPTER_1");
		if(Game.getI.currentChapter == 2 && Game.getI.currentLevel == 25)
			achievementUnlocked("ACHIEVEMENT_ID_LEVEL_CHAPTER_2");
		if(Game.getI.currentChapter == 3 && Game.getI.currentLevel == 25)
			achievementUnlocked("ACHIEVEMENT_ID_LEVEL_CHAPTER_3");
		if(Game.getI.currentChapter == 4 && Game.getI.currentLevel == 25)
			achievementUnlocked("ACHIEVEMENT_ID_LEVEL_CHAPTER_4");
	}

	/// <summary>
	/// Each call reports every threshold met, with no local check of earlier success. For example,
	/// 120 stars reports both 50 and 100. Each chapter needs 90 stars and sends an analytics event
	/// on every call.
	/// </summary>
	public void checkStarsAchievements() {
		if (SavesManager.getI.getNumOfCollectedStarsInChapter (1) >= 90) {
			UnityAnalyticsIntegration.CustomStringEvent("Collected_90_Stars", "ChapterNumber", "Chapter1");
			achievementUnlocked("ACHIEVEMENT_ID_STARS_CHAPTER_1");
		}
		if (SavesManager.getI.getNumOfCollectedStarsInChapter (2) >= 90) {
			UnityAnalyticsIntegration.CustomStringEvent("Collected_90_Stars", "ChapterNumber", "Chapter2");
			achievementUnlocked("ACHIEVEMENT_ID_STARS_CHAPTER_2");
		}
		if (SavesManager.getI.getNumOfCollectedStarsInChapter (3) >= 90) {
			UnityAnalyticsIntegration.CustomStringEvent("Collected_90_Stars", "ChapterNumber", "Chapter3");
			achievementUnlocked("ACHIEVEMENT_ID_STARS_CHAPTER_3");
		}
		if (SavesManager.getI.getNumOfCollectedStarsInChapter (4) >= 90) {
			UnityAnalyticsIntegration.CustomStringEvent("Collected_90_Stars", "ChapterNumber", "Chapter4");
			achievementUnlocked("ACHIEVEMENT_ID_STARS_CHAPTER_4");
		}

		if(SavesManager.getI.getNumOfCollectedStars() >= 50)
			achievementUnlocked("ACHIEVEMENT_ID_STARS_50");
		if(SavesManager.getI.getNumOfCollectedStars() >= 100)
			achievementUnlocked("ACHIEVEMENT_ID_STARS_100");
		if(SavesManager.getI.getNumOfCollectedStars() >= 150)
			achievementUnlocked("ACHIEVEMENT_ID_STARS_150");
		if(SavesManager.getI.getNumOfCollectedStars() >= 200)
			achievementUnlocked("ACHIEVEMENT_ID_STARS_200");
		if(SavesManager.getI.getNumOfCollectedStars() >= 250)
			achievementUnlocked("ACHIEVEMENT_ID_STARS_250");
		if(SavesManager.getI.getNumOfCollectedStars() >= 300)
			achievementUnlocked("ACHIEVEMENT_ID_STARS_300");
		if(SavesManager.getI.getNumOfCollectedStars() >= 350)
			achievementUnlocked("ACHIEVEMENT_ID_STARS_350");
	}

	/// <summary>
	/// Follows the star pattern, needing 12 puzzle items in each of chapters 1 to 4.
	/// </summary>
	public void checkPuzzleAchievements() {
		if (SavesManager.getI.getNumCollectedPuzzleItems (1) >= 12) {
			UnityAnalyticsIntegration.CustomStringEvent("Puzzle_Complete", "ChapterNumber", "Chapter1");
			achievementUnlocked ("ACHIEVEMENT_ID_PUZZLE_CHAPTER_1");
		}
		if (SavesManager.getI.getNumCollectedPuzzleItems (2) >= 12) {
			UnityAnalyticsIntegration.CustomStringEvent("Puzzle_Complete", "ChapterNumber", "Chapter2");
			achievementUnlocked ("ACHIEVEMENT_ID_PUZZLE_CHAPTER_2");
		}
		if (SavesManager.getI.getNumCollectedPuzzleItems (3) >= 12) {
			UnityAnalyticsIntegration.CustomStringEvent("Puzzle_Complete", "ChapterNumber", "Chapter3");
			achievementUnlocked ("ACHIEVEMENT_ID_PUZZLE_CHAPTER_3");
		}
		if (SavesManager.getI.getNumCollectedPuzzleItems (4) >= 12) {
			UnityAnalyticsIntegration.CustomStringEvent("Puzzle_Complete", "ChapterNumber", "Chapter4");
			achievementUnlocked ("ACHIEVEMENT_ID_PUZZLE_CHAPTER_4");
		}
	}

	/// <summary>
	/// The match is case-insensitive, and any text other than "true" gives false.
	/// </summary>
	private bool MyToBoolean(string value)
	{
		switch (value.ToLower())
		{
		case "true":
			return true;
		case "false":
			return false;
		default:
			return false;
		}
	}

	void OnApplicationQuit() {
	}
}
