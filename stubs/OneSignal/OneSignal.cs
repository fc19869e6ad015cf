// Stand-in for the OneSignal push SDK (global namespace): prints its start, and hands an opened
// notification, when a test opens one, to the registered handler.
public class OSNotificationOpenedResult
{
	public string title, body;
}

public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);
	public static bool initialized { get; private set; }
	static NotificationOpened openedHandler;

	public class UnityBuilder
	{
		public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { openedHandler = handler; return this; }
		public void EndInit() { initialized = true; UnityEngine.Debug.Log("[push] started"); }
	}

	public static UnityBuilder StartInit(string appId, string googleProjectNumber = null) { return new UnityBuilder(); }

	/// <summary>The player opens a push notification.</summary>
	public static void OpenNotification(OSNotificationOpenedResult result) { openedHandler?.Invoke(result); }
}
