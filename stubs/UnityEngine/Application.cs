// Stand-in for UnityEngine (Unity 4.x engine): Application, Debug, Time, PlayerPrefs, Screen, SystemInfo and other statics.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android }

	public enum LogType { Error, Warning = 2, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		// Host side: the last level asked for.
		public static string loadedLevelName { get; internal set; }

		public static string persistentDataPath { get { return Dir("persistent"); } }
		public static string temporaryCachePath { get { return Dir("cache"); } }

		static string Dir(string name) { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SniperArena", name)).FullName; }

		// No scenes to load: records the level and ends every root object not marked DontDestroyOnLoad.
		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			foreach (var g in EngineLoop.all.ToArray()) if (g.transform._parent == null && !g._keep) Object.Destroy(g);
		}

		public static void LoadLevel(int index) { LoadLevel(index.ToString()); }

		/// <summary>
		/// The level changes inside this call, unlike Unity, which loads it in the background over
		/// later frames.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			LoadLevel(levelName);
			return new AsyncOperation();
		}

		public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit() { Debug.Log("Application.Quit"); }

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log, ""); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, "WARNING: "); }
		public static void LogError(object message) { Write(message, LogType.Error, "ERROR: "); }

		static void Write(object message, LogType type, string prefix)
		{
			var text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text);
			Application.logCallback?.Invoke(text, (message as Exception)?.StackTrace ?? "", type);
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return EngineLoop.FrameTime; } }
		public static float time { get { return (float)EngineLoop.time; } }
		public static float realtimeSinceStartup { get { return (float)EngineLoop.time; } }
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return prefs.TryGetValue(key, out var v) && v is float f ? f : 0; }
		public static string GetString(string key) { return prefs.TryGetValue(key, out var v) && v is string s ? s : ""; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		/// <summary>
		/// Save does nothing and prefs live only in memory, unlike Unity, which writes them to
		/// disk.
		/// </summary>
		public static void Save() { }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720, unlike Unity, which reports the current screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool lockCursor { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string deviceUniqueIdentifier { get { return "sniperarena-host-device-0001"; } }
	}

	public static class Security
	{
		public static bool PrefetchSocketPolicy(string ip, int atPort, int timeout) { return true; }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return Environment.StackTrace; }
	}
}
