/*
 * Opens the shop once bob's sensor enters this object's trigger, freezing bob and adding an
 * overlay; after the shop closes, the overlay goes and, one second later, the shop tutorial and
 * level completion notifications are posted in that order.
 */
using UnityEngine;

public class LevelTutorialTwo : MonoBehaviour {

	private ColliderExtension trigger;

	void Start () 
	{
		trigger = GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		if ((collider_in.name == "sensor") && (collider_in.transform.parent.name == "bob"))
		{
			trigger.onColliderEnter_evnt -= onTriggerEnter;
			collider_in.transform.parent.GetComponent<BobController>().IsKinematic = true;
			UI_Shop.add(true, true, null, string.Empty, false).toClose_evnt += onShopClosed;
			UI_Overlay.add(71f);
		}
	}
	void onShopClosed(UI_Shop shop_in)
	{
		UI_Overlay.remove();
		Invoke("completeLevel", 1f);
	}
	void completeLevel () 
	{
		NotificationCenter.getI.postNotification("Show_Shop_Tutorial", this);
		NotificationCenter.getI.postNotification("level_completed", this);
	}
}
