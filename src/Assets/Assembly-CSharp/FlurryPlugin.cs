/*
 * Opens and closes a Flurry analytics session through Android JNI calls, only when
 * NativePlugin.IsAmazon() returns true. Awake publishes the instance and keeps it across scenes,
 * but the session starts only when Init is called; OnDestroy ends the session only if Init created
 * the agent.
 */
using UnityEngine;

public class FlurryPlugin : MonoBehaviour {
    public static FlurryPlugin Instance;
    private AndroidJavaClass flurryAgent;
    private AndroidJavaObject activity;
    /// <summary>
    /// Passed to FlurryAgent.init as the application key.
    /// </summary>
    private string key = "FLURRY_API_KEY";

	/// <summary>
	/// Inits the flurry.
	/// </summary>
    public void Init()
    {
        if (NativePlugin.IsAmazon())
        {
            Debug.Log("starting flurry");
            flurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent");
            // The Flurry calls need the current Android activity, which is read from Unity's
            // player class.
            activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            flurryAgent.CallStatic("init", activity, key);
            flurryAgent.CallStatic("onStartSession", activity);
            // Inspect agent version and release version
            Debug.Log("Flurry agent version: " + flurryAgent.CallStatic<int>("getAgentVersion") + ", release version: " +
                flurryAgent.CallStatic<string>("getReleaseVersion"));
        }
    }

	/// <summary>
	/// Keeps the single instance alive across scenes.
	/// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        // The null check skips ending the session when Init never ran or ran on a non-Amazon
        // build.
        if (NativePlugin.IsAmazon() && flurryAgent != null)
            flurryAgent.CallStatic("onEndSession", activity);
    }
}
