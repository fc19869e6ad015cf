/*
 * Starts the OneSignal SDK when the component starts and registers HandleNotification for opened
 * notifications. That handler only writes the result to the Unity log.
 */
using UnityEngine;

public class OneSignalManager : MonoBehaviour {

	private static OneSignal.NotificationOpened aya;

#region MONOBEHAVIOUR METHODS

	// Use this for initialization
	void Start () {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER").HandleNotificationOpened(HandleNotification).EndInit();
    }

	void IdsAvailable(string userID, string pushToken)
    {
        print("[OneSignal] UserID:" + userID);
        print("[OneSignal] pushToken:" + pushToken);
        Debug.Log("[OneSignal] UserID:" + userID);
        Debug.Log("[OneSignal] pushToken:" + pushToken);

    }

    /// <summary>
    /// Static, so it can serve as the callback without depending on any component instance.
    /// </summary>
    static void HandleNotification(OSNotificationOpenedResult result)
    {
        Debug.Log(result);
    }

#endregion

}  // public class OneSignalManager : MonoBehaviour
