/*
 * Shows a skin's head and cover sprites from its XML node, and keeps the node and name that
 * UI_Roulette saves and unlocks when the skin is won.
 */
using UnityEngine;
using System.Xml;

public class UI_RouletteSkin: MonoBehaviour 
{

	public tk2dSprite headSkin;
	public tk2dSprite coverSkin;

	public tk2dSprite dollHead;
	public tk2dSprite dollCover;

	[HideInInspector]
	public string skinName;



	public XmlNode data;


	public void configurate(XmlNode skinData)
	{
		data = skinData;
		skinName = skinData.Attributes["name"].Value;
		// Same mapping as UI_Roulette.setCurrentSkin: default has no head, easy uses head_easy_1.
		if(skinName == "default")
		{
			headSkin.gameObject.SetActive(false);
			coverSkin.SetSprite("cover_easy");
		}
		else if(skinName == "easy")
		{
			headSkin.SetSprite("head_easy_1");
			coverSkin.SetSprite("cover_easy");

		}else
		{
			headSkin.SetSprite("head_"+skinName);
			coverSkin.SetSprite("cover_"+skinName);
		}
	}

}
