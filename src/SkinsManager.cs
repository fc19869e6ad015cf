using System.Xml;
using System.Collections;
using MGS;

/// <summary>
/// class is created to unlock new skins
/// </summary>
public  class SkinsManager
{
	public static SkinsManager getI {
		get {
			return mgr;
		}
	}
    private static SkinsManager mgr = new SkinsManager();

	/// <summary>
	/// The list of names is never filled, so this always returns an empty string.
	/// </summary>
	public  string checkIfUnlockedSkin(int chapterNum, int levelNum){
		XmlNodeList allSkins=SavesManager.getI.getSkinsNewConfig().ChildNodes;
		int numCollectedStars = SavesManager.getI.getNumOfCollectedStars();
        // This also counts collected stars and chapter puzzle items.
        int numCollectedPuzzleItems = SavesManager.getI.getNumCollectedPuzzleItems(chapterNum); ;
        ArrayList skinsNameForCurrentChapter = new ArrayList();
        for (int i = 0; i < allSkins.Count; i++){
			XmlNode skin=allSkins[i];
            if (skin.Attributes["is_available"].Value == "false")
                continue;
        }
		string skinName = string.Empty;
        if (skinsNameForCurrentChapter.Count != 0)
        {
            skinName = skinsNameForCurrentChapter[skinsNameForCurrentChapter.Count - 1].ToString();
        }
        return skinName;
	}
}
