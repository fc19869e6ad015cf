/*
 * After configurate, posts the named notification with its sender once the delay passes, then
 * destroys its own GameObject.
 */
using UnityEngine;

public class DelayedNotification : MonoBehaviour {
	private string methodName;
	private Object sender;

	public void configurate(float delay_in, string methodName_in, Object sender_in) {
		methodName = methodName_in;
		sender = sender_in;
		Invoke ("callNotification", delay_in);
	}

	void callNotification() {
		NotificationCenter.getI.postNotificationWithoutDelay (methodName, sender);
		Destroy (gameObject);
	}
}
