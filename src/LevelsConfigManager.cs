/*
 * Loads the levels_config XML from Resources on first access and returns single level nodes
 * through one shared instance.
 */
using System.Xml;
using UnityEngine;

public class LevelsConfigManager
{
	private static LevelsConfigManager mgr = new LevelsConfigManager();
	public static LevelsConfigManager getI { get { return mgr; }}
	
	private XmlDocument _levelsConfig;
	public XmlDocument levelsConfig {
		get {
			if(_levelsConfig==null) {
				loadLevelsConfig();
			}
			return _levelsConfig;
		}
	}
	
	public LevelsConfigManager()
	{
		// Each new instance replaces the shared one, so the document is loaded again.
		mgr = this;
	}
	
	private void loadLevelsConfig()
	{
		TextAsset xmlsource = Resources.Load<TextAsset>("levels_config");
		_levelsConfig = new XmlDocument();
		_levelsConfig.XmlResolver = null;
		_levelsConfig.LoadXml(xmlsource.text);
	}
	
	public XmlNode getLevelConfig(int chapterNum, int levelNum)
	{
        // The chapter index is 0-based under the document's second child node, and the level
        // number is 1-based: chapter 0, level 3 gives that chapter's third child.
        return levelsConfig.ChildNodes[1].ChildNodes[chapterNum].ChildNodes[levelNum - 1];

    }

}
