/*
 * Picks background music and plays it through the EventSounds component on the same object. Start
 * registers the scene-change and level-music notifications. Update waits for the
 * PlaylistController to report ready, then plays the menu theme once if music is on. Scenes listed
 * in namescenes map to "main_menu" and any other scene maps to "chapter_" plus the chapter number.
 * The handlers compare against LastMusic so the track already playing is not started again.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections.Generic;

public class GameMusicController_new : MonoBehaviour
{
	private EventSounds eventSounds;
	private PlaylistController controller;
	private bool afterStart = false;
	/// <summary>
	/// Scenes that use the menu track; IsLevel and getMusicInScene treat any scene outside this
	/// list as a game level.
	/// </summary>
	private List <string> namescenes = new List <string>{"main_menu", "choose_rooms", "choose_levels", "Comics", "Puzzle", "preload_scene"};
	
	public string LastMusic = string.Empty;
	public string LastScene = string.Empty;
	public string CurrentScene = string.Empty;


	private void Start ()
	{
		eventSounds = GetComponent<EventSounds> ();
		controller = GetComponent<PlaylistController> ();
		
		NotificationCenter.getI.addCallback("will_change_scene", changeScene);
		NotificationCenter.getI.addCallback("PlayLevelMusic", PlayLevelMusic);
	}

	private void AfterStart ()
	{
			
			
		GetCurrentScene ();
		if (SavesManager.getI.getMusic ()) {
			CallAction ("main_menu");
		}
	}

	private void Update ()
	{
		// The afterStart flag makes AfterStart run only on the first frame the controller is
		// ready.
		if (GetComponent<PlaylistController>().ControllerIsReady && !afterStart) {
			afterStart = true;
			AfterStart ();
			return;
		}
		
	}

	public void CallAction (string _name)
	{
		
		LastMusic = _name;
		eventSounds.ReceiveEvent (_name, Vector3.zero);
	}

	/// <summary>
	/// Reuses the object named PlaylistController, or instantiates the Audio/PlaylistController
	/// prefab and renames it so later lookups find it.
	/// </summary>
	public static GameMusicController_new GetI ()
	{
		GameMusicController_new gmc;
		if (GameObject.Find ("PlaylistController")) {
			gmc = (GameObject.Find ("PlaylistController") as GameObject).GetComponent<GameMusicController_new> ();
		} else {
			Object obj = Resources.Load ("Audio/PlaylistController");
			GameObject go = Instantiate (obj) as GameObject;
                
			go.name = "PlaylistController";
			gmc = go.GetComponent<GameMusicController_new> ();	
		}
		return gmc;
	}
	
	//listeners
	
	//scene change handler
	private void changeScene (object sender_in)
	{
		LastScene = Application.loadedLevelName;
		CurrentScene  = GlobalScenesManager.instance.currentLevel;
		// Only a switch into a menu-track scene plays music here: moving from a level to main_menu
		// while LastMusic is "chapter_1" plays "main_menu".
		if (SavesManager.getI.getMusic () && CurrentScene != LastScene && getMusicInScene (CurrentScene) != LastMusic && getMusicInScene (CurrentScene) == "main_menu") {
			singSongInLevel ();
		}
		
	}
	
	//	new play lite methods
	private void PlayLevelMusic (object sender_in)
	{
		// Uses the CurrentScene and LastScene set by the latest changeScene call, so a level
		// reached from a menu plays its chapter track.
		if (SavesManager.getI.getMusic () && CurrentScene != LastScene && getMusicInScene (CurrentScene) != LastMusic) {
			singSongInLevel ();
		}
	}
	
	private void checkNewMusicSong ()
	{

	
		foreach (string name in namescenes)
			if (name == GlobalScenesManager.instance.currentLevel) {
			if(name=="Comics"){
				if(Game.getI.currentLevel==0){
					CallAction ("intro" + Game.getI.currentChapter);
				}
				else if(Game.getI.currentLevel==25){
				CallAction ("outro" + Game.getI.currentChapter);
			}
		}
			
			
						return;
			}
			CallAction ("chapter_" + Game.getI.currentChapter);
			return;
		}
	
	public void switchMusicState (bool state)
	{
		if (state) {
			if (checkLastMusic ()) {
				CallAction ("music_resume");
				LastMusic = getMusicInScene (CurrentScene);
			}
			
		} else {
			LastScene = GetCurrentScene ();
			CallAction ("music_pause");
		}
	}
	
	private bool checkLastMusic ()
	{
		
		// If the scene changed while paused, that scene's own track starts and the resume is
		// skipped.
		if (GetCurrentScene () != LastScene) {
			if (IsLevel ()) {
				CallAction ("chapter_" + Game.getI.currentChapter);
			} else {
				CallAction ("main_menu");
			}
			return false;
		}
		return true;
	}
	
	
	private void singSongInLevel ()
	{
		CallAction (getMusicInScene (CurrentScene));

	}
	
	private string GetCurrentScene ()
	{
		CurrentScene = Application.loadedLevelName;
		return CurrentScene;
	}
	
	private bool IsLevel ()
	{
		foreach (string name in namescenes)
			if (name == Application.loadedLevelName) {
				return false;
			}
		return true;
	}
	
	private string getMusicInScene(string n_scene)
	{
		foreach (string name in namescenes)
			if (n_scene == name)
				return "main_menu";
		
		
		return "chapter_" + Game.getI.currentChapter;
	}

	//end new play in lite
}
