/*
 * Holds the current game position. The static instance is replaced by each newly constructed Game,
 * the chapter is read from and written to SavesManager, the level field starts at 4, and the skin
 * is read from the saved skins XML on every access.
 */
using System.Xml;

public class Game {
	private static Game mgr = new Game();
	
	public static string lastSceneForRoulette = "";
	public static string lastLevelName = "";
	
	public Game() {
		mgr = this;
	}
	public static Game getI {
		get {
			return Game.mgr;
		}
	}
	
	
	private string _currentSkin = "";
	public string currentSkin {
		get {
			
			getSkinsConfig();
			return _currentSkin;
		}
	}
	
	private void getSkinsConfig() {
		
		XmlNode config = SavesManager.getI.getSkinsNewConfig();
		
		XmlNode node  = config.SelectSingleNode("./@current_skin");
		_currentSkin = node.Value;
		
	}
	
	public int currentChapter {
		get {
				return SavesManager.getI.getCurrentChapter();
		}
		set {
			SavesManager.getI.setCurrentChapter(value);
		}
	}
	
	public int currentLevel = 4;
}
