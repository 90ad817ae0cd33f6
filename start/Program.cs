/*
 * Runs the game's startup as a console program. It takes the server addresses and the server
 * switch, builds the Prepare scene in code and steps the engine loop until the Menu level loads, a
 * warning dialog shows or 5000 frames pass. A visible dialog is printed and exits with 1, as does
 * the timeout. Otherwise it prints the player's name, money, rank points, level, stamina and
 * weapons and exits with 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The host's part: what the engine and the Prepare scene would do before the game's scripts run.
// Settings (arguments key=value, or environment SNIPERARENA_<KEY>): web, files, socket (server addresses,
// all on this machine), server=down (the game-server stand-in refuses connections).
public static class Program
{
	public static int Main(string[] args)
	{
		string web = Setting(args, "web", "http://localhost:5080");
		// By default the file server is a file URI to the fileserver folder beside the program.
		string files = Setting(args, "files", new Uri(Path.Combine(AppContext.BaseDirectory, "fileserver")).AbsoluteUri);
		string socket = Setting(args, "socket", "localhost");
		// Any value other than down leaves the game server up.
		Sfs2X.GameServer.Up = Setting(args, "server", "up") != "down";

		ConnectionControl cc = Prepare(web, files, socket);
		cc.progressText.OnTextChange += () => Console.WriteLine("[progress] " + cc.progressText.text);
		// The condition is checked before each frame, so at most 5000 frames run.
		bool ended = EngineLoop.RunUntil(() => Application.loadedLevelName == "Menu" || VisibleWarning() != null, 5000);

		// The dialog is checked first, so it decides the outcome even when Menu was also reached.
		WarningDialog warning = VisibleWarning();
		if (warning != null)
		{
			Console.WriteLine("[dialog] " + warning.header.text + ": " + warning.message.text + " [" + warning.buttonText.text + "]");
			return 1;
		}
		if (!ended)
		{
			Console.WriteLine("[stopped] no Menu level after 5000 frames");
			return 1;
		}
		Console.WriteLine("[level] " + Application.loadedLevelName);
		Console.WriteLine("[player] " + SAUser.PLAYER_NAME + ": " + Money.Dollars + " dollars, " + Money.Cry + " crystals, "
			+ Rankpoints.Value + " rankpoints, level " + Experience.GetLevel(Experience.Value) + ", stamina " + Stamina.Value);
		foreach (Weapon w in Weapons.weapons)
			Console.WriteLine("[weapon] " + w.name + (w.purchasingOptions.active ? " (installed)" : w.purchasingOptions.owned ? " (owned)" : ""));
		return 0;
	}

	static string Setting(string[] args, string key, string fallback)
	{
		// An argument wins over the environment, and the first matching argument is used: web=x
		// beats SNIPERARENA_WEB, and web= gives an empty string, not the fallback.
		foreach (string a in args)
			if (a.StartsWith(key + "="))
				return a.Substring(key.Length + 1);
		return Environment.GetEnvironmentVariable("SNIPERARENA_" + key.ToUpperInvariant()) ?? fallback;
	}

	// The Prepare scene, built in code: its objects and the fields the editor would set.
	public static ConnectionControl Prepare(string web, string files, string socket)
	{
		SniperArena.WEBSERVERADRESS = web;
		SniperArena.FILESERVERADRESS = files;
		SniperArena.SOCKETSERVERADRESS = socket;
		// The addresses are set before settings and localizations load, and the language is chosen
		// only after the localizations are loaded.
		SniperArena.LoadSettings();
		SniperArena.LoadLocalizations();
		Localization.SetCurrentLanguage(NativePlugin.GetLanguage());

		Add<SceneNameControl>("SceneNameControl").sceneName = SniperArena.SceneNames.Prepare;
		Add<SocketServer>("SocketServer");
		Add<SAFacebook>("SAFacebook");
		Add<FlurryPlugin>("FlurryPlugin");
		Add<SAAndroidBilling>("SAAndroidBilling");
		Add<LogCallback>("LogCallback");
		GA ga = Add<GA>("GA");
		// GA's analytics component lives on the same object.
		ga.googleAnalytics = ga.gameObject.AddComponent<GoogleAnalyticsV3>();

		DialogCamera dialogCamera = Add<DialogCamera>("DialogCamera");
		dialogCamera.tag = "DialogCamera";
		dialogCamera.centerPosition = new GameObject("CenterPosition").transform;
		dialogCamera.centerPosition.parent = dialogCamera.transform;

		// a prefab is an asset: it outlives the level
		WarningDialog warning = Add<WarningDialog>("WarningDialog");
		UnityEngine.Object.DontDestroyOnLoad(warning.gameObject);
		warning.header = Add<tk2dTextMesh>("Header", warning.transform);
		warning.message = Add<tk2dTextMesh>("Message", warning.transform);
		warning.button = Add<tk2dUIItem>("Button", warning.transform);
		warning.buttonText = Add<tk2dTextMesh>("Text", warning.button.transform);
		warning.spiner = new GameObject("Spiner").transform;
		warning.spiner.parent = warning.transform;

		ConnectionControl cc = Add<ConnectionControl>("ConnectionControl");
		cc.warningDialogPrefab = warning.gameObject;
		cc.progressText = Add<tk2dTextMesh>("ProgressText", cc.transform);
		cc.progressBar = Add<tk2dUIProgressBar>("ProgressBar", cc.transform);
		cc.menuSoundLoading = Sounds("MenuSoundLoading", cc.transform);
		cc.gameMenuSoundLoading = Sounds("GameMenuSoundLoading", cc.transform);

		LogoAnimation logo = Add<LogoAnimation>("Logo");
		logo.motionBlur = Add<MotionBlur>("MotionBlur", logo.transform);
		logo.anchor = Add<tk2dCameraAnchor>("Anchor", logo.transform);
		logo.loading = new GameObject("Loading").transform;
		logo.loading.parent = logo.transform;
		logo.loadingBg = Add<tk2dSlicedSprite>("LoadingBg", logo.loading);
		logo.loadingBar = Add<tk2dSlicedSprite>("LoadingBar", Add<tk2dUIProgressBar>("LoadingProgress", logo.loading).transform);
		logo.loadingLabel = Add<tk2dTextMesh>("LoadingLabel", logo.loading);
		logo.bgColorComponents = new GUItk2dSpriteColor[0];
		cc.logoAnimation = logo;

		// The warning dialog stays inactive, as a prefab would, and ConnectionControl only holds
		// it as warningDialogPrefab.
		foreach (GameObject go in roots)
			if (go != warning.gameObject)
				go.SetActive(true);
		// Clearing lets a later Prepare activate only its own objects.
		roots.Clear();
		// the logo clip's animation event
		logo.ShowLoadingBar(null);
		return cc;
	}

	public static WarningDialog VisibleWarning()
	{
		WarningDialog warning = UnityEngine.Object.FindObjectOfType<WarningDialog>();
		// Only a visible dialog counts, and a hidden one gives null.
		return warning != null && warning.isVisible() ? warning : null;
	}

	static LoadingBundle Sounds(string name, Transform parent)
	{
		LoadingBundle bundle = Add<LoadingBundle>(name, parent);
		// Both sound bundles use the same action and content type and differ only in name.
		bundle.zendActionName = "/index/getsounds";
		bundle.contenttype = LoadingBundle.ContentTypes.AC;
		bundle.autoInstantiate = false;
		bundle.dontUseMessages = true;
		return bundle;
	}

	/// <summary>
	/// Add fills this with each root object, and Prepare empties it once they are activated.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	// Inactive at the root (activated once its fields are set, as a scene loads); active under a parent.
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent == null)
		{
			go.SetActive(false);
			roots.Add(go);
		}
		else
			go.transform.parent = parent;
		return go.AddComponent<T>();
	}
}
