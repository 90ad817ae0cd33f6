/*
 * Wraps platform-specific device queries in static methods that check Application.platform and
 * route each call one of three ways: to Android Java objects through AndroidJavaClass and
 * AndroidJavaObject, to the _ios* methods on iOS, or to Unity and .NET fallbacks elsewhere.
 * Several results are stored in private static fields on first use and returned from there
 * afterwards, so later changes on the device are not picked up. These include the temp and
 * documents directories, language, model, bundle id, the Java default Locale, and the WiFi and
 * account managers. Strings from the _ios* methods arrive as IntPtr and are read with
 * Marshal.PtrToStringAnsi, while strings sent to them are copied into unmanaged memory and freed
 * right after the call. The Android advertising id is fetched by AndroidRetreiveIDFA into a public
 * field that GetIDFA only reads, so that method has to run first.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;

public class NativePlugin : MonoBehaviour
{
    /// <summary>
    /// Reset to false at the start of every TakeScreenshot call; nothing else in this class assigns
    /// it.
    /// </summary>
    public static bool IsShotResizedForTwitter;

    #region iOS_part
    /// <summary>
    /// Every call to these _ios* methods inside this class sits behind an IsIOS() check, and
    /// returned pointers are turned into strings with Marshal.PtrToStringAnsi.
    /// </summary>
    public static IntPtr _iosGetTempDirectory() { return IntPtr.Zero; }
    public static void _iosSaveScreenshotToPhotoAlbum() { }
    public static void _iosResizeScreenshot() { }
    public static int _iosTakeScreenshot(IntPtr frame) { return 0; }
    public static IntPtr _iosGetLanguage() { return IntPtr.Zero; }
    public static IntPtr _iosGetLocale() { return IntPtr.Zero; }
    public static IntPtr _iosGetVersion() { return IntPtr.Zero; }
    public static IntPtr _iosGetModel() { return IntPtr.Zero; }
    public static IntPtr _iosGetBundleID() { return IntPtr.Zero; }
    public static IntPtr _iosGetAdvertisingID() { return IntPtr.Zero; }
    public static IntPtr _iosGetIDFA() { return IntPtr.Zero; }
    public static IntPtr _iosGetCountry() { return IntPtr.Zero; }
    public static void _iosSendToReviewApp(IntPtr appid) { }
    public static void _iosSendToUpdateApp(IntPtr appid) { }
    public static IntPtr _iosGetLog() { return IntPtr.Zero; }
    public static int _iosIsMusicPlaying() { return 0; }
    public static void _iosSetBadgeNumber(int n) { }
    public static void _iosExcludeFromBackup(IntPtr path) { }
    public static IntPtr _iosGetReceipt() { return IntPtr.Zero; }
    #endregion

    public static bool IsIOS()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static bool IsAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    /// <summary>
    /// Both paths return false, so this reports false on every platform, Android included.
    /// </summary>
    public static bool IsAmazon()
    {
        switch(Application.platform)
        {
            case RuntimePlatform.Android:
                return false;
                break;
        }

        return false;
    }

    /// <summary>
    /// True exactly when IsAndroid() is true.
    /// </summary>
    public static bool IsGoogle()
    {
        switch(Application.platform)
        {
            case RuntimePlatform.Android:
                return true;
                break;
        }

        return false;
    }

    public static bool IsWeb()
    {
        return Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer;
    }

    /// <summary>
    /// Codes are iOS 0, Android 1, Windows player or editor 3, macOS player or editor 4, either web
    /// player 5, and 9 for anything else such as Linux; 2 is never returned.
    /// </summary>
    public static int GetPlatformID()
    {
        switch(Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return 0;
                break;

            case RuntimePlatform.Android:
                return 1;
                break;

            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                return 3;
                break;

            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return 4;
                break;

            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
                return 5;
                break;
        }
        
        return 9;
    }

    // сохраняет отскриненный контент в фотоальбом
    // только iOS
    public static void SaveScreenshotToPhotoAlbum()
    {
        if(IsIOS()) _iosSaveScreenshotToPhotoAlbum();
    }

    // создает скрин из игры
    public static byte[] TakeScreenshot()
    {
        NativePlugin.IsShotResizedForTwitter = false;

        int w = Screen.width;
        int h = Screen.height;
        // Kept as float so wMul below is a floating division, e.g. 1920 / 1024 gives 1.875 rather
        // than integer 1.
        float wLocal = w; // save original width

        Debug.Log("Screen: " + w + "x" + h);

        // RGB24 drops alpha; ReadPixels copies from the currently active render target, so what is
        // captured depends on when in the frame this runs.
        Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        tex.Apply();
        byte[] pngData = tex.EncodeToPNG();
        // The texture is released as soon as it is encoded, and GC.Collect reclaims managed
        // garbage before the Android path allocates its own buffers.
        UnityEngine.Object.DestroyImmediate(tex);
        GC.Collect();

        // iOS and every non-Android platform fall through and return the full-size PNG unchanged.
        if(NativePlugin.IsIOS()) 
        {
        }
        else
        if(NativePlugin.IsAndroid()) 
        {
            AndroidJavaClass jcBitmap = new AndroidJavaClass("android.graphics.Bitmap");
            AndroidJavaClass jcBitmapConfig = new AndroidJavaClass("android.graphics.Bitmap$Config");
            AndroidJavaObject joBitmapConfig = jcBitmapConfig.CallStatic<AndroidJavaObject>("valueOf", new object[1] { "ARGB_8888" });
            // Width is capped at 1024 and height scaled by the same factor to keep the aspect
            // ratio: 1920x1080 gives wMul 1.875 and 1024x576, while 720x1280 keeps wMul 1 and
            // stays 720x1280.
            int nw = (w >= 1024) ? 1024 : w;
            float wMul = wLocal / nw;
            int nh = System.Convert.ToInt32((h / wMul));
            
            AndroidJavaClass jcBitmapFactory = new AndroidJavaClass("android.graphics.BitmapFactory");
            // Decodes the PNG back into an Android Bitmap that serves as the source of the scaled
            // draw; whether decoding worked is only reported to the log.
            AndroidJavaObject src = jcBitmapFactory.CallStatic<AndroidJavaObject>("decodeByteArray", new object[3] { pngData, 0, pngData.Length });

            Debug.Log("shot decode: " + (src != null));

            pngData = null;

            AndroidJavaObject jo = new AndroidJavaObject("android.graphics.Paint", new object[1] {2});
            // The source rectangle covers the whole capture and the destination rectangle the
            // scaled size, so drawBitmap stretches one into the other.
            AndroidJavaObject foto_rect = new AndroidJavaObject("android.graphics.Rect", new object[4] {0,0,w,h});
            AndroidJavaObject foto_rect2 = new AndroidJavaObject("android.graphics.Rect", new object[4] {0,0,nw,nh});

            AndroidJavaClass jcCompressFormat = new AndroidJavaClass("android.graphics.Bitmap$CompressFormat");
            AndroidJavaObject joCompressFormat = jcCompressFormat.CallStatic<AndroidJavaObject>("valueOf", new object[1] { "JPEG" });

            // ARGB_8888 target bitmap of the scaled size, wrapped in a Canvas so that drawing on
            // the canvas fills this bitmap.
            AndroidJavaObject bWork = jcBitmap.CallStatic<AndroidJavaObject>("createBitmap", new object[3] { nw, nh, joBitmapConfig });
            AndroidJavaObject canvasWork = new AndroidJavaObject("android.graphics.Canvas", new object[1] { bWork });

            AndroidJavaObject oBAOS = new AndroidJavaObject("java.io.ByteArrayOutputStream", new object[0] {});

            canvasWork.Call( "drawBitmap", new object[4] { src, foto_rect, foto_rect2, jo } );

            Debug.Log("resized to " + nw + "," + nh);

            // JPEG at quality 80 into the in-memory stream, so Android callers receive JPEG bytes
            // while other platforms receive PNG.
            bWork.Call<System.Boolean>("compress", new object[3] { joCompressFormat, 80, oBAOS });

            bWork = null;

            byte[] res = oBAOS.Call<byte[]>("toByteArray", new object[0]);

            Debug.Log("final size (tw) " + res.Length);

            oBAOS = null;

            GC.Collect();

            return res;
        }

        return pngData;
    }

    // =============================== cache dir
    private static string cachedTempDir;

    /// <summary>
    /// Returns the absolute path of the activity's getCacheDir(), reached through
    /// UnityPlayer.currentActivity; the using block disposes the activity reference afterwards.
    /// </summary>
    private static string AndroidGetCacheDir()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return string.Empty;
        }

        var sRes = string.Empty;
        using(AndroidJavaObject activity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity"))
        {
            var dir = activity.Call<AndroidJavaObject>("getCacheDir");
            sRes = dir.Call<string>("getAbsolutePath");
        }

        return sRes;
    }

    /// <summary>
    /// Resolved once: Android cache dir, native iOS temp dir, otherwise
    /// Application.temporaryCachePath. A trailing slash is appended so callers can append file
    /// names directly, and an empty lookup result therefore ends up cached as "/".
    /// </summary>
    public static string GetTempDirectory()
    {
        if(!string.IsNullOrEmpty(cachedTempDir)) 
        {
            return cachedTempDir;
        }
        else
        {
            if (IsAndroid()) 
            {
                NativePlugin.cachedTempDir = NativePlugin.AndroidGetCacheDir();
            }
            else
            if (IsIOS()) 
            {
                NativePlugin.cachedTempDir = Marshal.PtrToStringAnsi(NativePlugin._iosGetTempDirectory());
            }
            else 
            {
                NativePlugin.cachedTempDir = Application.temporaryCachePath;
            }

            if (!NativePlugin.cachedTempDir.EndsWith("/")) {
                NativePlugin.cachedTempDir += "/";
            }
            
            Debug.Log("Temp dir: " + NativePlugin.cachedTempDir);
            
            return NativePlugin.cachedTempDir;
        }
    }
        



    // =============================== documents dir
    private static string cachedDocDir;

    /// <summary>
    /// Uses activity.getDir("data", 1) and returns that directory's absolute path; unlike the other
    /// Android helpers it has no platform check and is reached only after IsAndroid() in
    /// GetDocumentsDirectory.
    /// </summary>
    private static string AndroidGetDocumentsDir()
    {
        var sRes = string.Empty;

        using (AndroidJavaObject activity = (new AndroidJavaClass("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity")) 
        {
            AndroidJavaObject cache = activity.Call<AndroidJavaObject>("getDir", new object[2] { "data", 1 });
            sRes = cache.Call<string>("getAbsolutePath");
        }
        return sRes;
    }

    /// <summary>
    /// Same caching and trailing-slash rule as GetTempDirectory, but iOS and every other
    /// non-Android platform share Application.persistentDataPath.
    /// </summary>
    public static string GetDocumentsDirectory() 
    {
        if(!string.IsNullOrEmpty(cachedDocDir)) 
        {
            return cachedDocDir;
        }
        else
        {
            if (IsAndroid()) 
            {
                NativePlugin.cachedDocDir = NativePlugin.AndroidGetDocumentsDir();
            }
            else 
            {
                NativePlugin.cachedDocDir = Application.persistentDataPath;
            }

            if (!NativePlugin.cachedDocDir.EndsWith("/")) {
                NativePlugin.cachedDocDir += "/";
            }
            
            Debug.Log("Doc dir: " + NativePlugin.cachedDocDir);
            
            return NativePlugin.cachedDocDir;
        }
    }






    // ======================================== language
    private static string cacheLanguage;

    /// <summary>
    /// Shared by AndroidGetLanguage and AndroidGetCountry: whichever runs first creates both, and
    /// defLocale keeps the Locale.getDefault() captured at that moment for the rest of the session.
    /// </summary>
    private static AndroidJavaObject juLocale;
    private static AndroidJavaObject defLocale;

    private static string AndroidGetLanguage()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return string.Empty;
        }

        if(NativePlugin.juLocale == null) {
            NativePlugin.juLocale = new AndroidJavaClass("java.util.Locale");
            NativePlugin.defLocale = NativePlugin.juLocale.CallStatic<AndroidJavaObject>("getDefault");
        }

        // ISO language code of the captured default locale, e.g. "en".
        return defLocale.Call<string>("getLanguage");
    }

    private static string AndroidGetCountry()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return string.Empty;
        }

        if(NativePlugin.juLocale == null) {
            NativePlugin.juLocale = new AndroidJavaClass("java.util.Locale");
            NativePlugin.defLocale = NativePlugin.juLocale.CallStatic<AndroidJavaObject>("getDefault");
        }

        return defLocale.Call<string>("getCountry");
    }

    /// <summary>
    /// Editor, desktop and web builds get "ru" without touching the cache. On devices the value
    /// comes from Android's Locale.getLanguage() or from the first two characters of the iOS
    /// string, e.g. "en-GB" gives "en". An empty result leaves the cache empty, so the lookup
    /// repeats on the next call.
    /// </summary>
    public static string GetLanguage()
    {
        if(!IsIOS() && !IsAndroid())
        {
            return "ru";
        }

        if(string.IsNullOrEmpty(NativePlugin.cacheLanguage)) 
        {
            if (IsAndroid()) 
            {
                NativePlugin.cacheLanguage = NativePlugin.AndroidGetLanguage();
            }
            else
            if (IsIOS()) 
            {
                NativePlugin.cacheLanguage = Marshal.PtrToStringAnsi(_iosGetLanguage()).Substring(0,2); // just first 2 letters
            }
            
            Debug.Log("Cache lang:" + NativePlugin.cacheLanguage);
        }
        
        return NativePlugin.cacheLanguage;
    }

    /// <summary>
    /// Off-device this is always true, because GetLanguage returns "ru" there.
    /// </summary>
    public static bool IsRussianLanguage()
    {
        return GetLanguage() == "ru"; // Russian
    }






    // ================================================= OS version

    private static AndroidJavaObject osBuildVer;

    /// <summary>
    /// Reads the static field Build.VERSION.RELEASE; only the Java class handle is cached and the
    /// field is read again on each call. Outside Android the result is "0".
    /// </summary>
    private static string AndroidGetVersion()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return "0";
        }

        if(NativePlugin.osBuildVer == null) {
            NativePlugin.osBuildVer = new AndroidJavaClass("android.os.Build$VERSION");
        }

        return osBuildVer.GetStatic<string>("RELEASE");
    }

    /// <summary>
    /// The result is not cached; platforms other than Android and iOS get an empty string.
    /// </summary>
    public static string GetVersion()
    {
        if(IsAndroid())
        {
            return NativePlugin.AndroidGetVersion();
        }
        else
        if(IsIOS()) 
        {
            return Marshal.PtrToStringAnsi(_iosGetVersion());
        }
        
        return string.Empty;
    }






    // ================================================= model
    private static string model = string.Empty;
    /// <summary>
    /// Cached after the first non-empty lookup: SystemInfo.deviceModel everywhere except iOS, which
    /// asks the native side. IsLowMemModel reads this cache, so it answers meaningfully only after
    /// GetModel has run.
    /// </summary>
    public static string GetModel()
    {
        if(!string.IsNullOrEmpty(NativePlugin.model)) 
        {
            return NativePlugin.model;
        }
        else
        {
            if(!IsIOS()) 
            {
                NativePlugin.model = SystemInfo.deviceModel;
            }
            else
            {
                NativePlugin.model = Marshal.PtrToStringAnsi(_iosGetModel());
            }

            if(IsLowMemModel()) 
                Debug.Log("Low mem model: " + NativePlugin.model);
        }

        return NativePlugin.model;
    }

    /// <summary>
    /// Reads iOS hardware identifiers made of a name plus major,minor numbers: iPhone majors below
    /// 5 and iPad majors below 3 count as low-memory. "iPhone4,1" parses 4 and gives true,
    /// "iPad3,4" parses 3 and gives false. While model is still empty neither prefix matches and
    /// the result is false.
    /// </summary>
    public static bool IsLowMemModel()
    {
        if(!IsIOS())
        {
            return false;
        }

        if(NativePlugin.model.StartsWith("iPhone") && ParseModelMajor(NativePlugin.model, 6) < 5) 
        {
            return true;
        }

        if(NativePlugin.model.StartsWith("iPad") && ParseModelMajor(NativePlugin.model, 4) < 3) 
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Accumulates consecutive decimal digits from index start and stops at the first non-digit or
    /// the end: "iPhone10,3" from 6 gives 1, then 10. With no digit at start the result is 0, which
    /// IsLowMemModel counts as low-memory.
    /// </summary>
    private static int ParseModelMajor(string m, int start)
    {
        int n = 0;
        for(int i = start; i < m.Length && char.IsDigit(m[i]); ++i)
        {
            n = n * 10 + (m[i] - '0');
        }
        return n;
    }

    // ==================================================== bundle id

    private static string cacheBundleID;

    private static string AndroidGetPackageName()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return string.Empty;
        }
        
        var sRes = string.Empty;
        using(AndroidJavaObject activity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity"))
        {
            sRes = activity.Call<string>("getPackageName");
        }

        return sRes;
    }

    /// <summary>
    /// Cached after the first non-empty value; platforms other than Android and iOS always get an
    /// empty string and never fill the cache.
    /// </summary>
    public static string GetBundleID()
    {
        if(!IsIOS() && !IsAndroid())
        {
            return string.Empty;
        }

        if(!string.IsNullOrEmpty(NativePlugin.cacheBundleID)) 
        {
            return NativePlugin.cacheBundleID;
        }
        else
        {
            if(IsAndroid()) 
            {
                NativePlugin.cacheBundleID = NativePlugin.AndroidGetPackageName();
            }
            else
            {
                if(IsIOS()) 
                {
                    NativePlugin.cacheBundleID = Marshal.PtrToStringAnsi(_iosGetBundleID());
                }
            }
        }

        return NativePlugin.cacheBundleID;
    }

    // ================================== advertising ID
    public static string AndroidIDFA = string.Empty;

    /// <summary>
    /// On Android this returns whatever AndroidRetreiveIDFA last stored, empty until that method
    /// has completed. iOS asks the native side on every call, and other platforms get an empty
    /// string.
    /// </summary>
    public static string GetIDFA()
    {
        if(IsIOS())
        {
            return Marshal.PtrToStringAnsi(_iosGetIDFA());
        }
        else
        if(IsAndroid())
        {
            return NativePlugin.AndroidIDFA;
        }
    
        return string.Empty;
    }

    /// <summary>
    /// Android reads Settings.Secure.ANDROID_ID through the activity's ContentResolver and returns
    /// a fixed string if any step throws. iOS returns the native advertising id and web players
    /// return "Web". Desktop and editor builds combine the OS user and machine names, e.g.
    /// "user@HOST".
    /// </summary>
    public static string GetDeviceID()
    {
        if(IsAndroid()) 
        {
            try 
            {
                AndroidJavaObject activity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
                AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
                return secure.CallStatic<string>("getString", contentResolver, secure.GetStatic<string>("ANDROID_ID"));
            }
            catch(Exception)
            {
                return "ffeeddccbbaa";
            }
        }
        else
        if(IsIOS()) 
        {
            return Marshal.PtrToStringAnsi(_iosGetAdvertisingID());
        }
        else
        if(IsWeb())
        {
            return "Web";
        }

        return Environment.UserName + "@" + Environment.MachineName;
    }

    /// <summary>
    /// Android reports the country of the locale held in defLocale; platforms other than Android
    /// and iOS get the fixed code "PG".
    /// </summary>
    public static string GetCountry()
    {
        if(IsAndroid()) 
        {
            return NativePlugin.AndroidGetCountry();
        }
        else
        if(IsIOS()) 
        {
            return Marshal.PtrToStringAnsi(_iosGetCountry());
        }

        return "PG";
    }

    public static string GetReceipt()
    {
        if(!IsIOS())
        {
            return string.Empty;
        }

        var sRes = Marshal.PtrToStringAnsi(_iosGetReceipt());
        return sRes;
    }

    /// <summary>
    /// The id is copied into unmanaged ANSI memory for the native call and freed right after it
    /// returns, so the native side may use the pointer only during the call.
    /// </summary>
    public static void SendToReviewApp(string id)
    {
        if(!IsIOS()) return;

        IntPtr strData = Marshal.StringToHGlobalAnsi(id);
        _iosSendToReviewApp(strData);
        Marshal.FreeHGlobal(strData);
    }

    /// <summary>
    /// Same copy, call and free sequence as SendToReviewApp.
    /// </summary>
    public static void SendToUpdateApp(string id)
    {
        if(!IsIOS()) return;

        IntPtr strData = Marshal.StringToHGlobalAnsi(id);
        _iosSendToUpdateApp(strData);
        Marshal.FreeHGlobal(strData);
    }

    public static string GetLog()
    {
        if(!IsIOS()) return string.Empty;

        return Marshal.PtrToStringAnsi(_iosGetLog());
    }

    /// <summary>
    /// The native call reports 1 for playing; any other value reads as false.
    /// </summary>
    public static bool IsMusicPlaying()
    {
        if(!IsIOS()) return false;

        return _iosIsMusicPlaying() == 1;
    }

    public static void SetBadgeNumber(int n)
    {
        if(!IsIOS()) return;

        _iosSetBadgeNumber(n);
    }

    /// <summary>
    /// Same copy, call and free sequence as SendToReviewApp, with the path as the string.
    /// </summary>
    public static void ExcludeFromBackup(string path)
    {
        if(!IsIOS()) return;

        IntPtr strData = Marshal.StringToHGlobalAnsi(path);
        _iosExcludeFromBackup(strData);
        Marshal.FreeHGlobal(strData);
    }
    
    public struct SAnyValue
    {
        private int iVal;
        private double dVal;
        private IntPtr sVal;
        
        private int handle;
        private int type;
    }

    //=================================================
    // for retrieving mac address on Android
    private static AndroidJavaObject mWiFiManager;
    /// <summary>
    /// The WifiManager is looked up once through getSystemService("wifi") and reused, while
    /// connection info is queried on each call. The address is expected as six colon-separated
    /// pairs, which are joined without separators and uppercased, e.g. "a4:5e:60:1b:2c:3d" becomes
    /// "A45E601B2C3D". A non-empty string shorter than 17 characters makes Substring throw.
    /// </summary>
    private static string AndroidGetMacAddress()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return string.Empty;
        }

        var sRes = string.Empty;
        if(mWiFiManager == null) 
        {
            using (var activity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity"))
            {
                mWiFiManager = activity.Call<AndroidJavaObject>("getSystemService", "wifi");
            }
        }
        
        if (mWiFiManager != null)
        {
            var mWiFiInfo = mWiFiManager.Call<AndroidJavaObject>("getConnectionInfo");
            if (mWiFiInfo != null)
            {
                sRes = mWiFiInfo.Call<string>("getMacAddress");  
            }
        }

        if(string.IsNullOrEmpty(sRes)) 
            return string.Empty;
            
        return new StringBuilder(32)
                .Append(sRes.Substring(0,2))
                .Append(sRes.Substring(3,2))
                .Append(sRes.Substring(6,2))
                .Append(sRes.Substring(9,2))
                .Append(sRes.Substring(12,2))
                .Append(sRes.Substring(15,2))
                .ToString().ToUpper();
    }
    
    /// <summary>
    /// Android uses the WiFi path and web players get an empty string. Every other platform, iOS
    /// included, takes the first network interface whose physical address is non-empty;
    /// PhysicalAddress.ToString() already gives hex digits without separators, and with no such
    /// interface the result is empty.
    /// </summary>
    public static string getMacAddress()
    {
        if(IsAndroid())
        {
            return AndroidGetMacAddress();
        }
        else
        if(IsWeb()) 
        {
            return string.Empty;
        }

        var sh = string.Empty;
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            PhysicalAddress mac = ni.GetPhysicalAddress();

            if (mac.ToString() != string.Empty)
            {
                sh = mac.ToString();
                break;
            }
        }
        return sh.ToUpper();
    }

    private static AndroidJavaClass accountManagerClass;
    private static AndroidJavaObject accountManager;

    /// <summary>
    /// The AccountManager is created once from the current activity and kept. Accounts of type
    /// "com.google" are all logged, and the name of the first one is returned. No accounts, a null
    /// manager or an AndroidJavaException all end with an empty string.
    /// </summary>
    public static string GetGoogleEmail()
    {
        var sRes = string.Empty;
        if(!IsAndroid())
        {
            return sRes;
        }

        try {
            if(accountManager == null) {
                AndroidJavaObject activity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity");
                accountManagerClass = new AndroidJavaClass("android.accounts.AccountManager");
                accountManager = accountManagerClass.CallStatic<AndroidJavaObject>("get", new object[1] { activity });
            }
        
            if (accountManager != null) 
            {
                var accounts = accountManager.Call<AndroidJavaObject[]>("getAccountsByType", "com.google");
                if (accounts.Length == 0)
                {
                    Debug.Log("No Google/Amazon accounts found");
                    return string.Empty;
                } 
                else
                {
                    for(int i=0; i<accounts.Length; ++i) 
                    {
                        var type = accounts[i].Get<string>("type");
                        var name = accounts[i].Get<string>("name");
                        Debug.Log("Account " + (i + 1) + ": " + name + " (" + type + ")");
                        if(i == 0) sRes = name;
                    }
                }
            }
            else
            {
                Debug.Log("Can't get AccountManager");
            }
        }
        catch(AndroidJavaException e) 
        {
            Debug.Log(e.ToString());
        }

        return sRes;
    }

    // in MB
    public static int GetFreeSpace()
    {
        if(!IsAndroid())
        {
            // Non-Android platforms get the fixed value 999999 without measuring anything.
            return 999999;
        }

        // StatFs is built on the persistent data path, so the figure describes the volume that
        // holds it.
        var st = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath);
        // Both factors are widened to long before multiplying because the product easily exceeds
        // int range: 4096 * 1,000,000 = 4,096,000,000 bytes, which divided by 1048576 gives 3906
        // MB after integer truncation.
        var free = ((long)st.Call<int>("getBlockSize") * (long)st.Call<int>("getAvailableBlocks")); // free bytes

        return (int)(free / 1048576);
    }
    
    private struct AndroidFrame
    {
        public string file;
        public int x1;
        public int y1;
        public int x2;
        public int y2;
    }

    /// <summary>
    /// Has to run before GetIDFA can return a value on Android. It asks Google Play services'
    /// AdvertisingIdClient for the current id through the activity and stores getId() in
    /// AndroidIDFA. Java exceptions reach the caller, and AndroidIDFA then keeps its previous
    /// value. The numbered log lines show how far the method got.
    /// </summary>
    public static void AndroidRetreiveIDFA()
    {
        AndroidJavaObject activity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity");

        Debug.Log("IDFA1");

        AndroidJavaClass jcAdvIDClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");

        Debug.Log("IDFA2");

        AndroidJavaObject jo = new AndroidJavaClass("android.os.AsyncTask");

        Debug.Log("IDFA3");
        
        AndroidJavaObject jsAdInfo = jcAdvIDClient
            .CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", activity);

        Debug.Log("IDFA1-1");

        AndroidIDFA = jsAdInfo.Call<string>("getId");

        Debug.Log("IDFA1-2 " + AndroidIDFA);

        Debug.Log("IDFA4");

        Debug.Log("IDFA5");
    }
}
