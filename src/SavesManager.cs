/*
 * Keeps the game's persistent state in three XML documents (level and room progress, preferences,
 * costumes) saved as files in one directory, plus many flags, counters and timer values kept in
 * PlayerPrefs, and values read from cached free-to-play settings. The static field mgr holds the
 * one shared instance. Its constructor picks the directory, and the documents load lazily: the
 * first read of saves, prefs or costumeXML runs loadSaves, which loads all three from disk or from
 * bundled templates and then writes them straight back. Mutating methods edit the in-memory XML
 * and call save, which rewrites all three files. A level result flows from saveLevelResults into
 * unlocking the next level, bonus levels and chapters, each compared against star totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class SavesManager
{
    /// <summary>
    /// Progress document: the first rooms element holds one child per chapter, and each chapter
    /// holds one child per level with stars, puzzle_taked, is_available and helped attributes. It
    /// also holds the puzzles element and prefs/current_chapter. It stays null until loadSaves
    /// runs.
    /// </summary>
    private XmlDocument _saves;
    /// <summary>
    /// Preferences document with lang, lang_is_choosed, music, sounds, cloud, okreview and
    /// chapter_N elements under prefs; booleans are stored as the text "True" or "False".
    /// </summary>
    private XmlDocument _prefs;
    /// <summary>
    /// Cached free-to-play settings, filled from f2pSettings.GetSavedSettings on the first read of
    /// F2PSettings unless the setter assigns them first.
    /// </summary>
    private f2pSettingsData _F2PSettings;
    /// <summary>
    /// Costume document whose skins element carries current_skin and has one child per skin with
    /// name and is_available attributes.
    /// </summary>
    private XmlDocument _costumeXML;
    private CrossPromoModel _crossPromo;

    /// <summary>
    /// Directory that holds saves.xml, prefs.xml and costumeXML.xml and their .tmp siblings; it is
    /// chosen once in the constructor and kept for the object's lifetime.
    /// </summary>
    private string persistentDataPath;
    
    /// <summary>
    /// Unlike most flags here, this one and the next live only in memory, so they start false on
    /// every launch.
    /// </summary>
    private bool _isDelayTimeDataBetweenLevelsActive;
    private bool _isShowForceAD;
    
    /// <summary>
    /// In-memory only; set and read through SetLevelFailed and GetLevelFailed.
    /// </summary>
    private bool isFailedInLevel;
    public string holidayName;


    /// <summary>
    /// Asks the current Android activity for its internal files directory through JNI, but keeps
    /// that path only when saves.xml already exists there; otherwise every read and write goes to
    /// Application.persistentDataPath.
    /// </summary>
    public SavesManager()
    {
        // Assigning here makes each newly built object the one getI returns.
        mgr = this;
        using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                persistentDataPath = currentActivity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
                Debug.Log("3 load " + persistentDataPath);
            }
        }

        // A fresh install has no saves.xml in the activity directory, so it takes this branch and
        // starts out in the Unity data path.
        if (!File.Exists(persistentDataPath + "/saves.xml"))
        {
            persistentDataPath = Application.persistentDataPath;
        }

        Debug.Log("5 load " + persistentDataPath);
    }

    /// <summary>
    /// Returns the shared instance created by the static initializer of mgr.
    /// </summary>
    public static SavesManager getI
    {
        get
        {
            return mgr;
        }
    }

    /// <summary>
    /// Touching this property, prefs or costumeXML while its field is null reloads all three
    /// documents and rewrites their files, because loadSaves always handles all three together.
    /// </summary>
    public XmlDocument saves
    {
        get
        {
            if (_saves == null)
            {
                loadSaves();
            }
            return _saves;
            
        }
    }

    public XmlDocument prefs
    {
        get
        {
            if (_prefs == null)
            {
                loadSaves();
            }
            return _prefs;

        }
    }

    /// <summary>
    /// The setter lets callers replace the cached settings; a null assigned here is reloaded from
    /// saved settings on the next read.
    /// </summary>
    public f2pSettingsData F2PSettings
    {
        get
        {
            if (_F2PSettings == null)
            {
                _F2PSettings = f2pSettings.GetSavedSettings();
            }
            return _F2PSettings;
        }
        set
        {
            _F2PSettings = value;
        }
    }

    public XmlDocument costumeXML
    {
        get {
            if(_costumeXML == null)
            {
                loadSaves();
            }
            return _costumeXML;
        }
    }

    /// <summary>
    /// Loaded once from CrossPromo.GetSaved and cached; no setter exists, so the value stays the
    /// same for the instance's lifetime.
    /// </summary>
    public CrossPromoModel CrossPromoSettings
    {
        get
        {
            if (_crossPromo == null)
            {
                _crossPromo = CrossPromo.GetSaved();
            }
            return _crossPromo;
        }
    }

    /// <summary>
    /// All three fields are set to empty documents before anything is read, so the property calls
    /// below (saves.LoadXml, prefs.LoadXml, costumeXML.LoadXml) and the later save call see
    /// non-null fields and do not reenter loadSaves.
    /// </summary>
    public void loadSaves()
    {
        _saves = new XmlDocument();
        _prefs = new XmlDocument();
        _costumeXML = new XmlDocument();

        bool saveTemp = false;
        bool prefTemp = false;
        bool freeTemp = false;

        if(!saveTemp)
        {
            Debug.Log("load saves from disk " + persistentDataPath);
            // Existing file wins; with no file the bundled saves_template resource supplies the
            // first state. Resources.Load returns null for a missing resource, so the template
            // must exist or reading .text throws.
            if(File.Exists(persistentDataPath + "/saves.xml"))
            {
                Debug.Log("1 load saves" + persistentDataPath + "/saves.xml");
                _saves.Load(persistentDataPath + "/saves.xml");
            }
            else
            {
                Debug.Log("2 load saves " + File.Exists(persistentDataPath + "/saves.xml"));
                TextAsset savestpl = Resources.Load<TextAsset>("saves_template");
                saves.LoadXml(savestpl.text);
            }
        }
        else
        {
            Debug.Log("saves loaded from cloud");
        }

        if(!prefTemp)
        {
            Debug.Log("load prefs from disk");
            if (File.Exists(persistentDataPath + "/prefs.xml"))
            {
                _prefs.Load(persistentDataPath + "/prefs.xml");
            }
            else
            {
                // Same fallback as saves: the bundled system_preferences resource seeds prefs.xml
                // when no file exists yet.
                TextAsset prefstpl = Resources.Load<TextAsset>("system_preferences");
                prefs.LoadXml(prefstpl.text);
            }
        }
        else
        {
            Debug.Log("prefs loaded from cloud");
        }

        
        if(!freeTemp)
        {
            if(File.Exists(persistentDataPath + "/costumeXML.xml"))
            {
                _costumeXML.Load(persistentDataPath + "/costumeXML.xml");
            }
            else
            {
                // The costume_saves resource seeds costumeXML.xml on first launch.
                TextAsset costumeSaves = Resources.Load<TextAsset>("costume_saves");
                costumeXML.LoadXml(costumeSaves.text);
            }
        }
        else
        {
            Debug.Log("free2play loaded from cloud");
        }
        
        // Runs only after all three documents are in place. The save call writes any
        // template-seeded document to disk, so on the next launch the constructor finds saves.xml
        // and keeps the directory it checked.
        AchievementsManager.instance.loadDocument();
        AchievementsManager.instance.UpdateSave();
        save();
        Free2PlayManager.instance.InitialManager();
    }

    /// <summary>
    /// Created by the static initializer, so the constructor and its directory check run before any
    /// static member of the class is used.
    /// </summary>
    private static SavesManager mgr = new SavesManager();

    /// <summary>
    /// XPath //rooms returns the first rooms element anywhere in the progress document.
    /// </summary>
    public XmlNode getRoomsSaves()
    {
        return saves.SelectSingleNode("//rooms");
    }
    
    /// <summary>
    /// Star thresholds from the free-to-play settings, indexed by chapter in the same order as the
    /// room nodes.
    /// </summary>
    public List<int> getRoomsFree2PlaySaves()
    {
        return F2PSettings.open_room_stars;
    }

    /// <summary>
    /// Chapters are zero-based child indexes but levels are one-based: chapter 2, level 5 gives
    /// rooms child 2, then its child 4. An out-of-range index yields a null node from XmlNodeList,
    /// so callers then fail on Attributes with a NullReferenceException.
    /// </summary>
    public XmlNode getLevelSaves(int chapterNum_in, int levelNum_in)
    {
        return getRoomsSaves().ChildNodes[chapterNum_in].ChildNodes[levelNum_in - 1];
    }

    /// <summary>
    /// Each file is written to a .tmp beside it, which then takes the old file's place, so a failed
    /// write leaves the old file. Any exception is only logged, so callers cannot tell whether the
    /// write succeeded.
    /// </summary>
    public void save()
    {
        try
        {
            saves.Save(persistentDataPath + "/saves.xml.tmp");
            // File.Delete does not throw when the file is absent, so the first save works. The old
            // file is deleted first because File.Move throws if the target already exists. The
            // three files are replaced one after another, so an exception on a later one leaves
            // earlier ones already written.
            File.Delete(persistentDataPath + "/saves.xml");
            File.Move(persistentDataPath + "/saves.xml.tmp", persistentDataPath + "/saves.xml");
            prefs.Save(persistentDataPath + "/prefs.xml.tmp");
            File.Delete(persistentDataPath + "/prefs.xml");
            File.Move(persistentDataPath + "/prefs.xml.tmp", persistentDataPath + "/prefs.xml");
            costumeXML.Save(persistentDataPath + "/costumeXML.xml.tmp");
            File.Delete(persistentDataPath + "/costumeXML.xml");
            File.Move(persistentDataPath + "/costumeXML.xml.tmp", persistentDataPath + "/costumeXML.xml");
        }
        catch (Exception ex)
        {
            Debug.Log("[EXCEPTION][SAVE]" + ex);
        }
    }

    /// <summary>
    /// Records a finished level, writes it, then opens whatever the result earns: the next level,
    /// bonus levels and chapters.
    /// </summary>
    public void saveLevelResults(int chapterNum_in, int levelNum_in, int numOfStars_in, bool puzzleIsCollected, bool isHelped_in = false)
    {
        Debug.Log("saveLevelResults " + chapterNum_in + "_" + levelNum_in);
        XmlNode levelSaves = getLevelSaves(chapterNum_in, levelNum_in);
        // Stars only ever rise: stored 2 with a new 3 gives "3", while stored 3 with a new 1 keeps
        // "3".
        levelSaves.Attributes["stars"].Value = (System.Convert.ToInt32(levelSaves.Attributes["stars"].Value) < numOfStars_in) ? numOfStars_in.ToString() : levelSaves.Attributes["stars"].Value;
        // A puzzle counts only the first time, while puzzle_taked is still "false". The puzzles
        // list is indexed chapter minus one, so chapter 1 uses node 0, unlike rooms, which use the
        // chapter number directly. The level is marked "new" and the chapter's num_of_new rises by
        // one.
        if (puzzleIsCollected && (levelSaves.Attributes["puzzle_taked"].Value == "false"))
        {
            XmlNode puzzleData = saves.SelectSingleNode("//puzzles").ChildNodes[chapterNum_in - 1];
            int numOfNewPuzzles = System.Convert.ToInt32(puzzleData.Attributes["num_of_new"].Value);
            puzzleData.Attributes["num_of_new"].Value = (numOfNewPuzzles + 1).ToString();
            levelSaves.Attributes["puzzle_taked"].Value = "new";
        }
        // helped is only ever set, to "True"; a later false result never clears it.
        if (isHelped_in)
        {
            levelSaves.Attributes["helped"].Value = isHelped_in.ToString();
        }
        replaceXmlNodes(saves.SelectSingleNode("//rooms").ChildNodes[chapterNum_in].ChildNodes[levelNum_in - 1], levelSaves);
        // Progress is written before unlocking, and each unlock step below calls save again.
        save();

        // Levels 26 to 30 are bonus levels opened only by checkToUnlockBonusLevels, so finishing
        // level 25 opens no further level here.
        if (levelNum_in < 25 && chapterNum_in > 0) //'t open new level in Puzzle room
        {
            unlockLevel(chapterNum_in, levelNum_in + 1);
        }
        
        if (chapterNum_in > 0) //'open bonus levels
        {
            checkToUnlockBonusLevels(chapterNum_in);
        }
        // Runs for every result, chapter 0 included, because the total star count may now reach
        // the next chapter's threshold.
        checkToUnlockNextChapters();
    }

    /// <summary>
    /// Takes a one-based level number like getLevelSaves, marks it available and writes all files
    /// at once.
    /// </summary>
    private void unlockLevel(int chapterNum_in, int levelNum_in)
    {
        XmlNode levelSaves = getLevelSaves(chapterNum_in, levelNum_in);
        levelSaves.Attributes["is_available"].Value = "true";
        replaceXmlNodes(saves.SelectSingleNode("//rooms").ChildNodes[chapterNum_in].ChildNodes[levelNum_in - 1], levelSaves);
        save();
    }

    private void checkToUnlockBonusLevels(int chapterNum_in)
    {
        // Uses an exact match: opening needs getNumCollectedPuzzleItems to return 12 for the
        // chapter, counting both "true" and "new" puzzles. Each later result in that chapter sets
        // the five bonus levels, 26 through 30, again.
        if (getNumCollectedPuzzleItems(chapterNum_in) == 12) //12puzzles
        {
            // bonus level
                for (int i = 26; i < 31; i++)
                {
                    unlockLevel(chapterNum_in, i);
                }
        }
    }

    /// <summary>
    /// The old node must have a parent; ReplaceChild puts the new node in its place under that same
    /// parent.
    /// </summary>
    private void replaceXmlNodes(XmlNode oldNode_in, XmlNode newNode_in)
    {
        oldNode_in.ParentNode.ReplaceChild(newNode_in, oldNode_in);
    }
    
    public XmlNode getRoomSaves(int chapterNum_in)
    {
        return getRoomsSaves().ChildNodes[chapterNum_in];
    }
    
    /// <summary>
    /// Index into the same open_room_stars list; an index past its end throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public int getRoomsFree2PlaySaves(int chapterNum_in)
    {
        return getRoomsFree2PlaySaves()[chapterNum_in];
    }

    /// <summary>
    /// Looks only at chapter chapterNum_in + 1. If it is still closed, it opens when the star total
    /// across all chapters reaches that chapter's entry in open_room_stars.
    /// </summary>
    private void checkToUnlockNextChapter(int chapterNum_in)
    {
        Debug.Log("checkToUnlockNextChapter = " + chapterNum_in);
        XmlNode room = getRoomSaves(chapterNum_in + 1);
        if (room.Attributes["is_available"].Value == "true")
        {
            return;
        }
        int numOfStars = F2PSettings.open_room_stars[chapterNum_in+1];
        if (getNumOfCollectedStars() >= numOfStars) //open
        {
            room.Attributes["is_available"].Value = "true";
            save();
        }
    }

    /// <summary>
    /// Walks every room in order and opens each closed one whose threshold the overall star total
    /// meets. Example: thresholds [0, 20, 45] and 30 stars opens rooms 0 and 1 while room 2 stays
    /// closed. open_room_stars needs at least one entry per room.
    /// </summary>
    public void checkToUnlockNextChapters()
    {
        XmlNode rooms = getRoomsSaves();
        for (int i = 0; i < rooms.ChildNodes.Count; i++)
        {
            XmlNode room = getRoomSaves(i);
            // Uses Contains rather than equality, so any value containing "true" counts as already
            // open.
            if (room.Attributes["is_available"].Value.Contains("true"))
            {
                continue;
            }
            int numOfStars = F2PSettings.open_room_stars[i];
            if (getNumOfCollectedStars() >= numOfStars) //open
            {
                room.Attributes["is_available"].Value = "true";
                // Each room opened here triggers its own full save.
                save();
            }
        }
    }

    /// <summary>
    /// Adds up stars across every level of every room, the same total getNumOfCollectedStars
    /// returns, not a count of levels.
    /// </summary>
    public int getLevelNum()
    {
        int level = 0;

        XmlNode rooms = getRoomsSaves();
        foreach (XmlNode room in rooms.ChildNodes)
        {
            foreach (XmlNode level_node in room.ChildNodes)
            {
                level += System.Convert.ToInt32(level_node.Attributes["stars"].Value);
            }
        }
        return level;
    }
    
    public bool getAvailableLevel(int _ch, int _lvl)
    {
        XmlNode levelSaves = getLevelSaves(_ch, _lvl);
        // Matches only the lowercase text "true"; any other casing reads as unavailable.
        return (levelSaves.Attributes["is_available"].Value == "true") ? true : false;
    }

    #region COSTUMES
        
        public XmlNode getSkinsNewConfig() {
            return costumeXML.SelectSingleNode("//skins");
        }

        /// <summary>
        /// Parses the bundled costume_order resource into a new document on every call, with
        /// nothing cached; isHideCostume calls this once for each skin it checks.
        /// </summary>
        public XmlNode getHideSkinsConfig() {
            TextAsset costumestpl = Resources.Load<TextAsset>("costume_order");
            XmlDocument hideTempDoc = new XmlDocument();
            hideTempDoc.LoadXml(costumestpl.text);
            return hideTempDoc.SelectSingleNode("//skins");
        }

        /// <summary>
        /// Writes any name without checking that such a skin exists, then saves.
        /// </summary>
        public void setCurrentSkin(string skinName)
        {
            XmlNode skinsConfig = getSkinsNewConfig();
            skinsConfig.Attributes["current_skin"].Value = skinName;
            save();
        }

        public string getCurrentSkin()
        {
            XmlNode skinsConfig = getSkinsNewConfig();
            return skinsConfig.Attributes["current_skin"].Value;
        }

        /// <summary>
        /// The node must come from costumeXML for save to persist the change. Its name is kept in
        /// openedCostume and reported to analytics before the save.
        /// </summary>
        public void unlockSkinByData(XmlNode skinData)
        {
            skinData.Attributes["is_available"].Value = "true";
            openedCostume = skinData.Attributes["name"].Value;
            UnityAnalyticsIntegration.CustomStringEvent("Unlock_Roulette_Outfit", "outfit", openedCostume);
            save();
        }

        /// <summary>
        /// In-memory only; holds the name of the last skin unlocked through unlockSkinByData.
        /// </summary>
        public string openedCostume { get; set; }

        /// <summary>
        /// Counts skins that costume_order lists with hide false and that are available in the
        /// saved costumes. A skin missing from costume_order is never counted. Convert.ToBoolean
        /// accepts "true" in any casing and throws FormatException on other text. Example: order
        /// lists a, b and c with c hidden, and a and c are available, giving 1.
        /// </summary>
        public int GetCollectedOutfits()
        {
            int allCollected = 0;
            XmlNodeList xnList = getSkinsNewConfig().ChildNodes;
            XmlNodeList hnList = getHideSkinsConfig().ChildNodes;
            foreach (XmlNode hNode in hnList)
            {
                if (Convert.ToBoolean(hNode.Attributes["hide"].Value))
                {
                    continue;
                }
                foreach (XmlNode skinNode in xnList)
                {
                    if(skinNode.Attributes["name"].Value == hNode.Attributes["name"].Value && Convert.ToBoolean(skinNode.Attributes["is_available"].Value))
                    {
                        allCollected += 1; 
                    }
                }
               
            }
            return allCollected;
        }

    #endregion

    #region STARS_CHAPTERS
    public int getNumOfCollectedStars() //from saves
    {
        int numOfStars = 0;
        XmlNode rooms = getRoomsSaves();
        foreach (XmlNode room in rooms.ChildNodes)
        {
            foreach (XmlNode level in room.ChildNodes)
            {
                numOfStars += System.Convert.ToInt32(level.Attributes["stars"].Value);
            }
        }
        return numOfStars;
    }

    /// <summary>
    /// Maximum stars possible: 3 per level, except that a room with exactly 4 child nodes counts 3
    /// in total. Example: rooms of 30, 25 and 4 levels give 90 + 75 + 3 = 168.
    /// </summary>
    public int getNumOfTotalStars()
    {
        int numOfStars = 0;
        XmlNode rooms = getRoomsSaves();
        foreach (XmlNode room in rooms.ChildNodes)
        {
            if (room.ChildNodes.Count==4)
            {
                numOfStars += 3; //num of stars in puzzle-room
            }
            else
            {
                foreach (XmlNode level in room.ChildNodes)
                {
                    numOfStars += 3;
                }
            }
        }
        return numOfStars;
    }

    /// <summary>
    /// Same sum as getNumOfCollectedStars, limited to one zero-based chapter index.
    /// </summary>
    public int getNumOfCollectedStarsInChapter(int chapterNum_in)
    {
        int numOfStars = 0;
        XmlNodeList levels = getRoomsSaves().ChildNodes[chapterNum_in].ChildNodes;
        for (int i = 0; i < levels.Count; i++)
        {
            XmlNode level = levels[i];
            numOfStars += System.Convert.ToInt32(level.Attributes["stars"].Value);
        }
        return numOfStars;
    }
    #endregion

    #region PUZZLES
    /// <summary>
    /// Counts levels whose puzzle is taken, whether already seen ("true") or not yet shown ("new");
    /// "false" and any other value are skipped.
    /// </summary>
    public int getNumCollectedPuzzleItems(int chapterNum)
    {
        int numOfPuzzles = 0;
        XmlNode chapterLevels = getRoomsSaves().ChildNodes[chapterNum];
        foreach(XmlNode level in chapterLevels.ChildNodes)
        {
            if (level.Attributes["puzzle_taked"].Value == "true" || level.Attributes["puzzle_taked"].Value == "new")
            {
                numOfPuzzles += 1;
            }
        }
        return numOfPuzzles;
    }

    /// <summary>
    /// Puzzles taken since allKnownForPuzzle last reset the counter; saveLevelResults adds one for
    /// each newly taken puzzle.
    /// </summary>
    public int getNewCollectedPuzzleItemsNum(int chapterNum)
    {
        return System.Convert.ToInt32(saves.SelectSingleNode("//puzzles").ChildNodes[chapterNum - 1].Attributes["num_of_new"].Value); //chapter1=>node[0]
    }

    /// <summary>
    /// Resets only the chapter counter; the levels' "new" markers stay as they are.
    /// </summary>
    public void allKnownForPuzzle(int chapterNum)
    {
        saves.SelectSingleNode("//puzzles").ChildNodes[chapterNum - 1].Attributes["num_of_new"].Value = "0"; //chapter1=>node[0]
        save();
    }
    #endregion

    #region CHAPTERS
    /// <summary>
    /// The current chapter is stored in the progress document under prefs/current_chapter, not in
    /// the preferences document.
    /// </summary>
    public int getCurrentChapter()
    {
        return System.Convert.ToInt32(saves.SelectSingleNode("//prefs/current_chapter").InnerText);
    }

    public void setCurrentChapter(int currentChapterNum)
    {
        saves.SelectSingleNode("//prefs/current_chapter").InnerText = currentChapterNum.ToString();
        save();
    }
    #endregion

    #region PREFERENCES
    public string getCurrentLang()
    {
        return prefs.SelectSingleNode("//prefs/lang").InnerText;
    }

    /// <summary>
    /// The user-choice flag is only raised; passing false changes the language but never clears an
    /// earlier True.
    /// </summary>
    public void setCurrentLang(string lang, bool isByUser)
    {
        prefs.SelectSingleNode("//prefs/lang").InnerText = lang;
        if (isByUser)
        {
            prefs.SelectSingleNode("//prefs/lang_is_choosed").InnerText = bool.TrueString;
        }
        save();
    }

    public bool getLangIsChoosedByUser()
    {
        // Case-sensitive comparison with "True", which matches what bool.ToString writes in the
        // setters; any other text, such as "true", reads as false.
        return prefs.SelectSingleNode("//prefs/lang_is_choosed").InnerText == bool.TrueString;
    }


    /// <summary>
    /// bool.ToString writes "True" or "False", the exact forms the matching getters compare
    /// against.
    /// </summary>
    public void setMusic(bool value)
    {
        prefs.SelectSingleNode("//prefs/music").InnerText = value.ToString();
        save();
    }

    public bool getMusic()
    {
        return prefs.SelectSingleNode("//prefs/music").InnerText == bool.TrueString;
    }

    public void setSounds(bool value)
    {
        prefs.SelectSingleNode("//prefs/sounds").InnerText = value.ToString();
        save();
    }

    public bool getSounds()
    {
        return prefs.SelectSingleNode("//prefs/sounds").InnerText == bool.TrueString;
    }

    public void setCloud(bool value)
    {
        prefs.SelectSingleNode("//prefs/cloud").InnerText = value.ToString();
        save();
    }

    public bool getCloud()
    {
        return prefs.SelectSingleNode("//prefs/cloud").InnerText == bool.TrueString;
    }

    public void setOkReview(bool value)
    {
        prefs.SelectSingleNode("//prefs/okreview").InnerText = value.ToString();
        save();
    }

    public bool getOkReview()
    {
        return prefs.SelectSingleNode("//prefs/okreview").InnerText == bool.TrueString;
    }

    /// <summary>
    /// nameChapter is used as an element name under prefs, such as chapter_2; an element that does
    /// not exist gives a null node and a NullReferenceException.
    /// </summary>
    public void setChapterReview(string nameChapter, bool value)
    {
        prefs.SelectSingleNode("//prefs/" + nameChapter).InnerText = value.ToString();
        save();
    }

    public void setFalseAllChapterReview()
    {
        // Resets exactly chapter_2, chapter_3 and chapter_4.
        for(int i=2;i<=4;i++)
        {
            prefs.SelectSingleNode("//prefs/chapter_" + i).InnerText = bool.FalseString;
        }
        save();
    }

    public bool getChapterReview(string nameChapter)
    {
        return prefs.SelectSingleNode("//prefs/" + nameChapter).InnerText == bool.TrueString;
    }
    #endregion
    #region FREE2PLAY

    #region COMMON
    /// <summary>
    /// PlayerPrefs holds no booleans, so this flag and the others below store 1 for true and 0 for
    /// false.
    /// </summary>
    public bool isLifeTimerActive { 
        get 
        {
            return (PlayerPrefs.GetInt("is_LifeTimer_Active", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_LifeTimer_Active", (value ? 1 : 0));
        }
    }
    #endregion

    #region LIFE
    public int getDefaultLife()
    { 
        return F2PSettings.life; 
    }
    public void setLife(int value)
    { 
        PlayerPrefs.SetInt("current_life", value); 
    }
    public double getDefaultRecoveryTime()
    { 
        return F2PSettings.life_time; 
    }
    public double getDefaultRecoveryRouletteTime()
    { 
        return F2PSettings.recovery_roulette_time; 
    }
    /// <summary>
    /// Returns -1 when no life count was ever stored, so a caller can tell a fresh state apart from
    /// 0 lives.
    /// </summary>
    public int getLife()
    {
        if (PlayerPrefs.HasKey("current_life")) //life contains
        {
            return PlayerPrefs.GetInt("current_life");
        }
        return -1;
    }

    public int GetRotateRouletteInARow()
    {
        return F2PSettings.rotate_roulette_in_a_row;
    }

    public int GetLifePlusAfterAdsInPanelLevelComplete()
    {
        return F2PSettings.lifes_plus_after_ads_in_panel_level_complete;
    }

    public bool GetDecreaseOneLifeOnLevelRestart()
    {
        return F2PSettings.decrease_one_life_on_level_restart;
    }

    public int GetCountShowLifePlusAfterAdsInPLC()
    {
        return F2PSettings.count_show_life_plus_after_ads_in_plc;
    }

    /// <summary>
    /// Stores the end time, not the start: local now plus life_time minutes, split into six integer
    /// keys. Example: 14:50:10 plus 30 minutes stores 15:20:10. Fractions of a second are dropped.
    /// </summary>
    public void SetStartTimerData()
    {
        System.DateTime timerStartDate = System.DateTime.Now;
        timerStartDate = timerStartDate.AddMinutes(System.Convert.ToDouble(getDefaultRecoveryTime()));
        PlayerPrefs.SetInt("Timer_y", timerStartDate.Year);
        PlayerPrefs.SetInt("Timer_m", timerStartDate.Month);
        PlayerPrefs.SetInt("Timer_d", timerStartDate.Day);
        PlayerPrefs.SetInt("Timer_hh", timerStartDate.Hour);
        PlayerPrefs.SetInt("Timer_mm", timerStartDate.Minute);
        PlayerPrefs.SetInt("Timer_ss", timerStartDate.Second);
    }

    /// <summary>
    /// Missing keys read as 0, and a DateTime with year, month or day 0 throws
    /// ArgumentOutOfRangeException, so this must follow SetStartTimerData and come before
    /// clearTimerSaveData.
    /// </summary>
    public System.DateTime GetStartedLastTimerData()
    {
        int Timer_y = PlayerPrefs.GetInt("Timer_y");
        int Timer_m = PlayerPrefs.GetInt("Timer_m");
        int Timer_d = PlayerPrefs.GetInt("Timer_d");
        int Timer_hh = PlayerPrefs.GetInt("Timer_hh");
        int Timer_mm = PlayerPrefs.GetInt("Timer_mm");
        int Timer_ss = PlayerPrefs.GetInt("Timer_ss");
        return new System.DateTime(Timer_y, Timer_m, Timer_d, Timer_hh, Timer_mm, Timer_ss);
    }

    public void clearTimerSaveData()
    {
        PlayerPrefs.DeleteKey("Timer_y");
        PlayerPrefs.DeleteKey("Timer_m");
        PlayerPrefs.DeleteKey("Timer_d");
        PlayerPrefs.DeleteKey("Timer_hh");
        PlayerPrefs.DeleteKey("Timer_mm");
        PlayerPrefs.DeleteKey("Timer_ss");
    }
    #endregion

    #region ROULETTE
    public bool activeRoulette()
    {
        return F2PSettings.active_roulette; 
    }

    public int attemptsRoulette
    {
        get
        {
            // Falls back to count_roulette from the settings until a value has been stored.
            return PlayerPrefs.GetInt("attempts_Roulette", getDefaultAttemptsRoulette());
        }
        set
        {
            PlayerPrefs.SetInt("attempts_Roulette", value);
        }
    }

    public bool isAttemptsRoulette
    {
        get
        {
            // Defaults to 1, so attempts count as available until set otherwise.
            return (PlayerPrefs.GetInt("is_Attempts_Roulette", 1) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_Attempts_Roulette", (value ? 1 : 0));
        }
    }

    public int getDefaultAttemptsRoulette() { return F2PSettings.count_roulette; }
    #endregion 

    #region GAME PROPS
    //// Verificari de sistem pentru version premium
    public bool premiumGame {
        get
        {
            // True when the stored flag is set or the store reports IsSuper; setting false
            // therefore still reads true while IsSuper holds.
            return (PlayerPrefs.GetInt("premium_game") == 1 ? true : false) || GameManagerStore.Instance.IsSuper;
        }
        set
        {
            PlayerPrefs.SetInt("premium_game", (value ? 1 : 0));
        }
    }

    public bool getInterstitialInMainMenu() { return F2PSettings.interstitial_main_menu; }

    
    public int gettInterstitialBetwenLevels() { return F2PSettings.interstitial_between_levels; } 
    #endregion

    public bool unlockAllChapters
    {
        get
        { 
            // Only a stored flag; UnlockAllChaptersInSave is what actually opens the rooms in the
            // progress document.
            return (PlayerPrefs.GetInt("unlockAllChapters") == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("unlockAllChapters", (value ? 1 : 0));
        }
    }

    /// <summary>
    /// Every room needs both attributes. If one is missing, the exception is logged, and rooms
    /// already changed stay changed in memory without this save.
    /// </summary>
    public void UnlockAllChaptersInSave()
    {
        try
        {
            XmlNode rooms = getRoomsSaves();
            foreach (XmlNode room in getRoomsSaves().ChildNodes)
            {
                room.Attributes["is_available"].Value = "true";
                room.Attributes["is_bonus_levels_unlocked"].Value = "true";
            }
            save();
        }   
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public bool getAvailableChapter(int ch)
    {
        // Convert.ToBoolean accepts "true" in any casing, unlike the exact match in
        // getAvailableLevel.
        return System.Convert.ToBoolean(getRoomsSaves().ChildNodes[ch].Attributes["is_available"].Value);
    }
    
    public bool unlockAllOutfits
    {
        get
        {
            return (PlayerPrefs.GetInt("unlockAllOutfits", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("unlockAllOutfits", (value ? 1 : 0));
        }
    }

    /// <summary>
    /// Opens every saved skin, including those costume_order marks as hidden.
    /// </summary>
    public void activateAllCosume()
    {
        XmlNode skins_config = getSkinsNewConfig();
        foreach (XmlNode skin in skins_config.ChildNodes)
        {
            skin.Attributes["is_available"].Value = "true";
        }
        save();
    }

    /// <summary>
    /// Opens every skin with that exact name. If none matches, nothing changes, but the files are
    /// still rewritten.
    /// </summary>
    public void buyCosume(string costume_name)
    {
        XmlNode skins_config = getSkinsNewConfig();
        foreach(XmlNode skin in skins_config.ChildNodes)
        {
            if(costume_name == skin.Attributes["name"].Value)
            {
                skin.Attributes["is_available"].Value = "true";
            }
        }
        save();
    }
    
    /// <summary>
    /// With slice true the first 8 characters are cut: "chicken_pirate" becomes "pirate". A name
    /// shorter than 8 characters throws ArgumentOutOfRangeException, and an empty result selects
    /// "easy". The method does not call save, so the change reaches disk with the next save from
    /// any caller.
    /// </summary>
    public void setAvailableCosume(string costume_name, bool slice = true)
    {
        string skinName;
        if (slice)
        {
            skinName = costume_name.Remove(0, 8); // remove 'chicken_'
        }
        else {
            skinName = costume_name;
        }
        if (skinName == string.Empty || skinName == null)
        {
            skinName = "easy";
        }
        XmlNode skins_config = getSkinsNewConfig();
        foreach (XmlNode skin in skins_config.ChildNodes)
        {
            if (skinName == skin.Attributes["name"].Value)
            {
                skin.Attributes["is_available"].Value = "true";
            }
        }
    }

    /// <summary>
    /// Picks uniformly among skins that are still "false" and not hidden. The integer overload of
    /// Random.Range excludes its maximum, so 3 candidates give an index from 0 to 2. With no
    /// candidates it returns without saving.
    /// </summary>
    public void setAvailableRandomCostume()
    {
        XmlNode skins_config = getSkinsNewConfig();
        List<XmlNode> listOfSkins = new List<XmlNode>();
        foreach (XmlNode skin in skins_config.ChildNodes)
        {
            var isHide = isHideCostume(skin);
            if (skin.Attributes["is_available"].Value == "false" && !isHide)
            {
                listOfSkins.Add(skin);
            }
        }
        if (listOfSkins.Count == 0)
        {
            return;
        }
        
        var random = UnityEngine.Random.Range(0, listOfSkins.Count);
        listOfSkins[random].Attributes["is_available"].Value = "true";
        Debug.Log(listOfSkins[random].Attributes["name"].Value);
        save();
    }
    
    /// <summary>
    /// The first costume_order entry with the same name decides: hidden only if its hide attribute
    /// is exactly "true". A name absent from costume_order counts as not hidden.
    /// </summary>
    private bool isHideCostume(XmlNode node)
    {
        XmlNode hide_skins_config = getHideSkinsConfig();
        var name = node.Attributes["name"].Value;
        foreach (XmlNode skin in hide_skins_config.ChildNodes)
        {
            if (skin.Attributes["name"].Value == name)
            {
                if (skin.Attributes["hide"].Value == "true")
                {
                    
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    #endregion

    #region SPINNING REVARD

    public bool isFirstRoulette
    {
        get
        {
            // Defaults to 1, so the first-roulette state holds until it is explicitly cleared.
            return (PlayerPrefs.GetInt("is_first_Roulette", 1) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_first_Roulette", (value ? 1 : 0));
        }
    }

    /// <summary>
    /// Appends to an in-memory history that starts empty on each launch and is never trimmed.
    /// </summary>
    public void setLastGiftInArray(string gift_name) 
    {
         _arraygift.Add(gift_name);
    }
    
    /// <summary>
    /// True only when at least two gifts are recorded and the last two are the same string.
    /// </summary>
    public bool getDoubleGiftInArray() {
        if(_arraygift.Count > 1)
        {
            Debug.Log(_arraygift[_arraygift.Count-1]);
            Debug.Log(_arraygift[_arraygift.Count-2]);
            if(_arraygift[_arraygift.Count-1] == _arraygift[_arraygift.Count-2])
            {
                return true;
            }
        }
        
        return false;

    }

    private List<string> _arraygift = new List<string>();

    /// <summary>
    /// Returns "gift" when the history is empty.
    /// </summary>
    public string getLastGiftInArray()
    {
        if (_arraygift.Count < 1)
        {
           return "gift";
        }
        return _arraygift[_arraygift.Count - 1];
    }

    #region EXTRA TIMER
    /// <summary>
    /// Same scheme as the life timer, but with recovery_roulette_time minutes and Timer_roulette_*
    /// keys.
    /// </summary>
    public void SetStartRouletteTimerData()
    {
        DateTime timerStartDate = DateTime.Now;
        timerStartDate = timerStartDate.AddMinutes(System.Convert.ToDouble(getDefaultRecoveryRouletteTime()));
        PlayerPrefs.SetInt("Timer_roulette_y", timerStartDate.Year);
        PlayerPrefs.SetInt("Timer_roulette_m", timerStartDate.Month);
        PlayerPrefs.SetInt("Timer_roulette_d", timerStartDate.Day);
        PlayerPrefs.SetInt("Timer_roulette_hh", timerStartDate.Hour);
        PlayerPrefs.SetInt("Timer_roulette_mm", timerStartDate.Minute);
        PlayerPrefs.SetInt("Timer_roulette_ss", timerStartDate.Second);
    }

    /// <summary>
    /// Same precondition as GetStartedLastTimerData: missing keys read as 0 and make the DateTime
    /// constructor throw.
    /// </summary>
    public System.DateTime GetStartedRouletteLastTimerData()
    {
        int Timer_y = PlayerPrefs.GetInt("Timer_roulette_y");
        int Timer_m = PlayerPrefs.GetInt("Timer_roulette_m");
        int Timer_d = PlayerPrefs.GetInt("Timer_roulette_d");
        int Timer_hh = PlayerPrefs.GetInt("Timer_roulette_hh");
        int Timer_mm = PlayerPrefs.GetInt("Timer_roulette_mm");
        int Timer_ss = PlayerPrefs.GetInt("Timer_roulette_ss");
        return new System.DateTime(Timer_y, Timer_m, Timer_d, Timer_hh, Timer_mm, Timer_ss);
    }

    public void clearRouletteTimerSaveData()
    {
        PlayerPrefs.DeleteKey("Timer_roulette_y");
        PlayerPrefs.DeleteKey("Timer_roulette_m");
        PlayerPrefs.DeleteKey("Timer_roulette_d");
        PlayerPrefs.DeleteKey("Timer_roulette_hh");
        PlayerPrefs.DeleteKey("Timer_roulette_mm");
        PlayerPrefs.DeleteKey("Timer_roulette_ss");
    }

    public bool isRouletteTimerActive
    {
        get
        {
            return (PlayerPrefs.GetInt("is_roulette_timer_active", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_roulette_timer_active", (value ? 1 : 0));
        }
    }

    #endregion
    #endregion

    #region Delay time between levels
    
    public double getDefaultDelayTimeBetweenLevels()
    { 
        return F2PSettings.delay_between_levels; 
    }
    
    public int getForceInterstitialBetwenLevels() { return F2PSettings.force_between_levels; }

    /// <summary>
    /// Backed by a plain field, so it resets on each launch, unlike the PlayerPrefs flags around
    /// it.
    /// </summary>
    public bool isDelayTimeDataBetweenLevelsActive
    {
        get
        {
            return _isDelayTimeDataBetweenLevelsActive;
        }
        set
        {
            _isDelayTimeDataBetweenLevelsActive = value;
            
        }
    }
    
    public bool isShowForceAD
    {
        get {
            return _isShowForceAD;   
        }
        set {
            _isShowForceAD = value;   
        }
    }
    
    public bool isAppOfDayMessage
    {
        get
        {
            return (PlayerPrefs.GetInt("is_app_of_day_message", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_app_of_day_message", (value ? 1 : 0));
        }
    }
    
    public bool isBatchMessage
    {
        get
        {
            return (PlayerPrefs.GetInt("is_batch_message", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_batch_message", (value ? 1 : 0));
        }
    }
    
    public bool isAppGratuitaBatchMessage
    {
        get
        {
            return (PlayerPrefs.GetInt("is_appgratuita_batch_message", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_appgratuita_batch_message", (value ? 1 : 0));
        }
    }

    #endregion
    
    

    #region EXTRA TIMER
    /// <summary>
    /// Stores the end time: now plus delay_between_levels minutes, in Timer_delay_* keys of its
    /// own, apart from the roulette timer's.
    /// </summary>
    public void SetStartDelayTimeDataBetweenLevels()
    {
        DateTime timerStartDate = DateTime.Now;
        timerStartDate = timerStartDate.AddMinutes(System.Convert.ToDouble(getDefaultDelayTimeBetweenLevels()));
        PlayerPrefs.SetInt("Timer_delay_y", timerStartDate.Year);
        PlayerPrefs.SetInt("Timer_delay_m", timerStartDate.Month);
        PlayerPrefs.SetInt("Timer_delay_d", timerStartDate.Day);
        PlayerPrefs.SetInt("Timer_delay_hh", timerStartDate.Hour);
        PlayerPrefs.SetInt("Timer_delay_mm", timerStartDate.Minute);
        PlayerPrefs.SetInt("Timer_delay_ss", timerStartDate.Second);
    }

    /// <summary>
    /// Must follow SetStartDelayTimeDataBetweenLevels; after ClearLastDelayTimeDataBetweenLevels
    /// the zero values make the DateTime constructor throw.
    /// </summary>
    public DateTime GetStartedLastDelayTimeDataBetweenLevels()
    {
        int Timer_y = PlayerPrefs.GetInt("Timer_delay_y");
        int Timer_m = PlayerPrefs.GetInt("Timer_delay_m");
        int Timer_d = PlayerPrefs.GetInt("Timer_delay_d");
        int Timer_hh = PlayerPrefs.GetInt("Timer_delay_hh");
        int Timer_mm = PlayerPrefs.GetInt("Timer_delay_mm");
        int Timer_ss = PlayerPrefs.GetInt("Timer_delay_ss");
        return new DateTime(Timer_y, Timer_m, Timer_d, Timer_hh, Timer_mm, Timer_ss);
    }

    public void ClearLastDelayTimeDataBetweenLevels()
    {
        PlayerPrefs.DeleteKey("Timer_delay_y");
        PlayerPrefs.DeleteKey("Timer_delay_m");
        PlayerPrefs.DeleteKey("Timer_delay_d");
        PlayerPrefs.DeleteKey("Timer_delay_hh");
        PlayerPrefs.DeleteKey("Timer_delay_mm");
        PlayerPrefs.DeleteKey("Timer_delay_ss");
    }
    #endregion

    #region dead_3times

    /// <summary>
    /// Used only as a counter: its Count is the number of AddDeadThreeTimes calls since the last
    /// clear, and it is kept in memory only.
    /// </summary>
    private List<bool> deadThreeTimes = new List<bool>();

    public void AddDeadThreeTimes()
    {
        deadThreeTimes.Add(true);
    }

    public int GetDeadThreeTimes()
    {
        return deadThreeTimes.Count;
    }

    public void ClearDeadThreeTimes()
    {
        deadThreeTimes.Clear();
    }
#endregion

    public bool DSOtherLanguageAvailable()
    {
        return F2PSettings.DS_other_language1;
    }
    
    public bool DSRUUKLanguageAvailable()
    {
        return F2PSettings.DS_ru_uk_language1;
    }
    
    public bool DSIsFirstLaunch
    {
        get
        {
            return (PlayerPrefs.GetInt("DSIsFirstLaunch", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("DSIsFirstLaunch", (value ? 1 : 0));
        }
    }

    public bool dws_crosspromo()
    {
        return F2PSettings.dws_crosspromo;
    }

    public void SetLevelFailed(bool value)
    {
        isFailedInLevel = value;
    }

    public bool GetLevelFailed()
    {
        return isFailedInLevel;
    }

    /// <summary>
    /// Auto-property with no backing storage, so it starts false on each launch.
    /// </summary>
    public bool IsShowInterstitialDead3Times { get; set; }

    /// <summary>
    /// Deletes only saves.xml, so the reload seeds progress from saves_template while prefs.xml and
    /// costumeXML.xml are read back unchanged. The delete must come before loadSaves, or the old
    /// file would be reloaded. The directory chosen at construction is kept.
    /// </summary>
    public void removeSaves()
    {
        File.Delete(persistentDataPath + "/saves.xml");
        Free2PlayManager.instance.removeTimer();
        DeleteSavesPlayerPrefs();
        loadSaves();
        save();
        checkToUnlockNextChapters();
    }
    
    public bool SecretButton
    {
        get {
            return PlayerPrefs.GetInt("IsSecretButtonActive", 0) == 1 ? true : false;
        }
        set 
        {
            PlayerPrefs.SetInt("IsSecretButtonActive", (value ? 1 : 0));
        }
    }
    
    public bool isHoliday
    {
        get
        {
            return PlayerPrefs.GetInt("isHolidayDay", 0) == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("isHolidayDay", (value ? 1 : 0));
        }
    }
    
    public bool isWearPCostume
    {
        get
        {
            return PlayerPrefs.GetInt("isWearPCostume", 0) == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("isWearPCostume", (value ? 1 : 0));
        }
    }

    public bool isWearECostume
    {
        get
        {
            return PlayerPrefs.GetInt("isWearECostume", 0) == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("isWearECostume", (value ? 1 : 0));
        }
    }

    /// <summary>
    /// Public and writable by any caller; numRestart below only reads it, and nothing here persists
    /// it.
    /// </summary>
    public int _numRestart;

    public int numRestart
    {
        get
        {
            return _numRestart;
        }
    }

    public int getLifeLevelCoompletePanel()
    {
        return F2PSettings.life_level_complete;
    }

    /// <summary>
    /// Clears the life, timer, premium, roulette, message, holiday, costume-wear and secret-button
    /// keys. Other keys such as unlockAllChapters, Timer_delay_*, restrict_*, the purchase strings,
    /// review_chapter_*, super_premium and login_atempt are left in place.
    /// </summary>
    private void DeleteSavesPlayerPrefs()

    {
        PlayerPrefs.DeleteKey("current_life");
        PlayerPrefs.DeleteKey("is_LifeTimer_Active");
        PlayerPrefs.DeleteKey("Timer_y");
        PlayerPrefs.DeleteKey("Timer_m");
        PlayerPrefs.DeleteKey("Timer_d");
        PlayerPrefs.DeleteKey("Timer_hh");
        PlayerPrefs.DeleteKey("Timer_mm");
        PlayerPrefs.DeleteKey("Timer_ss");
        PlayerPrefs.DeleteKey("premium_game");
        PlayerPrefs.DeleteKey("is_Attempts_Roulette");
        PlayerPrefs.DeleteKey("attempts_Roulette");
        PlayerPrefs.DeleteKey("Timer_roulette_y");
        PlayerPrefs.DeleteKey("Timer_roulette_m");
        PlayerPrefs.DeleteKey("Timer_roulette_d");
        PlayerPrefs.DeleteKey("Timer_roulette_hh");
        PlayerPrefs.DeleteKey("Timer_roulette_mm");
        PlayerPrefs.DeleteKey("Timer_roulette_ss");
        PlayerPrefs.DeleteKey("is_first_Roulette");
        PlayerPrefs.DeleteKey("unlockAllOutfits");
        PlayerPrefs.DeleteKey("is_roulette_timer_active");
        PlayerPrefs.DeleteKey("is_app_of_day_message");
        PlayerPrefs.DeleteKey("is_batch_message");
        PlayerPrefs.DeleteKey("is_appgratuita_batch_message");
        PlayerPrefs.DeleteKey("Timer_roulette_y");
        PlayerPrefs.DeleteKey("Timer_roulette_m");
        PlayerPrefs.DeleteKey("Timer_roulette_d");
        PlayerPrefs.DeleteKey("Timer_roulette_hh");
        PlayerPrefs.DeleteKey("Timer_roulette_mm");
        PlayerPrefs.DeleteKey("Timer_roulette_ss");
        PlayerPrefs.DeleteKey("isHolidayDay");
        PlayerPrefs.DeleteKey("isWearPCostume");
        PlayerPrefs.DeleteKey("isWearECostume");
        PlayerPrefs.DeleteKey("IsSecretButtonActive");
    }

    public string tokenpurchase
    {
        get
        {
            return PlayerPrefs.GetString("tokenpurchase");
        }
        set
        {
            PlayerPrefs.SetString("tokenpurchase",value);
        }
    }

    public string namepurchase
    {
        get
        {
            return PlayerPrefs.GetString("namepurchase");
        }
        set
        {
            PlayerPrefs.SetString("namepurchase",value);
        }
    }


    #region GDPR and COPPA

    /// <summary>
    /// Consent flags stored as 0 or 1, all defaulting to false until set.
    /// </summary>
    public bool is_show_restrict_data {
        get 
        {
            return (PlayerPrefs.GetInt("is_show_restrict_data", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("is_show_restrict_data", (value ? 1 : 0));
        }
    }

    public bool restrict_data
    {
        get
        {
            return (PlayerPrefs.GetInt("restrict_data", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("restrict_data", (value ? 1 : 0));
        }
    }

    public bool restrict_analytic
    {
        get
        {
            return (PlayerPrefs.GetInt("restrict_analytic", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("restrict_analytic", (value ? 1 : 0));
        }
    }

    public bool restrict_ads
    {
        get
        {
            return (PlayerPrefs.GetInt("restrict_ads", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("restrict_ads", (value ? 1 : 0));
        }
    }

    public bool restrict_push
    {
        get
        {
            return (PlayerPrefs.GetInt("restrict_push", 0) == 1 ? true : false);
        }
        set
        {
            PlayerPrefs.SetInt("restrict_push", (value ? 1 : 0));
        }
    }

    #endregion

    /// <summary>
    /// Returns the earlier state and then marks the chapter, so the first call for a chapter
    /// returns false and every later one returns true. Example: calls for chapter 3 return false,
    /// then true, then true.
    /// </summary>
    public bool ShowReviewInChapter(int chapter)
    {
        bool review = (PlayerPrefs.GetInt("review_chapter_" + chapter, 0) == 1 ? true : false);
        PlayerPrefs.SetInt("review_chapter_" + chapter, 1);
        return review;
    }

    public bool super_premium
    {
        get
        {
            return PlayerPrefs.GetInt("super_premium", 0) == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("super_premium", (value ? 1 : 0));
        }
    }

    public int login_atempt
    {
        get
        { 
            // Counter that reads 0 until a value is stored; it is not cleared by removeSaves.
            return PlayerPrefs.GetInt("login_atempt", 0); 
        }
        set
        {
            PlayerPrefs.SetInt("login_atempt", value); 
        }
    }
}
