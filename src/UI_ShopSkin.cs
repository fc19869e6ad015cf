/*
 * Sets up one shop skin tile from an XML node whose "name" attribute picks the head and cover
 * sprites. Locked skins are tinted gray and show their price from GameManagerStore. A tap on the
 * tile's tk2dUIItem raises onChoosed_evnt with the tile itself, so configurate must run before
 * taps are handled.
 */
using UnityEngine;
using System.Xml;

public class UI_ShopSkin : MonoBehaviour {
	public tk2dSprite headSkin;
	public tk2dSprite coverSkin;
	public GameObject selectedLayer;
	public GameObject lockedObj;
	public tk2dSprite lockedIcon;
	public tk2dTextMesh lockedNum;
	public tk2dSprite dollHead;
	public tk2dSprite dollCover;

	public GameObject chapterDescription;
	public GameObject levelDescription;
	public bool isLocked = false;

	private string skinName;

	public event System.Action<UI_ShopSkin> onChoosed_evnt;

	public XmlNode data;

	public void configurate(bool isSelected, bool isLockedSkin, XmlNode skinData)
	{
		// Super status overrides the caller's lock flag, so every skin shows as unlocked.
		if (GameManagerStore.Instance.IsSuper)
			isLockedSkin = false;
		data = skinData;
		skinName = skinData.Attributes ["name"].Value;

		if (skinName == "default") 
		{
			headSkin.gameObject.SetActive (false);
			coverSkin.SetSprite ("cover_easy");
		} 
		else if (skinName == "easy") 
		{
			headSkin.SetSprite ("head_easy_1");
			coverSkin.SetSprite ("cover_easy");
		} 
		else 
		{
			// Other names map directly to sprites, e.g. "red" gives "head_red" and "cover_red".
			headSkin.SetSprite ("head_" + skinName);
			coverSkin.SetSprite ("cover_" + skinName);
		}

		if (isLockedSkin) 
		{
			Color effectsColor = new Color(160f / 255f, 160f / 255f, 160f / 255f);
			headSkin.color = effectsColor;
			coverSkin.color = effectsColor;
			dollHead.color = effectsColor;
			dollCover.color = effectsColor;
		}

		selectedLayer.SetActive (isSelected);
		isLocked = isLockedSkin;
		lockedObj.SetActive (isLocked);
		if (isLocked) 
		{
			lockedIcon.gameObject.SetActive (false);
			string cost = " ";
			cost = GameManagerStore.GetPriceByName(skinData.Attributes["name"].Value, true);
			// An empty price shows " - " instead of a blank label.
			if (cost == string.Empty)
				cost = " - ";
			lockedNum.text = cost.ToString();
			lockedNum.Commit ();
			Vector3 pos = lockedNum.transform.localPosition;
			pos.z = -0.1f;
			lockedNum.transform.localPosition = pos;
		}

		// Removing before adding keeps one handler when configurate is called again.
		GetComponent<tk2dUIItem> ().OnUp -= onMouseUp;
		GetComponent<tk2dUIItem> ().OnUp += onMouseUp;
	}

	public void onMouseUp() 
	{
		if (onChoosed_evnt != null)
			onChoosed_evnt (this);
	}

	private void OnDestroy()
	{
		onChoosed_evnt = null;
	}
}
