/*
 * Opens the Batch promocode popup and, on a successful AppGratuita redemption, unlocks the premium
 * game: it restores life, saves the premium flag, posts "premium_game_bought" and marks four
 * consumables unavailable. It then records which locked message to show and displays it 0.6
 * seconds later through a delayed call.
 */
using UnityEngine;

using UnityEngine.UI;

public class BatchManager : MonoBehaviour
{
    UI_OverlayLoading waiting;
    UI_LockedMessage enterPromocode;
    // Promocode
    public string code = "YOUR_BATCH_API_KEY";


      private  string APPGRATUITA_REWARD_MESSAGE = "AppGratuita_Premium";

    enum type_locked_message
    {
        APP_GRATUITA
    };

    type_locked_message currenttype;

    public BatchManager() { 
    }
    void Start() {
    }
    public void EnterPromocode() {
        enterPromocode = UI_LockedMessage.add (UI_LockedMessage.LockedMessageType.lockedPromocodeBatch, 0, 0);
    }
    private void AppgratuitaRedeemCodeSuccces(){
		Free2PlayManager.instance.RestoreLife ();
		SavesManager.getI.premiumGame = true;
		NotificationCenter.getI.postNotification ("premium_game_bought", this);
		SavesManager.getI.setAvailableCosume ("king", false);
		SavesManager.getI.setAvailableCosume ("batman", false);
		SavesManager.getI.setAvailableCosume ("mario", false);
		SavesManager.getI.setAvailableCosume ("puzzle4", false);

		SavesManager.getI.isAppGratuitaBatchMessage = true;
		currenttype = type_locked_message.APP_GRATUITA;
		// Invoke finds lockedmess by its name string, so renaming that method silently stops the
		// popup, and currenttype is set just above so the switch picks the AppGratuita message.
		Invoke ("lockedmess",0.6f);
	}

    void lockedmess()
    {
        switch (currenttype)
        {
            case type_locked_message.APP_GRATUITA:
                UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedAppGratuita, 0, 0);
                break;
        }
    }
    private void succes (){

    }
    private void failed(){

    }
    public void EnterRedeemCode(string enteredCode)
    {
        enteredCode = enteredCode + "1";
        waiting = UI_OverlayLoading.add();
    }
}
