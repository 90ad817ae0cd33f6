/*
 * Wraps the Facebook SDK for a Unity game: one persistent component initializes the SDK, logs the
 * player in and passes the account's id and email to the game server through SocketServerLink.
 * Init and LogIn return early off iOS and Android, where IsAuth reports true. After a successful
 * login, from the login callback or at init when a session already exists, OnLoggedIn notifies the
 * server unless the reward flag is set, then requests the profile. Feed posts share the store link
 * or a screenshot first uploaded to the file server, and only the stamina post reports success
 * through OnPostEvent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using Facebook;
using Facebook.MiniJSON;

public class SAFacebook : MonoBehaviour{


	public delegate void OnEventDgt();
	public OnEventDgt OnLogout;
	public OnEventDgt OnPostEvent;

	/// <summary>
	/// Assigned in Awake from this object's own component, so a copy that awakes later replaces it.
	/// </summary>
	private static SAFacebook Instance_;
	public static SAFacebook Instance{
		get{ return Instance_; }
	}


    /// <summary>
    /// Set by the server's reward event; while true, OnLoggedIn skips the server login call and the
    /// registration event but still fetches the profile.
    /// </summary>
    public bool facebookreward;

    public bool IsAuth
    {
		get
		{	
			// Editor and desktop builds count as authenticated, so callers can continue without a
			// Facebook session.
			if( !NativePlugin.IsIOS() && !NativePlugin.IsAndroid() ) return true;
			return FB.IsLoggedIn;

		}
    }

    /// <summary>
    /// True from LogIn until LoginCallback runs, whether or not the login succeeded.
    /// </summary>
    private bool _isAuthInProgress;

    public bool IsAuthInProgress
    {
		get{ return _isAuthInProgress; }
    }


    void Awake()
    {
		Instance_ = GetComponent<SAFacebook>();

		if(Application.isPlaying)
			DontDestroyOnLoad(gameObject);

        // SocketServerLink.Instance is used directly here, so it must already exist when this
        // component awakes or Awake throws.
        SocketServerLink.Instance.OnFacebookReward += OnFacebookReward;
    }
	

	public void Init()
	{
		if( !NativePlugin.IsIOS() && !NativePlugin.IsAndroid() ) return;

		FB.Init(OnInitComplete);
	}

	public void OnInitComplete()
	{
		FB.ActivateApp();
		
		// Resumes a saved session without showing the login dialog.
		if (FB.IsLoggedIn)
		{
			if(SniperArena.APP_DEBUGMODE) Debug.Log("Facebook - already logged in");
			OnLoggedIn();
		}
	}

	void OnApplicatiobPause( bool pause ) {
		if( !pause ) FB.ActivateApp();
	}



    public void LogIn()
    {
		if( !NativePlugin.IsIOS() && !NativePlugin.IsAndroid() ) return;

        _isAuthInProgress = true;
		// The permissions go to the SDK as one comma-separated string.
		FB.Login("email, public_profile, user_friends", LoginCallback);
    }


    private void LoginCallback( FBResult result ) 
	{
		Debug.Log("Logincallback: " + result.Text);

		if (FB.IsLoggedIn)
		{

           OnLoggedIn();
			
		}

        _isAuthInProgress = false;

	}

    private void OnLoggedIn()
    {
        Debug.Log("OnLoggedIn");

        if (!facebookreward)
        {
            SocketServerLink.Instance.FacebookLogin();

			FB.AppEvents.LogEvent("fb_mobile_complete_registration", 0f );
        }

        // Only id and email are requested; OnUserDataLoaded parses the reply.
        FB.API("/me?fields=id,email", HttpMethod.GET, OnUserDataLoaded);
    }
	
	void OnUserDataLoaded(FBResult result)
	{
		FBUtil.Log("APICallback");
		if (result.Error != null)
		{
			FBUtil.LogError(result.Error);
			return;
		}
		try
		{
			
			Debug.Log("Result: " + result.Text);
			
			// If the text is not a JSON object, data is null and the indexing below throws. A
			// reply without an "email" key throws KeyNotFoundException. Both land in the catch, so
			// the server gets no update.
			Dictionary<string, object>data = Json.Deserialize(result.Text) as Dictionary<string, object>;
			
            SocketServerLink.Instance.UpdateFacebookData( data["email"].ToString(), data["id"].ToString() );
		}
		catch(Exception e)
		{
			Debug.Log(e.Message + e.Source + e.StackTrace);
			if(SniperArena.SOCKET_DEBUGMODE) Debug.LogWarning("UpdateFacebookData error, meaby userInfo is not set");
		}
		
	}

    void OnPostFailed()
    {
        if (SniperArena.APP_DEBUGMODE)Debug.LogWarning("Oops, facebook post error");
    }
	
    /// <summary>
    /// Callback only for the stamina post; subscribers run only when the result has no error.
    /// </summary>
    void OnPost(FBResult result)
    {
        Debug.Log("Text:" + result.Text);

        if (result.Error == null)
        {
            if (OnPostEvent != null)
            {
                Debug.Log("OnPostEvent");
                OnPostEvent();
            }
        }
        else if (SniperArena.APP_DEBUGMODE) Debug.LogWarning("FB Error: " + result.Text);
    }

    void OnFacebookReward()
    {
        facebookreward = true;
    }
	
	void OnInit()
	{
		if(FB.IsLoggedIn)
		{
			if(SniperArena.APP_DEBUGMODE)Debug.Log("Facebook user Login == true");
		}else{
			if(SniperArena.APP_DEBUGMODE)Debug.Log("Facebook user Login == false");
		}
	}
	
	
	
	public void LogOut()
	{
		FB.Logout();
		Debug.Log("Facebook user Login == false");
        if (OnLogout != null)
        {
            // Subscribers run right after FB.Logout returns.
            OnLogout();           
        }
	}


	public void PostStaminaMessage()
	{
		Debug.Log("PostStaminaMessage");
       
		string link =  SniperArena.PLAYMARKETLINK;
		
		FB.Feed
		(
			string.Empty,//toId
			link,//link
			Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_STAMINA_NAME")),//linkName
			Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_STAMINA_CAPTION")),//linkCaption
			Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_STAMINA_DESCRIPTION")),//linkDescription
			SniperArena.FILESERVERADRESS + "/design/images/SniperArenaLogo.png",// picture
			string.Empty,//mediaSource
			string.Empty,//actionName
			string.Empty,//actionLink
			string.Empty,//reference
			null, OnPost//properties, callback
			);

	}

	public void PostLevelUpMessage()
	{
		
		string link = SniperArena.PLAYMARKETLINK;
		
		// The localized description is a format string whose placeholder receives the level
		// computed from Experience.Value.
		FB.Feed
			(
				string.Empty,//toId
				link,//link
				Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_LEVELUP_NAME")),//linkName
				Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_LEVELUP_CAPTION")),//linkCaption
				string.Format(Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_LEVELUP_DESCRIPTION")), Experience.GetLevel(Experience.Value)),//linkDescription
				SniperArena.FILESERVERADRESS + "/design/images/SniperArenaLogo.png",// picture
				string.Empty,//mediaSource
				string.Empty,//actionName
				string.Empty,//actionLink
				string.Empty,//reference
				null, null//properties, callback
				);
		
	}


	public void PostRankUpMessage()
	{
		
		string link =  SniperArena.PLAYMARKETLINK;
		
		// The placeholder receives the rank title for the current Rankpoints.Value, translated and
		// upper-cased.
		FB.Feed
			(
				string.Empty,//toId
				link,//link
				Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_RANKUP_NAME")),//linkName
				Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_RANKUP_CAPTION")),//linkCaption
				string.Format(Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_RANKUP_DESCRIPTION")), Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(Rankpoints.Value))).ToUpper()),//linkDescription
				SniperArena.FILESERVERADRESS + "/design/images/SniperArenaLogo.png",// picture
				string.Empty,//mediaSource
				string.Empty,//actionName
				string.Empty,//actionLink
				string.Empty,//reference
				null, null//properties, callback
				);
		
	}


	public void PostBattleScreenshot()
	{
		Debug.Log("PostBattleScreenshot");

		
		// The upload name is the MD5 hash of the device id plus "_" and the current UTC Unix
		// seconds, e.g. "<hash>_123", so repeated shots from one device get different names.
		string filename = SAUser.DEVICE_ID;
		
		using (MD5 md5Hash = MD5.Create())
		{
				filename = SAMD5Hash.GetMd5Hash(md5Hash, filename);
		}

		filename = filename + "_" + Util.GetUTCUnixTimeSecsLikeInt().ToString();
		
		StartCoroutine(UploadScreenshot(filename, SniperArena.FILESERVERADRESS + "/screenshot/index/"  ));
	}
    
	private IEnumerator UploadScreenshot(string filename, string uploadURL)
	{
		// Waiting for end of frame lets the current frame finish rendering before the capture.
		yield return new WaitForEndOfFrame();

		var snap = NativePlugin.TakeScreenshot();
		
		var postForm = new WWWForm();

		postForm.AddBinaryData("screenshot", snap,filename, "image/png");
		
		WWW upload = new WWW(uploadURL, postForm);
		
        yield return upload;

		// The view link and the picture URL both reuse filename, so they point at the file the
		// server stored under that name. The feed goes out before upload.error is checked, and the
		// check below only logs.
		string link = SniperArena.FILESERVERADRESS + "/screenshot/view/?id=" + filename;

		FB.Feed
		(
			string.Empty,//toId
			link,//link
			Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_BATTLE_NAME")),//linkName
			Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_BATTLE_CAPTION")),//linkCaption
			Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_BATTLE_DESCRIPTION")),//linkDescription
            SniperArena.FILESERVERADRESS + "/files/screenshots/" + filename + ".png",// picture
			string.Empty,//mediaSource
			string.Empty,//actionName
			string.Empty,//actionLink
			string.Empty,//reference
			null, null//properties, callback
		);
		
		if (upload.error == null)
		{
			if(SniperArena.APP_DEBUGMODE) Debug.Log("Upload done :" + upload.text);
		}else if(SniperArena.APP_DEBUGMODE) Debug.Log("Error during upload: " + upload.error);


	}
}
