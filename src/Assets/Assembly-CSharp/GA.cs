using UnityEngine;

/// <summary>
/// Google Analytics class.
/// </summary>
public class GA : MonoBehaviour {
    #region PUBLIC VARIABLES
    public GoogleAnalyticsV3 googleAnalytics;   // GOOGLE ANALYTICS
    public static GA Instance;                  // INSTANCE

    private static string old_screen = string.Empty;// OLD SCREEN
    #endregion

    #region EVENTS
    /// <summary>
	/// Start this instance.
	/// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        Instance.googleAnalytics.StartSession();
        Instance.googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventAction("start")
            .SetEventCategory("start")
            .SetEventLabel("start")
            .SetEventValue(1));

        LogScreen("Init");
    }

    void OnDestroy()
    {
        Instance.googleAnalytics.StopSession();
        Instance.googleAnalytics.Dispose();
    }
    #endregion

    #region STATIC FUNCTIONS
	/// <summary>
	/// Logs the screen.
	/// </summary>
	/// <param name="name">Name.</param>
    public static void LogScreen(string name)
    {
        if (name == old_screen)
            return;

        old_screen = name;
        Instance.googleAnalytics.LogScreen(name);
    }

	/// <summary>
	/// Logs the item.
	/// </summary>
	/// <param name="item">Item.</param>
    public static void LogItem(ItemHitBuilder item)
    {
        Instance.googleAnalytics.LogItem(item);
    }

    #endregion
}
