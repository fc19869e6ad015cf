/*
 * Holds per-level state: inspector settings, puzzle data read from the level config and save XML,
 * and star and puzzle progress raised by notifications. Awake registers the collect handlers and
 * OnDestroy removes them. Start spawns EventSounds if the scene lacks it, then requests level
 * music. The SecretButton save flag overrides the reported stars and puzzle state.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Xml;
using DarkTonic.MasterAudio;


public class LevelParams : MonoBehaviour
{
		public bool isForceChapter = false;
		public Boolean enableSoundsInLevel = false;

		public float Chapter = 0;
		
		public bool bobBeginOnEnter = true;

		public bool toShowDebug = true;

		public bool toOpenDoor = true;

		[HideInInspector]
		public bool isLevelWithPuzzle = false;

		[HideInInspector]
		public int numOfPuzzle = 0;
		[HideInInspector]
		public bool isPuzzleWasTakedBefore = false;

		public string lang = string.Empty;

		private int _numOfFoundedStars = 0;
		private bool _isPuzzleCollected = false;
		private bool _isHelped = false;

		public int getNumOfStars ()
		{
				// With SecretButton set, the level reports the full three stars regardless of the
				// counter.
				if (SavesManager.getI.SecretButton)
						return 3;
				return _numOfFoundedStars;
		}

		public Boolean getIsPuzzleCollected ()
		{
				// With SecretButton set, the puzzle counts as collected exactly when this level
				// has one.
				if (SavesManager.getI.SecretButton) {
						if (isLevelWithPuzzle)
								return true;
						else
								return false;
				}
		
				return _isPuzzleCollected;
		}

		public Boolean isHelped {
				get {
						return _isHelped;
				}
				set {
						_isHelped = value;
				}
		}


		
		private void Awake ()
		{
				NotificationCenter.getI.addCallback ("star_collected", starCollected);
				NotificationCenter.getI.addCallback ("puzzle_collected", puzzleCollected);
		
				// Runs in Awake so the puzzle fields are filled before any Start reads them.
				checkLevelConfig ();
		}
		
		private void Start ()
		{


					checkDebug ();

			
				if (GameObject.Find ("EventSounds") == null) {
						GameObject objEvents = GameObject.Instantiate (Resources.Load ("Audio/EventSounds")) as GameObject;
						objEvents.name = "EventSounds";
						SoundsManager.getI ().callAction ("allsounds_unpause");
				} else {
						Debug.LogError ("Destroy gameobject in scene -> EventSounds");
				}
				if (GameObject.Find ("PlaylistController")) {
						// Lets the music controller pick the chapter track, then sends the fadeout
						// event to the playlist object.
						NotificationCenter.getI.postNotification ("PlayLevelMusic", null);
						(GameObject.Find ("PlaylistController") as GameObject).GetComponent<EventSounds> ().ReceiveEvent ("fadeout", Vector3.zero);
				}


		}



		//configuration of current level -> can be puzzle on it, puzzle taked before or not, etc.
		private void checkLevelConfig ()
		{
				//get information about puzzles from experience file
				XmlNode levelNode = LevelsConfigManager.getI.getLevelConfig (Game.getI.currentChapter, Game.getI.currentLevel);
				
				// A puzzle_part_num of -1 marks a level without a puzzle; any other value is the
				// part number.
				numOfPuzzle = Convert.ToInt32 (levelNode.Attributes ["puzzle_part_num"].Value);
				isLevelWithPuzzle = (numOfPuzzle == -1 ? false : true);
				XmlNode saveLevelNode = SavesManager.getI.getLevelSaves (Game.getI.currentChapter, Game.getI.currentLevel);
				// Both "true" and "new" count as taken before.
				isPuzzleWasTakedBefore = (saveLevelNode.Attributes ["puzzle_taked"].Value == "true" || saveLevelNode.Attributes ["puzzle_taked"].Value == "new");
				
		}


		//listeners

		//star collected handler
		private void starCollected (object sender_in)
		{
				_numOfFoundedStars++;

		}

		//puzzle collected handler
		private void puzzleCollected (object sender_in)
		{
				_isPuzzleCollected = true;
		}

		//return level script object
		public static LevelParams getInstance ()
		{
				// Expects the scene to hold an object named level_template carrying this
				// component.
				return (GameObject.Find ("level_template") as GameObject).GetComponent<LevelParams> ();
		}


		//destroy all listeners connected with current level script instance
		private void OnDestroy ()
		{
				NotificationCenter.getI.removeCallback ("star_collected", starCollected);
				NotificationCenter.getI.removeCallback ("puzzle_collected", puzzleCollected);
	
		}


		//some debug tools
		private void checkDebug ()
		{
				//Hide debug colliders
				checkCollidersDebug();
		}

		public void GetChapter(float value){
			// Writes the chapter to saves only when isForceChapter is set; the cast truncates, so
			// 2.7 becomes 2.
			if(isForceChapter)
					{
					SavesManager.getI.setCurrentChapter((int)value);
				}
						}
		
				private void Update () {
						// Runs every frame, so debug-tagged sprites that appear later are stripped
						// too.
						checkDebug();
				}
		
				private void checkCollidersDebug () {
						//Disable colliders debug on device
						if (Application.platform == RuntimePlatform.WindowsEditor ||
								Application.platform == RuntimePlatform.WindowsPlayer ||
								Application.platform == RuntimePlatform.OSXEditor ||
								Application.platform == RuntimePlatform.OSXPlayer)
								return;
					// Removes the tk2dSprite from each debug-tagged object on every platform
					// except the Windows and macOS editors and players.
					GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("debug");
					foreach (var item in gameObjects)
							Destroy(item.GetComponent<tk2dSprite>());
				}
}
