/*
 * Changes scenes through one shared instance that stores the target level name, reload flag and
 * isBlack flag, then loads "preload_scene" asynchronously with the game clock reset. The
 * destination only shows through the read-only properties. The constructor subscribes to three
 * NotificationCenter events, so level reload, level-menu and next-level requests can arrive as
 * notifications as well as direct calls.
 */
using UnityEngine;

public class GlobalScenesManager
{

    /// <summary>
    /// The field initializer builds the first instance, which runs the constructor's subscriptions.
    /// Each later construction replaces the instance returned by `instance` and subscribes again.
    /// </summary>
    private static GlobalScenesManager _instance = new GlobalScenesManager();

    private bool _isReloaded;
    private bool _isBlack;
    /// <summary>
    /// Stays "none" until a load method sets it.
    /// </summary>
    private string _currentLevel = "none";


    public GlobalScenesManager()
    {
        _instance = this;
        NotificationCenter.getI.addCallback("reload_level", reloadCurrentLevel);
        NotificationCenter.getI.addCallback("to_levels_menu", toLevelsMenu);
        NotificationCenter.getI.addCallback("to_next_level", toNextLevel);
    }

    public static GlobalScenesManager instance
    {
        get
        {
            return _instance;
        }
    }

    public string currentLevel
    {
        get
        {
            return _currentLevel;
        }
    }

    public bool isReloaded
    {
        get
        {
            return _isReloaded;
        }
    }

    public bool isBlack
    {
        get
        {
            return _isBlack;
        }
    }

    public void loadLevelWithName(string name_in)
    {
        _currentLevel = name_in;
        _isReloaded = false;
        loadScene();
    }

    void reloadCurrentLevel(object sender_in)
    {
        // Reads the scene Unity currently has loaded, not the stored name.
        _currentLevel = Application.loadedLevelName;
        _isReloaded = true;
        loadScene();
    }

    void loadScene()
    {
        // Resets the clock so a paused game (timeScale 0) does not carry into the next scene.
        Time.timeScale = 1f;
        Application.LoadLevelAsync("preload_scene");
    }

    public void toLevelsMenu(object sender)
    {
        _isReloaded = false;
        // In chapter 0 this always goes to the rooms menu. It moves to chapter 1 only when room
        // 1's save has is_available exactly "true".
        if (Game.getI.currentChapter == 0)
        {
            if (SavesManager.getI.getRoomSaves(1).Attributes["is_available"].Value == "true")
                Game.getI.currentChapter = 1;

            toRoomsMenu(this);
        }
        else
        {
            SavesManager.getI.ClearDeadThreeTimes();

            _currentLevel = "choose_levels";
            loadScene();
        }
    }

    public void toRoomsMenu(object sender)
    {
        _isReloaded = false;
        _currentLevel = "choose_rooms";
        loadScene();
    }

    public void toMainMenu(object sender)
    {
        _isReloaded = false;
        _currentLevel = "main_menu";
        loadScene();
    }

    public void toPuzzleMenu(object sender)
    {
        _isReloaded = false;
        _currentLevel = "Puzzle";
        loadScene();
    }

    public void toShopMenu(object sender)
    {
        _isReloaded = false;
        // Skips the preload scene and leaves _currentLevel unchanged.
        Time.timeScale = 1f;
        Application.LoadLevelAsync("Shop");
    }

    public void toRouletteScene(object sender)
    {
        _isReloaded = false;
        _currentLevel = "NewRoulette";
        loadScene();
    }

    // Загружает уровень из конфига
    void toNextLevel(object sender_in)
    {
        _isReloaded = false;
        _isBlack = false;

        // Finishing level 4 of chapter 0 moves to chapter 1, level 0 and opens the rooms menu
        // instead of loading a level.
        if (Game.getI.currentChapter == 0 && Game.getI.currentLevel == 4) {
            Game.getI.currentChapter = 1;
            Game.getI.currentLevel = 0;
            toRoomsMenu (this);
            return;
        }

        // Level 25 loads "Comics" directly without advancing the level, and level 30 returns to
        // the menu. Otherwise, for example, chapter 2 level 7 becomes level 8, and the path comes
        // from the config entry (2, 8).
        if (Game.getI.currentLevel == 25)
        {
            Application.LoadLevelAsync("Comics");
        }
        else if (Game.getI.currentLevel == 30)
        {
            toLevelsMenu(this);
        }
        else
        {
            Game.getI.currentLevel++;
            _currentLevel = LevelsConfigManager.getI.getLevelConfig(Game.getI.currentChapter, Game.getI.currentLevel).Attributes["path"].Value;
            loadScene();
        }
    }

    // Загружает уровень из конфига
    public void loadLevel(bool isBlack_in = false)
    {
        // Unlike toNextLevel, this loads Game's current chapter and level without changing them.
        _isBlack = isBlack_in;
        _currentLevel = LevelsConfigManager.getI.getLevelConfig(Game.getI.currentChapter, Game.getI.currentLevel).Attributes["path"].Value;
        loadScene();
    }
}
