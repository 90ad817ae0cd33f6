using UnityEngine;

// The host's part: what the engine and the Prepare scene would do before the game's scripts run.
public static class Program
{
	public static int Main(string[] args)
	{
		SniperArena.LoadSettings();
		Debug.Log("Settings: input " + SniperArena.inputType + ", platform " + SniperArena.currentPlatform);
		return 0;
	}
}
