/*
 * Each time the object is enabled, collects skins that the hidden-skins config lists as not hidden
 * and the new-skins config marks as not available, skipping the unlock_all_outfits entry. It then
 * picks one at random, shows it on the roulette skin and unlocks it through SavesManager.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;

public class UI_CardRoulette : MonoBehaviour
{
	public UI_RouletteSkin bob;
	XmlNode costumeConfig;
	ArrayList skinSortedList;

	void Awake()
	{

	}

	void OnEnable()
	{
		loadCostumeConfig ();

		if (skinSortedList.Count > 0)
		{
			// With int bounds Range excludes the maximum, so the index runs from 0 to Count - 1.
			int random_value = UnityEngine.Random.Range(0, skinSortedList.Count);

			bob.configurate (getSkinUsedCostume (random_value));
			SavesManager.getI.unlockSkinByData(getSkinUsedCostume(random_value));
		}
	}

	private void loadCostumeConfig ()
	{
		skinSortedList = new ArrayList ();
		XmlNodeList nl_physic_with_long = SavesManager.getI.getSkinsNewConfig ().ChildNodes;
		XmlNodeList hide_skins = SavesManager.getI.getHideSkinsConfig().ChildNodes;

		foreach (XmlNode node in hide_skins)
		{
			if (node.Attributes["name"].Value == "unlock_all_outfits")
				continue;

			if (Convert.ToBoolean(node.Attributes["hide"].Value))
				continue;

			// A skin is added once per matching pair, so a duplicate name in either config adds it
			// again and makes it more likely to be drawn.
			foreach (XmlNode node_new in nl_physic_with_long)
			{
				if (node.Attributes["name"].Value == node_new.Attributes["name"].Value && 
					!Convert.ToBoolean(node_new.Attributes["is_available"].Value))
					skinSortedList.Add (node_new);
			}
		}
	}

	private XmlNode getSkinUsedCostume (int costume_skin)
	{
		return skinSortedList[costume_skin] as XmlNode;
	}
}
