// Stand-in for the AppsFlyer Unity plugin: AppsFlyer.trackRichEvent. Sends nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
	}
}
