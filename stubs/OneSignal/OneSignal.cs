// Stand-in for the OneSignal push SDK (global namespace): records the app id it was started with
// and hands an opened notification, when the host or a test opens one, to the registered handler.
public class OSNotificationOpenedResult
{
	public string title, body;
}

public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);
	public static string appId { get; private set; }
	public static bool initialized { get; private set; }
	static NotificationOpened openedHandler;

	public class UnityBuilder
	{
		public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { openedHandler = handler; return this; }
		public void EndInit() { initialized = true; }
	}

	public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
	{
		OneSignal.appId = appId;
		return new UnityBuilder();
	}

	/// <summary>The player opens a push notification.</summary>
	public static void OpenNotification(OSNotificationOpenedResult result) { openedHandler?.Invoke(result); }
}
