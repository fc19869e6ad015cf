/*
 * Runs the unlock-all-outfits tile. configurate picks the bought or buy sprite from the saved
 * flag, hooks the tk2d button, and shows the store price while locked. Clicks are passed on to
 * listeners through onChoosed_evnt.
 */
using UnityEngine;
using System;

public class UI_UnlockAllOutfits : MonoBehaviour 
{
	public tk2dSprite 			skin;
	public GameObject 			lockedObj;
	public tk2dTextMesh			lockedNum;
	
	public bool					isLocked;
	public System.Xml.XmlNode	data;
	
	public event System.Action<UI_UnlockAllOutfits> onChoosed_evnt;
	
	/// <summary>
	/// Each call adds one more OnUp handler, so calling it twice makes a single click fire
	/// onMouseUp twice.
	/// </summary>
	public void configurate()
	{
		isLocked = !SavesManager.getI.unlockAllOutfits;
		if (isLocked)
			skin.SetSprite ("all_clothes_buy");
		else
			skin.SetSprite ("all_clothes_bought");
		
		gameObject.GetComponent<tk2dUIItem>().OnUp += onMouseUp;
		
		lockedObj.SetActive(isLocked);
		if(isLocked)
		{
			string price = string.Empty;
			var lang = LanguageManager.Instance;
			price = GameManagerStore.GetPriceByName("unlock_all_outfits", false);
			// An empty price from the store is shown as " - ".
			if (price == string.Empty)
				price = " - ";
			lockedNum.text = price.ToString();
			lockedNum.Commit();
			var vect = lockedNum.transform.localPosition;
			vect.z = -0.1f;
			lockedNum.transform.localPosition = vect;
		}
	}
 
	public void onMouseUp()
	{
		if(onChoosed_evnt != null)
		{ 
			onChoosed_evnt(this);
		} 
	}
	
	private bool getLanguage()
	{
		switch(Application.systemLanguage)
		{
		case SystemLanguage.Belarusian:           return true;
		case SystemLanguage.Estonian:           return true;
		case SystemLanguage.Latvian:           return true;
		default:break;
		}
		return false;
	}
	
	void OnDestroy()
	{
		// Drops all subscribers, so the destroyed tile keeps no references to its listeners.
		onChoosed_evnt = null;
	}
}
