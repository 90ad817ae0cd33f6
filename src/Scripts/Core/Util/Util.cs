using UnityEngine;
using System.Globalization;

public static class Util  
{
    // UnixEpoch is the datetime of the Unix epoch
    private static readonly System.DateTime UnixEpoch =
        new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

    private static NumberFormatInfo numberFormatInfo;

    // Gets the number of seconds elapsed since UnixEpoch
    public static long GetUTCUnixTimeSecs()
	{
		return (long)(System.DateTime.UtcNow - UnixEpoch).TotalSeconds; 
	}


    public static int GetUTCUnixTimeSecsLikeInt()
	{
        if (SniperArena.servertime == 0)
            return (int)(System.DateTime.UtcNow - UnixEpoch).TotalSeconds;
        else
            return (int)(SniperArena.servertime / 1000);
	}

    // Gets the number of milliseconds elapsed since UnixEpoch
    public static long GetUTCUnixTimeMSecs()
    {
        return (long)(System.DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }

	// set some default specific number format info
	public static NumberFormatInfo GetNumberFormat()
	{
        numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		numberFormatInfo.NumberGroupSeparator = " ";
		numberFormatInfo.NumberDecimalDigits = 0;
		return numberFormatInfo;
	}

}
