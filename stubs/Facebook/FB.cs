// Stand-in for the Facebook Unity SDK 6.x: FB, FBResult, FBUtil, FBAppEventName, Facebook.HttpMethod. Never signs in.
using System;
using System.Collections.Generic;
using Facebook;

public static class FB
{
	public static bool IsInitialized { get; private set; }
	// Host/test-only setter: nothing here ever logs in.
	public static bool IsLoggedIn { get; set; }

	public static void Init(Action onInitComplete)
	{
		IsInitialized = true;
		onInitComplete?.Invoke();
	}

	public static void ActivateApp()
	{
	}

	/// <summary>
	/// Login always fails here, handing the callback an error result at once, unlike the SDK, which
	/// runs the Facebook login flow.
	/// </summary>
	public static void Login(string scope, Action<FBResult> callback)
	{
		Fail(callback);
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}

	public static void API(string query, HttpMethod method, Action<FBResult> callback)
	{
		Fail(callback);
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, Action<FBResult> callback)
	{
		Fail(callback);
	}

	static void Fail(Action<FBResult> callback)
	{
		callback?.Invoke(new FBResult("", IsLoggedIn ? "no Facebook service" : "not logged in"));
	}

	public static class AppEvents
	{
		public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
		}

		public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters)
		{
		}
	}
}

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FBUtil
{
	public static void Log(string message)
	{
		Console.WriteLine("FB: " + message);
	}

	public static void LogError(string message)
	{
		Console.Error.WriteLine("FB error: " + message);
	}
}

public static class FBAppEventName
{
	public const string Rate = "fb_mobile_rate";
}

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}
}
