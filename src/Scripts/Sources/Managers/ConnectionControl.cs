/*
 * Drives the client's start-up and reconnect path: once the logo animation is ready it waits for a
 * platform identity, fetches server addresses once, opens the SmartFox socket, logs in, and copies
 * the login response into the game's static state. On the first successful login it chains
 * localization, font and two sound-bundle downloads before finishing; on later logins it skips
 * straight to finishing, which loads the Menu scene and starts one-second ping and periodic
 * stamina loops. Every connection or login failure replaces any open warning dialog with a new one
 * whose button restarts the whole connect sequence. The object survives scene loads, and two
 * static flags carry the address-fetch and bundle-loaded state across reconnects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// One persistent component that owns the connect, login and first-load sequence and reacts to the
/// socket server's connection, login and game-connection events.
/// </summary>
public class ConnectionControl : MonoBehaviour
{
	/// <summary>
	/// Status line under the progress bar; every text write goes through SetProgressText, which
	/// does nothing when this is null.
	/// </summary>
	public tk2dTextMesh progressText;
	/// <summary>
	/// Its OnReady event is the trigger for the whole connection sequence (see Start and
	/// LoadingAnimationReady).
	/// </summary>
	public LogoAnimation logoAnimation;
	/// <summary>
	/// Instantiated afresh by CreateWarningDialog for every error or lost-connection message.
	/// </summary>
	public GameObject warningDialogPrefab;
	public tk2dUIProgressBar progressBar;

	/// <summary>
	/// Downloader for the menu sounds; its completion hands off to the game-menu sounds download.
	/// </summary>
	public LoadingBundle menuSoundLoading;
	public LoadingBundle gameMenuSoundLoading;

	/// <summary>
	/// The most recently created warning dialog; null until the first error, which SocketConnect2
	/// and OnJoinSuccess test to tell a retry from a first attempt.
	/// </summary>
	private WarningDialog warningDialog;

	private SocketServer ss;

	/// <summary>
	/// Guard so PingPongInit starts only one self-restarting ping loop; OnApplicationPause clears
	/// it after stopping the loop.
	/// </summary>
	private bool _pingpongInited = false;
	private bool _staminaInited = false;
    /// <summary>
    /// True until the first OnJoinSuccess; LoadingAnimationReady only subscribes to billing
    /// connection events while it is still true.
    /// </summary>
    private bool _isfirstload = true;

	private bool web_policy_ok = false;
	/// <summary>
	/// Static, so it survives this object: once any login has finished the bundle chain, later
	/// logins skip the localization, font and sound downloads.
	/// </summary>
	private static bool bundles_loaded = false;

	/// <summary>
	/// Kept from OnLoginSuccess so the sound download callback, which runs later, can still read
	/// the battle results it carried.
	/// </summary>
	private ISFSObject loginResponse;

    /// <summary>
    /// Identity sent as "gmail" on web builds; WaitForGoogleIDToken polls it and OnGoogleIDToken
    /// overwrites it.
    /// </summary>
    private string google_id_token = "player@mail.example";

	/// <summary>
	/// Static: true until GetServerIP succeeds, so a failed address fetch is retried on the next
	/// SocketConnect while a success is kept for the rest of the process.
	/// </summary>
	private static bool first_connect = true;

    /// <summary>
    /// Copies one battle-result object from the server into the static BattleResults and Stamina
    /// state and forces the menu to open on the battle results screen; called from socket events
    /// and from stored login responses.
    /// </summary>
    void OnBattleResults(ISFSObject battledata)
    {
        BattleResults.iswin = battledata.GetBool("iswin");
		BattleResults.dollars = battledata.GetInt("dollars");
		BattleResults.crystals = battledata.GetInt("crystals");
		BattleResults.rankpoints = battledata.GetInt("rankpoints");
		BattleResults.experience = battledata.GetInt("experience");
		BattleResults.stamina = battledata.GetInt("stamina");
		BattleResults.shoots = battledata.GetInt("shoots");
		BattleResults.kills = battledata.GetInt("kills");
		BattleResults.accuary = battledata.GetDouble("accuary");
		BattleResults.headshoots = battledata.GetInt("headshoots");
		BattleResults.deaths = battledata.GetInt("deaths");
        BattleResults.blitzkrieg = battledata.GetBool("blitzkrieg");
        BattleResults.coldblood = battledata.GetBool("coldblood");
        BattleResults.best = battledata.GetBool("best");
        BattleResults.applovin = battledata.GetInt("applovin");

		// Stamina arrives as a double here but as a float in the login response, hence the cast.
		Stamina.Value = (float)battledata.GetDouble("stamina_val");
		Stamina.lastusingtime = battledata.GetInt("lastusingtime");

        // A missing popups array is replaced with an empty one, so the loop below and later
        // readers of BattleResults.popups can index it without a null check.
        BattleResults.popups = battledata.GetSFSArray("popups");
        if (BattleResults.popups == null) {
			BattleResults.popups = new SFSArray();
        }

        for (int i = 0; i < BattleResults.popups.Size() ; i++) {
			ISFSObject obj = BattleResults.popups.GetSFSObject(i);
			Debug.Log("Popup: " + obj.GetUtfString("type"));
        }

        // The screen choice is only recorded here; whatever reads ForcedNavigator acts on it, and
        // a lost connection resets it to None.
        ForcedNavigator.showscreen = ForcedNavigator.ForcedScreens.MenuBattleResults;

		// Tuning rewards are optional in the payload; when the key is absent the previously stored
		// list is kept.
		if (battledata.ContainsKey("tuningrewards")) {
			ServerData.tuningRewards = battledata.GetSFSArray("tuningrewards");
			Debug.Log("Tuning rewards updated");
		}
    }

	/// <summary>
	/// Keeps this object alive across Application.LoadLevel, so the callbacks and coroutines
	/// started here outlive the loading scene.
	/// </summary>
	void Awake()
	{
		ConnectionControl[] cc = (ConnectionControl[])GameObject.FindObjectsOfType(typeof(ConnectionControl)); 
		if(Application.isPlaying){
			DontDestroyOnLoad(this.gameObject);
		}
	}

	// Use this for initialization
	void Start()
	{
        // Find returns null when the object is missing and GetComponent on null throws, which
        // lands in the catch below.
        try
        {
            ss = GameObject.Find("SocketServer").GetComponent<SocketServer>();
        }
        catch
        {
            Debug.LogWarning("Cant find SocketServer GameObject and Component");
            // Returning here skips every subscription below, so the logo animation never starts
            // the connection sequence.
            return;
        }

		ss.OnBattleResults += OnBattleResults;

        // The connection sequence starts only when the logo animation reports it is ready.
        logoAnimation.OnReady += LoadingAnimationReady;

        SetProgressText(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_SYNCRONIZATION")));

        // The two sound downloads are chained: the menu sounds callback starts the game-menu
        // download, and that callback finishes the join.
        menuSoundLoading.OnDownloadedAC += OnDownloadedMenuSounds;
        gameMenuSoundLoading.OnDownloadedAC += OnDownloadedGameMenuSounds;
        SAFacebook.Instance.Init();
        GameKitPlugin.Start();
        FlurryPlugin.Instance.Init();
        SAAndroidBilling.Instance.AmazonInit();
	}

	#region const for trafic save loading
	/// <summary>
	/// Receives the web identity string; its method name matches the SendMessage target inside the
	/// script text built in WaitForGoogleIDToken.
	/// </summary>
	void OnGoogleIDToken (string token)
	{
		this.google_id_token = token;
	}

	/// <summary>
	/// First link of the sound-bundle chain: requests the bundle named by the form field at the
	/// version set in ServerData, and OnDownloadedMenuSounds fires when it arrives.
	/// </summary>
	void DownloadMenuSounds()
	{

        LoadingBundle.FormData soundField = new LoadingBundle.FormData { label = "soundName", value = "MenuSounds" };
        menuSoundLoading.formData = new LoadingBundle.FormData[] { soundField };
		menuSoundLoading.version = ServerData.MENU_SOUNDS_BUNDLE_VERSION;
		menuSoundLoading.Download();
		SetProgressText(Localization.GetTranslationForWord(Localization.GetWord("LOADING_MENUSOUNDS")));
		progressBar.Value = 0.15f;
	}

	/// <summary>
	/// Second link of the sound chain; its completion callback OnDownloadedGameMenuSounds ends the
	/// first-load path.
	/// </summary>
	void DownloadGameMenuSounds()
	{
        LoadingBundle.FormData soundField = new LoadingBundle.FormData { label = "soundName", value = "GameMenuSounds" };
        gameMenuSoundLoading.formData = new LoadingBundle.FormData[] {soundField};
		gameMenuSoundLoading.version = ServerData.GAME_MENU_SOUNDS_BUNDLE_VERSION;
		gameMenuSoundLoading.Download();
		SetProgressText(Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEMENUSOUNDS")));
		progressBar.Value = 0.05f;
	}

	/// <summary>
	/// Last step of the first-load chain: stores the clips, then replays any battle results carried
	/// by the stored login response before finishing the join, the same way OnLoginSuccess does
	/// when bundles are already loaded.
	/// </summary>
	void OnDownloadedGameMenuSounds (List<AudioClip> audioClips)
	{
        Sounds.gameMenu.sounds = audioClips;
        if (loginResponse.ContainsKey("battleresults"))
        {
            OnBattleResults(loginResponse.GetSFSObject("battleresults"));
        }
		OnJoinSuccess();
	}

	#endregion

	/// <summary>
	/// Polls every 0.5 s until the GameKit plugin reports it has started, then connects; there is
	/// no timeout.
	/// </summary>
	IEnumerator WaitForGKStart()
	{
		while (!GameKitPlugin.IsStarted())
		{
			yield return new WaitForSeconds(0.5f);
		}
		SocketConnect();
	}
	/// <summary>
	/// Waits, polling every 0.3 s, until google_id_token is non-empty and then connects; the loop
	/// has no timeout.
	/// </summary>
	IEnumerator WaitForGoogleIDToken()
	{
        string code = "auth2 = gapi.auth2.getAuthInstance();" +
                      "auth2.signIn().then(function() {" +
                      "$u.getUnity().SendMessage(\"ConnectionControl\", \"OnGoogleIDToken\", auth2.currentUser.get().getBasicProfile().getEmail());" +
                      "});";
		while (string.IsNullOrEmpty(this.google_id_token))
		{
			yield return new WaitForSeconds(0.3f);
		}
		SocketConnect();
	}

    /// <summary>
    /// Polls every 0.5 s until the billing singleton holds an Amazon user id; an "ERROR" id also
    /// ends the wait, and SocketConnect2 then shows the no-account dialog.
    /// </summary>
    IEnumerator WaitForAmazonLogin()
    {
        while (string.IsNullOrEmpty(SAAndroidBilling.Instance.amazon_user_id))
        {
            Debug.Log("Wait for amazon login...");
            yield return new WaitForSeconds(0.5f);
        }
        SocketConnect();
    }

	/// <summary>
	/// Stores the menu clips and starts the game-menu download, keeping the two bundles strictly
	/// sequential.
	/// </summary>
	void OnDownloadedMenuSounds(List<AudioClip> audioClips)
	{
        Sounds.menu.sounds = audioClips;
		DownloadGameMenuSounds();
	}
	
    /// <summary>
    /// Entry point of the sequence, run when the logo animation is ready: sets a hashed device id,
    /// then picks a platform-specific wait before SocketConnect.
    /// </summary>
    public void LoadingAnimationReady()
    {
        if (_isfirstload)
        {
            if (NativePlugin.IsIOS() || NativePlugin.IsAndroid())
            {
                // The billing hookup is skipped in the Windows editor even when the platform
                // checks report a mobile target.
                if (Application.platform != RuntimePlatform.WindowsEditor) {
                    //ищем класс в сцене 
                    SAAndroidBilling sa = FindObjectOfType(typeof(SAAndroidBilling)) as SAAndroidBilling;
                    //подписываемся на события
                    sa.OnConnectionSuccess += OnAndroidBillingConnectionSuccess;
                    sa.OnConnectionError += OnAndroidBillingConnectionError;
                }
            }
        }
		// DEVICE_ID starts as the MD5 of the raw device identifier; SocketLogin sends this value
		// as "old_id" before overwriting it.
		SAUser.DEVICE_ID = SystemInfo.deviceUniqueIdentifier;
		using (MD5 md5Hash = MD5.Create())
        {
            SAUser.DEVICE_ID = SAMD5Hash.GetMd5Hash(md5Hash,
                             SAUser.DEVICE_ID);
        }
        SetProgressText(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_SYNCRONIZATION")));
        progressBar.Value = 0.3f;

		// iOS waits for GameKit, Amazon waits for a user id, web waits for the identity token, and
		// every other platform connects at once.
		if (NativePlugin.IsIOS())
        {
            StartCoroutine("WaitForGKStart");
        }
		else if (NativePlugin.IsAmazon())
        {
            StartCoroutine("WaitForAmazonLogin");
        }
		else if (NativePlugin.IsWeb())
		{
			StartCoroutine("WaitForGoogleIDToken");
		}
		else
        {
            SocketConnect();
        }
	}

	/// <summary>
	/// Handles the server's pong: the round trip is the current UTC milliseconds minus the client
	/// timestamp echoed back, e.g. sent at 1000 and received at 1085 logs 85; the server time is
	/// stored for the rest of the game.
	/// </summary>
	void OnPong(long cT, long sT)
	{
		if (SniperArena.PING_DEBUGMODE) Debug.Log("Ping: " + (Util.GetUTCUnixTimeMSecs() - cT));
		SniperArena.servertime = sT;
    }

	#region Socket Connecting

	/// <summary>
	/// Every retry button and every platform wait ends here: the address list is fetched only until
	/// one fetch succeeds, after which it goes straight to the socket connect.
	/// </summary>
	public void SocketConnect()
	{
		if (first_connect)
		{
			StartCoroutine("GetServerIP");
		}
		else
        {
			SocketConnect2();
		}
	}
    
	/// <summary>
	/// Asks the web server for a comma-separated address list and assigns up to four entries in
	/// order: web, file, socket, game.
	/// </summary>
	IEnumerator GetServerIP()
	{
		WWW www = new WWW(SniperArena.WEBSERVERADRESS + "/index/getserverip?ver=0.6.6.65&platform=" + NativePlugin.GetPlatformID());
		yield return www;
		// Whether the request fails or succeeds, SocketConnect2 still runs below with whatever
		// addresses are current, and only a success clears first_connect.
		if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
		{
			// Empty entries are dropped, which shifts later positions: "a,,b" yields two entries,
			// so "b" becomes the file server and the socket and game addresses keep their old
			// values.
			var ips = www.text.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
			if (ips.Length > 0) SniperArena.WEBSERVERADRESS = ips[0];
			if (ips.Length > 1) SniperArena.FILESERVERADRESS = ips[1];
			if (ips.Length > 2) SniperArena.SOCKETSERVERADRESS = ips[2];
			if (ips.Length > 3) SniperArena.GAMESERVERADRESS = ips[3];
			Debug.Log("Got servers: web: " + SniperArena.WEBSERVERADRESS + ", file: " + SniperArena.FILESERVERADRESS +
								   ", socket: " + SniperArena.SOCKETSERVERADRESS + ", game: " + SniperArena.GAMESERVERADRESS);
			first_connect = false;
		}
		else
        {
			Debug.Log("Error getting server address");
		}
        SocketConnect2();
	}

	/// <summary>
	/// Checks device preconditions, tears down both existing connections, rewires the socket events
	/// and opens a fresh connection; each failed check shows its own dialog and stops before any
	/// network call.
	/// </summary>
	public void SocketConnect2()
	{
		if (string.IsNullOrEmpty(NativePlugin.getMacAddress()))
        {
			OnConnectionErrorNoMacAddress();
			return;
		}

		if (NativePlugin.IsGoogle())
		{
			if (string.IsNullOrEmpty(NativePlugin.GetGoogleEmail()))
			{
				OnConnectionErrorNoGMail();
				return;
			}
		}
		else if (NativePlugin.IsAmazon() && SAAndroidBilling.Instance.amazon_user_id == "ERROR")
        {
			OnConnectionErrorNoGMail();
			return;
		}

		// The threshold is compared with whatever unit NativePlugin.GetFreeSpace returns.
		if (NativePlugin.GetFreeSpace() < 100)
        {
			OnConnectionErrorNoFreeSpace();
			return;
        }

        ss.Disconnect();
		ss.DisconnectGame();
        // A non-null dialog means this is a retry after an error: the dialog's button is swapped
        // for a spinner while connecting, and loaded weapon models are destroyed so they can be
        // reloaded.
        if (warningDialog != null)
        {
            warningDialog.button.gameObject.SetActive(false);
            warningDialog.spiner.gameObject.SetActive(true);
            foreach (Weapon w in Weapons.weapons)
            {
                if (w.bundleOptions.model != null)
                {
                    Destroy(w.bundleOptions.model);
                    w.bundleOptions.model = null;
                }
            }
        }
        // All delegate lists are reset before Init and before the += lines below, so each retry
        // starts with exactly this set of handlers; the order matters because resetting after
        // subscribing would drop them.
        ss.ResetConnectionDelegates();
        ss.ResetGameDelegates();
        ss.ResetLoginDelegates();
        ss.ResetJoinDelegates();
        ss.Init();
        ss.SetProcessingEvents(true);
		ss.OnConnectionSuccess += OnConnectionSuccess;
		ss.OnConnectionError += OnConnectionError;
		ss.OnConnectionLost += OnConnectionLost;

		ss.OnGameConnectionSuccess += OnGameConnectionSuccess;
		ss.OnGameConnectionError += OnGameConnectionError;
		ss.OnGameConnectionLost += OnGameConnectionLost;
        ss.Connect(SniperArena.SOCKETSERVERADRESS, 9933);
	}
    
	/// <summary>
	/// Builds the login payload from device and account data and logs in under a derived user name;
	/// login and join handlers are reset first so repeated logins do not stack callbacks.
	/// </summary>
	void SocketLogin()
	{
        string ios_player_id = string.Empty;
        if (NativePlugin.IsIOS())
        {
            if (GameKitPlugin.IsAuthenticated())
            {
                ios_player_id = GameKitPlugin.GetPlayerID();
            }
        }
        // Cleared before every login so that lost-connection events after this point show their
        // dialog again.
        SocketServer.IsResetProgress = false;
        ss.ResetLoginDelegates();
        ss.ResetJoinDelegates();
        ss.OnLoginSuccess += OnLoginSuccess;
        ss.OnLoginError += OnLoginError;
        ISFSObject inData = new SFSObject();
        inData.PutUtfString("clientstringversion", "0.6.6.65");
        string mac = NativePlugin.getMacAddress();
        string id = NativePlugin.GetDeviceID();
		// Amazon builds use the Amazon user id in the gmail slot, web builds use the stored token,
		// and the rest use the Google email.
		string gmail = NativePlugin.IsAmazon() ? SAAndroidBilling.Instance.amazon_user_id : NativePlugin.GetGoogleEmail();
		if (NativePlugin.IsWeb())
        {
			gmail = google_id_token;
		}
		inData.PutInt("v", 2);
        inData.PutUtfString("model", NativePlugin.GetModel());
        inData.PutUtfString("os_ver", NativePlugin.GetVersion());
        inData.PutUtfString("lang", NativePlugin.GetLanguage());
        inData.PutUtfString("country", NativePlugin.GetCountry());
        inData.PutUtfString("bundle", NativePlugin.GetBundleID());
		inData.PutUtfString("gmail", gmail);
        inData.PutUtfString("ios_player_id", ios_player_id);
        inData.PutUtfString("mac", mac);
        inData.PutUtfString("idfa", id);
        inData.PutUtfString("old_id", SAUser.DEVICE_ID);
		inData.PutInt("platform", NativePlugin.GetPlatformID());
		// DEVICE_ID is overwritten three times in a row, each value read into the payload before
		// the next overwrite: MD5(id + mac) goes out as "prev_id", MD5(mac + a fixed suffix) as
		// "mac_id".
		using (MD5 md5Hash = MD5.Create())
		{
			SAUser.DEVICE_ID = SAMD5Hash.GetMd5Hash(md5Hash, id+mac);
		}
        inData.PutUtfString("prev_id", SAUser.DEVICE_ID);
        using (MD5 md5Hash = MD5.Create())
        {
            SAUser.DEVICE_ID = SAMD5Hash.GetMd5Hash(md5Hash, mac+"BADSANTA");
        }
        inData.PutUtfString("mac_id", SAUser.DEVICE_ID);
        // With a non-empty account string the final login name is MD5(gmail + a fixed suffix);
        // otherwise the mac-based hash from the previous step stays as the login name.
        if (gmail.Length > 0)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                SAUser.DEVICE_ID = SAMD5Hash.GetMd5Hash(md5Hash, gmail + "ORSIS");
            }
        }
		ss.Login(SAUser.DEVICE_ID, "SniperArena", inData);
	}

    /// <summary>
    /// Logs into the game connection with the token and database id saved by OnLoginSuccess, so it
    /// only makes sense after a successful main login.
    /// </summary>
    void SocketLoginGame()
    {
        ISFSObject obj = new SFSObject();
        obj.PutInt("user_id", (int) SAUser.USER_DB_ID);
        ss.LoginGame(SAUser.GAME_LOGIN_TOKEN, obj);
    }

    #region Soket Events

    /// <summary>
    /// Main socket connected: advances progress and starts the login, whose result arrives in
    /// OnLoginSuccess or OnLoginError.
    /// </summary>
    void OnConnectionSuccess()
	{
        Debug.Log("OnConnectionSuccess");
        SetProgressText(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOGIN")));
		if (progressBar != null)
		{
			progressBar.Value = 0.4f;
		}
		SocketLogin();
	}

	/// <summary>
	/// Shows a connection-problem dialog whose button hides it and restarts the full connect
	/// sequence.
	/// </summary>
	void OnConnectionError()
	{
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_PROBLEM_HEADER")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_PROBLEM_MESSAGE")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		warningDialog.button.OnClick += ButtonConnectionError;
		warningDialog.Show();
	}

    /// <summary>
    /// The game connection's next step is its own login, using the token from the main login.
    /// </summary>
    void OnGameConnectionSuccess()
    {
        Debug.Log("OnConnectionSuccess");
        SocketLoginGame();
    }

	void OnGameConnectionError()
	{
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_PROBLEM_HEADER")),
		Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_PROBLEM_MESSAGE")),
		Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		warningDialog.button.OnClick += ButtonConnectionError;
		warningDialog.Show();
	}

	/// <summary>
	/// Builds a socket-policy dialog with the same retry button as the other connection errors.
	/// </summary>
	void OnConnectionErrorNoSocketPolicy()
	{
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_SOCKET_POLICY_HEADER")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_SOCKET_POLICY_MESSAGE")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		warningDialog.button.OnClick += ButtonConnectionError;
		warningDialog.Show();
	}

	void OnConnectionErrorNoGMail()
	{
		Debug.Log("OnConnectionErrorNoGMail");
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_NO_GMAIL_HEADER")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_NO_GMAIL_TEXT")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		warningDialog.button.OnClick += ButtonConnectionError;
		warningDialog.Show();
	}

	void OnConnectionErrorNoFreeSpace()
	{
		Debug.Log("OnConnectionErrorNoFreeSpace");
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_NO_FREE_SPACE_HEADER")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_NO_FREE_SPACE_TEXT")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		warningDialog.button.OnClick += ButtonConnectionError;
		warningDialog.Show();
	}
	
	void OnConnectionErrorNoMacAddress()
	{
		Debug.Log("OnConnectionErrorNoMacAddress");
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_WIFI_HEADER")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_WIFI_TEXT")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		warningDialog.button.OnClick += ButtonConnectionError;
		warningDialog.Show();
	}

	/// <summary>
	/// Retry for connection and precondition errors: hides the dialog and reruns SocketConnect,
	/// which repeats the checks in SocketConnect2.
	/// </summary>
	void ButtonConnectionError()
	{
		warningDialog.Hide();
		SocketConnect();
	}

	/// <summary>
	/// Main connection dropped: when a progress reset is in progress no dialog is shown; otherwise
	/// the retry dialog appears and any forced screen is cancelled.
	/// </summary>
	void OnConnectionLost()
	{
        if (SocketServer.IsResetProgress) return;
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_HEADER")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_MESSAGE")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		Debug.Log("Lost Connection Main");
		warningDialog.button.OnClick += ButtonConnectionLost;
		warningDialog.Show();
        ForcedNavigator.showscreen = ForcedNavigator.ForcedScreens.None;
	}

	/// <summary>
	/// Same handling as OnConnectionLost, for the game connection.
	/// </summary>
	void OnGameConnectionLost()
	{
        if (SocketServer.IsResetProgress) return;
		CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_HEADER")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_MESSAGE")),
			Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
		Debug.Log("Lost Connection Game");
		warningDialog.button.OnClick += ButtonConnectionLost;
		warningDialog.Show();
        ForcedNavigator.showscreen = ForcedNavigator.ForcedScreens.None;
	}

	/// <summary>
	/// Retry for lost connections and login errors: resets the progress bar to the pre-connect
	/// value and reruns SocketConnect without hiding the dialog; CreateWarningDialog closes old
	/// dialogs when the next one is built.
	/// </summary>
	void ButtonConnectionLost()
	{
		if (progressBar != null)
		{
			progressBar.Value = 0.3f;
		}
		SocketConnect();
	}

	/// <summary>
	/// Copies the whole login response into static game state, stores it, then either starts the
	/// first-load download chain or, when bundles are already loaded, finishes the join directly.
	/// </summary>
	void OnLoginSuccess(ISFSObject responseData)
	{
        Debug.Log("OnLoginSuccess");
		SetProgressText(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_JOIN")));
		if (progressBar != null)
		{
			progressBar.Value = 0.7f;
		}
        string[] jsonweaponcamo = responseData.GetSFSObject("weaponcamo").GetUtfStringArray("jsonweaponcamo");
        string[] jsonweaponcamobundle = responseData.GetSFSObject("weaponcamo").GetUtfStringArray("jsonweaponcamobundle");
        Tunings.SetTuningData(jsonweaponcamo);
        Tunings.SetTuningBundleData(jsonweaponcamobundle);
        // The response carries weapons and helmets either as separate base and user arrays or as
        // one combined array each; the presence of "jsonweaponsbase" picks the format for both.
        if (responseData.GetSFSObject("weapons").ContainsKey("jsonweaponsbase"))
        {
			Debug.Log("Using base/user weapon/helmet data");
            Weapons.SetDataBase(responseData.GetSFSObject("weapons").GetUtfStringArray("jsonweaponsbase"));
            Weapons.SetDataUser(responseData.GetSFSObject("weapons").GetUtfStringArray("jsonweaponsuser"));
            Helmets.SetDataBase(responseData.GetSFSObject("helmets").GetUtfStringArray("jsonhelmetsbase"));
            Helmets.SetDataUser(responseData.GetSFSObject("helmets").GetUtfStringArray("jsonhelmetsuser"));
        }
        else
        {
            Debug.Log("Using combined weapon/helmet data");
            string[] jsonweapons = responseData.GetSFSObject("weapons").GetUtfStringArray("jsonweapons");
            Weapons.SetData(jsonweapons);
            string[] jsonhelmets = responseData.GetSFSObject("helmets").GetUtfStringArray("jsonhelmets");
            Helmets.SetData(jsonhelmets);
        }
        Experience.SetupLevels(responseData.GetSFSArray("levels"));
        Title.SetupTitles(responseData.GetSFSArray("titles"));
		Rankpoints.Value = responseData.GetInt("rankpoints");
		Experience.Value = responseData.GetInt("experience");
		Stamina.Value = responseData.GetSFSObject("stamina").GetFloat("value");
        Stamina.lastusingtime = responseData.GetSFSObject("stamina").GetInt("lastusingtime");
        Stamina.facebooktime = responseData.GetSFSObject("stamina").GetInt("facebooktime");
		Money.Dollars = responseData.GetSFSObject("money").GetInt("dollars");
        Money.Cry = responseData.GetSFSObject("money").GetInt("crystals");
		SAUser.PLAYER_NAME = responseData.GetUtfString("nickname");
		// Saved for SocketLoginGame, which sends this token on the game connection.
		SAUser.GAME_LOGIN_TOKEN= responseData.GetUtfString("game_token");

		SAUser.flag_id = responseData.GetInt ("flag");
		SAUser.flag_region_id = responseData.GetInt ("flag_region");
		SAUser.avatar_id = responseData.GetInt ("avatar_id");

		SAUser.squad_id = responseData.GetInt ("squad_id");

		// A squad id of 0 means no squad, so the squad object is only parsed for a non-zero id.
		if (SAUser.squad_id != 0)
		{
			SAUser.squad = new Squad (responseData.GetSFSObject ("squad"));
		}
		else
        {
			SAUser.squad = null;
		}

		SAUser.dq_rank = responseData.GetInt("dq_rank");
		SAUser.league = responseData.GetInt("league");
		// Boosters are reset on every login rather than read from the response.
		SAUser.booster_location = 0;
		SAUser.booster_health = false;
		SAUser.booster_bullet = false;
		SAUser.booster_pending = false;

		SAUser.UpdateFriends(responseData);

		SAUser.gift_dollars = responseData.GetInt("gift_dollars");
		SAUser.gift_crystals = responseData.GetInt("gift_crystals");

		Localization.SetupLanguages(responseData.GetSFSArray("languages"));
		Localization.SetCurrentLanguage(responseData.GetInt("language"));
		Series.SetupSeries(responseData.GetSFSArray("seriesarray"));
		SAFacebook.Instance.facebookreward = responseData.GetInt("facebookreward") == 0 ? false : true;

		AmmoLevel.AMMOLEVEL = responseData.GetSFSObject("ammolevels").GetInt("AMMOLEVEL");
		AmmoLevel.WEAPONLEVEL = responseData.GetSFSObject("ammolevels").GetInt("WEAPONLEVEL");
		AmmoLevel.HELMETLEVEL = responseData.GetSFSObject("ammolevels").GetInt("HELMETLEVEL");
        SAUser.USER_DB_ID = responseData.GetLong("db_id");
        AndroidSkus.SetupSkus(responseData.GetSFSArray("androidskus"));
        SAAndroidBilling.Instance.Init();
		GameChat.Setup(responseData.GetByteArray("gamechatb").Bytes);
        ServerData.Setup(responseData);
		Achievements.Setup(responseData);
		Shop.Setup(responseData);
		War.Setup(responseData.GetSFSObject("war"));
        SAUser.avatars = new List<int>(responseData.GetIntArray("avatars"));
        SAUser.flags = new List<int>(responseData.GetIntArray("flags"));
        SAUser.boosters = responseData.GetIntArray("boosters");
		SAUser.cups = responseData.GetIntArray("cups");
		SAUser.is_veteran = responseData.GetBool("veteran");

		SAUser.UpdateInvites(responseData.GetSFSArray("squad_invites"));
		SAUser.tutorial_stage = responseData.GetInt("tutorial_stage");
		SAUser.chat_ban = responseData.GetInt("chat_ban");

        SAUser.is_donater = responseData.GetInt("donater") == 0 ? false : true;

        SAUser.adv_engine = responseData.GetInt("adv_engine");

		// Three slots but only indices 1 and 2 are filled from the response, so index 0 stays 0.
		ChatRoom.new_message_count = new int[3];
		ChatRoom.new_message_count[1] = responseData.GetInt("chat_new_1");
		ChatRoom.new_message_count[2] = responseData.GetInt("chat_new_2");
		Debug.Log("Room 1 has "+ChatRoom.new_message_count[1]+" new messages");
		Debug.Log("Room 2 has "+ChatRoom.new_message_count[2]+" new messages");
        Debug.Log("Adv engine: " + SAUser.adv_engine);
        AdvPluginBase.Instance.Init(SAUser.adv_engine);
        AdvPluginBase.Instance.SetUserID(SAUser.USER_DB_ID.ToString());
		// Must be stored before the branch below, since both paths read it for battle results.
		this.loginResponse = responseData;
        if (!bundles_loaded)
        {
            LocalizationDownloader.Instance.DownloadComplete += this.OnLocalizationLoaded;
            LocalizationDownloader.Instance.Download();
        }
        else
        {
            if (loginResponse.ContainsKey("battleresults"))
            {
                OnBattleResults(loginResponse.GetSFSObject("battleresults"));
            }
            OnJoinSuccess();
        }
    }

	/// <summary>
	/// Second step of the first-load chain, after localization: moves progress to 0.75 and starts
	/// the font download.
	/// </summary>
	void OnLocalizationLoaded()
	{
        if (progressBar != null)
        {
            progressBar.Value = 0.75f;
        }
		FontDownloader.Instance.DownloadComplete += this.OnFontLoaded;
		FontDownloader.Instance.DownloadFont ();
	 }

	/// <summary>
	/// Font done: starts the sound downloads, the last part of the first-load chain.
	/// </summary>
	void OnFontLoaded()
	{
    	this.DownloadMenuSounds();
	}
    #endregion
    #region Android Billing

    /// <summary>
    /// Unsubscribes both billing handlers after the first success, so later billing connections do
    /// not call back here.
    /// </summary>
    void OnAndroidBillingConnectionSuccess()
    {
        SAAndroidBilling sa = FindObjectOfType(typeof(SAAndroidBilling)) as SAAndroidBilling;
        sa.OnConnectionSuccess -= OnAndroidBillingConnectionSuccess;
        sa.OnConnectionError -= OnAndroidBillingConnectionError;
        
    }

    void OnAndroidBillingConnectionError()
    {
    }

    /// <summary>
    /// Quits the application on any platform except iOS.
    /// </summary>
    void OnAndroidBillingErrorClick()
    {
        if (!NativePlugin.IsIOS())
        {
            Application.Quit();
        }
    }

	#endregion

	/// <summary>
	/// Code 10 is the one case that shows a client-update dialog whose button opens the store link;
	/// every other code shows a login-problem dialog whose button restarts the full connect
	/// sequence.
	/// </summary>
	void OnLoginError(int code)
	{
        if (code != 10)
        {
            CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("LOGIN_PROBLEM_HEADER")), 
            Localization.GetTranslationForWord(Localization.GetWord("LOGIN_PROBLEM_MESSAGE")),
            Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_LOST_BTN")));
            warningDialog.button.OnClick += ButtonConnectionLost;
        }
        else
        {
            CreateWarningDialog(Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_CLIENT_UPDATE_HEADER")),
            Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_CLIENT_UPDATE_MESSAGE")),
            Localization.GetTranslationForWord(Localization.GetWord("CONNECTION_CLIENT_UPDATE_BTN")));
            warningDialog.button.OnClick += ButtonUpdateappWWW;
        }
		warningDialog.Show();
	}
    /// <summary>
    /// Only opens the store link; the dialog stays up and no reconnect is attempted.
    /// </summary>
    void ButtonUpdateappWWW()
    {
        Application.OpenURL(SniperArena.PLAYMARKETLINK);
        Debug.Log("Go to the application store for updates");
    }

    /// <summary>
    /// Retries only the login over the current connection, after hiding the dialog and resetting
    /// progress to the connected value.
    /// </summary>
    void ButtonLoginError()
	{
		warningDialog.Hide();
		if (progressBar != null)
		{
			progressBar.Value = 0.4f;
		}
		SocketLogin();
	}

	/// <summary>
	/// Final step of both login paths: hides any dialog, sets bundles_loaded so later logins skip
	/// the downloads, fills the progress bar and hands off to scene loading.
	/// </summary>
	void OnJoinSuccess()
	{
		if (warningDialog != null && warningDialog.isVisible()) {
			warningDialog.Hide();
		}
        if (this._isfirstload) {
            this._isfirstload = false;
        }

		ConnectionControl.bundles_loaded = true;

        if (progressBar != null)
        {
            progressBar.Value = 1f;
        }
		SetProgressText(Localization.GetTranslationForWord(Localization.GetWord("LOAD_SCENE")));
		OnMapIconsLoaded();
		return;
	}

	/// <summary>
	/// Only from the Prepare, Menu or Game scene does the join start the ping and stamina loops and
	/// load the Menu scene; from any other scene nothing more happens.
	/// </summary>
	void OnMapIconsLoaded()
	{
		switch(SniperArena.currentSceneName)
		{
			case SniperArena.SceneNames.Prepare:
			case SniperArena.SceneNames.Menu:
			case SniperArena.SceneNames.Game:
                PingPongInit();
                StaminaInit();
				ss.OnPong += OnPong;
				Application.LoadLevel("Menu");
				break;
		}
	}

	#endregion

	#region Ping Pong

	/// <summary>
	/// Started by name so OnApplicationPause can stop it by the same name.
	/// </summary>
	void PingPongInit()
	{
		if (!_pingpongInited)
		{
			StartCoroutine("PingPongCoroutine");
			_pingpongInited = true;
		}
	}

	void StaminaInit()
	{
		if (!_staminaInited)
		{
			StartCoroutine("StaminaCoroutine");
			_staminaInited = true;
		}
	}

	/// <summary>
	/// One cycle takes 66 s: wait 6 s, run the stamina check only in the Menu or Prepare scene,
	/// wait 60 s, then start a fresh copy of itself by name.
	/// </summary>
	IEnumerator StaminaCoroutine()
	{
		yield return new WaitForSeconds(6);
		if (SniperArena.currentSceneName == SniperArena.SceneNames.Menu || 
			SniperArena.currentSceneName == SniperArena.SceneNames.Prepare)
		{
			ss.StaminaChecker();
		}
		yield return new WaitForSeconds(60);
		StartCoroutine("StaminaCoroutine");
	}

	/// <summary>
	/// Runs the stamina check at once, regardless of the current scene or the periodic loop.
	/// </summary>
	public void ForceStaminaCheck()
	{
		ss.StaminaChecker(); 
	}

	/// <summary>
	/// Sends a ping roughly every second for as long as the loop runs; the pong is handled by
	/// OnPong.
	/// </summary>
	IEnumerator PingPongCoroutine()
	{
		if (ss != null)
		{
			ss.PingPong();
		}
		yield return new WaitForSeconds(1f);
        StartCoroutine("PingPongCoroutine");
	}

	#endregion

	#region Warning Dialog

	/// <summary>
	/// Closes every warning dialog on the dialog camera, then builds a new one centred under it;
	/// callers wire the button and call Show afterwards.
	/// </summary>
	void CreateWarningDialog(string header, string message, string buttonText)
	{
		// Assumes an object tagged "DialogCamera" exists in the current scene.
		GameObject dialogCamera = GameObject.FindGameObjectWithTag("DialogCamera");
        DialogCamera dc = dialogCamera.GetComponent<DialogCamera>();
        dc.CloseAllWarningDialogs();
        GameObject dialog = (GameObject)Instantiate(warningDialogPrefab);
        dialog.transform.parent = dc.centerPosition;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
        warningDialog = dialog.GetComponent<WarningDialog>();
		warningDialog.SetHeader(header);
		warningDialog.SetMessage(message);
		warningDialog.SetButtonText(buttonText);
	}

	#endregion

	#region Progress Text

	/// <summary>
	/// Raises maxChars to the message length before setting the text so the whole message fits,
	/// then commits to rebuild the mesh.
	/// </summary>
	void SetProgressText(string message)
	{
		if (progressText != null)
		{
			progressText.maxChars = message.Length;
            progressText.text = message;
			progressText.Commit();
		}
	}

	/// <summary>
	/// On pause both loops are stopped and their guards cleared; on resume the Init methods start
	/// exactly one fresh copy of each.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			StopCoroutine("PingPongCoroutine");
			this._pingpongInited = false;
			StopCoroutine("StaminaCoroutine");
			this._staminaInited = false;
		}
		else
		{
			this.PingPongInit();
			this.StaminaInit();
		}
	}

	#endregion
}
