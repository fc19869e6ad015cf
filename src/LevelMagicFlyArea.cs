/*
 * Makes a level area into a tap target. A "magicFlyAreaOn" notification enables it and
 * "magicFlyAreaOff" disables it. configurate sizes the 3D touch box used by the tk2d UI item from
 * the 2D border collider, then disables that 2D collider so the later 2D raycast cannot hit it. A
 * press posts "magicFlyClicked" and plays a sound, but only when no solid non-ground collider lies
 * under the pointer.
 */
using UnityEngine;

public class LevelMagicFlyArea : LevelObject {
	[HideInInspector] public UI_TouchClickZone touchItemUtil;
	BoxCollider touchCollider = null;
	tk2dUIItem touchSensor = null;
	ColliderExtension colliderExtension = null;

	public override void configurate() {
		base.configurate();
		touchItemUtil = GetComponent<UI_TouchClickZone>();
		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();

		touchCollider = GetComponent<BoxCollider>();
		BoxCollider2D touchBorderCollider = colliderExtension.GetComponent<BoxCollider2D>();
		// The 2D collider's x and y give the touch box its width and height; depth is taken from
		// the existing box's y size.
		touchCollider.size = new Vector3(touchBorderCollider.size.x, touchBorderCollider.size.y, touchCollider.size.y);

		touchCollider.center = new Vector3(colliderExtension.transform.localPosition.x, colliderExtension.transform.localPosition.y, touchCollider.center.z);
		touchBorderCollider.enabled = false;

		touchSensor = GetComponent<tk2dUIItem>();
		touchSensor.OnDown += onMouseDown;
		// The area starts off until it is switched on by notification.
		switchOff();
	}

	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
		NotificationCenter.getI.addCallback("magicFlyAreaOn", switchOn);
		NotificationCenter.getI.addCallback("magicFlyAreaOff", switchOff);
	}

	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback("magicFlyAreaOn", switchOn);
		NotificationCenter.getI.removeCallback("magicFlyAreaOff", switchOff);
	}

	void switchOn(object sender_in) {
		touchCollider.enabled = true;
	}

	void switchOff(object sender_in = null) {
		touchCollider.enabled = false;
	}

	private void onMouseDown() {
		if (checkForColliders()) {
			NotificationCenter.getI.postNotification("magicFlyClicked", this);
			PlaySound("Bob_FlagBobobeeSet");
		}
	}

	bool checkForColliders() {
		bool result = true;
		// The pointer is mapped through the tk2d camera to a world point; a zero-direction
		// RaycastAll then returns every 2D collider overlapping that point.
		Vector2 mousePosition = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
		mousePosition = new Vector2(mousePosition.x, mousePosition.y);
		RaycastHit2D[] hits = Physics2D.RaycastAll(mousePosition, Vector2.zero);

		if(hits.Length > 0) {
			for(int i = 0;i < hits.Length;i++) {
				RaycastHit2D ray = hits[i];
				if(ray.collider != null) {
					// Triggers are skipped, and so is anything whose grandparent's name contains
					// "ground"; one other hit blocks the click, while a point with no hits passes.
					if(ray.collider.isTrigger == false && ray.collider.gameObject.transform.parent.parent.name.Contains("ground") == false) {
						result = false;
					}
				}
			}
		}
		return result;
	}
}
