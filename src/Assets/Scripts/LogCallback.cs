/*
 * Registers a global log handler that posts each exception's message and stack trace, with user
 * and device ids, to the game's web server. An exception whose stack trace equals the previous one
 * is skipped, and Trace reports through the same path.
 */
using UnityEngine;

public class LogCallback : MonoBehaviour
{
	public static LogCallback Instance;
	private static string prev_st;

	void Awake ()
	{
		Instance = this;
		Application.RegisterLogCallback(Handler);
		DontDestroyOnLoad(this);
	}

	void Handler (string message, string stackTrace, LogType type) 
	{
		if(type == LogType.Exception)
		{
			// Only the directly previous trace is compared, so two alternating exceptions are both
			// sent every time.
			if(stackTrace == prev_st)
			{
				return;
			}

			prev_st = stackTrace;

			WWWForm form = new WWWForm();
			string url = SniperArena.WEBSERVERADRESS + "/exceptions/log";
			form.AddField("user_id", SAUser.USER_DB_ID.ToString());
			form.AddField("device_id", SAUser.DEVICE_ID.ToString());
			form.AddField("message", message);
			form.AddField("stack_trace", stackTrace + StackTraceUtility.ExtractStackTrace());

			WWW w = new WWW(url, form);

			Debug.Log(message);
		}
	}

	public void Trace(string message, string stack)
	{
		Handler(message, stack, LogType.Exception);
	}
}
