/*
 * Hides its parent panel if all chapters are already unlocked. Otherwise the button starts the
 * purchase, and the "unlock_all_chapters_bought" notification destroys the panel.
 */
using UnityEngine;

public class UI_UnlockAllChapters : MonoBehaviour
{
	tk2dUIItem   button;

	void Awake()
	{
		if(SavesManager.getI.unlockAllChapters == true)
		{
			transform.parent.gameObject.SetActive(false);
		}
		else
		{
			button = GetComponent<tk2dUIItem>();
			button.OnUp += Button_OnUp;
			NotificationCenter.getI.addCallback("unlock_all_chapters_bought",hidePanel);
		}
	}
	void hidePanel(Object arg)
	{
		Destroy(transform.parent.gameObject);
	}

	void Button_OnUp()
	{
		GameManagerStore.BuyAllLevels();
	}
}
