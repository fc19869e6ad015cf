using UnityEngine;

public class GoogleAnalytics : MonoBehaviour {
    private static GoogleAnalyticsV4 googleAnalytics;

    void Awake()
    {
    }

    void Start()
    {
        // Needs an object named "GAv4" in the scene; Find returns null without it.
        GoogleAnalyticsV4 ga = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        ga.bundleIdentifier = "com.quavoto.snailbob2.gp";
        // A player who restricted analytics gets the IP anonymized and no ad ID use.
        ga.anonymizeIP = SavesManager.getI.restrict_analytic;
        ga.enableAdId = !SavesManager.getI.restrict_analytic;
    }

    /// <summary>
    /// Each event opens a session, logs with value 0, closes the session and dispatches at once.
    /// </summary>
    public static void SendEventAnalytics(string category, string action = null, string label = null)
    {
        GoogleAnalyticsV4 ga = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        ga.StartSession();
        ga.LogEvent(category, action, label, 0);
        ga.StopSession();
        ga.DispatchHits();
    }
}
