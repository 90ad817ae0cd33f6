/*
 * Lazily created singleton that downloads the font bundle from the server through a LoadingBundle
 * component added to its own GameObject. On success it passes the first returned GameObject to
 * SniperArena.UpdateFont. Only one download runs at a time, and a call made while one is in flight
 * is ignored. Success and error both fire DownloadComplete once, clear its subscribers, remove the
 * LoadingBundle and reset the loading flag, so the event alone does not say whether the download
 * succeeded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Font downloader.
/// </summary>
public class FontDownloader : MonoBehaviour
{
    #region PUBLIC VARIABLES
    /// <summary>
    /// Subscribers are cleared after every finish, so callers must subscribe again for each
    /// download.
    /// </summary>
    public event System.Action DownloadComplete;    // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    /// <summary>
    /// Non-null only while a download is in flight; DownloadFont also uses it as the guard against
    /// starting a second download.
    /// </summary>
    private LoadingBundle m_fontLoadingBindle;      // FONT LOADING BUNDLE
    private static FontDownloader m_Instance;       // INSTANCE
    private bool is_loading;                        // IS LOADING
    #endregion

    /// <summary>
/// Class instance
/// </summary>
/// <value>The instance.</value>
    public static FontDownloader Instance
    {
        get
        {
            // Reuses any FontDownloader already in the scene before creating a new GameObject to
            // host one.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(FontDownloader)) as FontDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("FontDownloader");
                    m_Instance = inst.AddComponent<FontDownloader>();
                }
            }
            return m_Instance;
        }
    }

    /// <summary>
/// Current downloading progress.
/// </summary>
/// <value>The progress.</value>
    public float Progress
    {
        get
        {
            if (m_fontLoadingBindle != null)
                return m_fontLoadingBindle.Progress;
            // Reports 0 when no download is running.
            return 0f;
        }
    }

	/// <summary>
	/// Is it currently loading?
	/// </summary>
    public bool IsLoading()
    {
        return is_loading;
    }

    /// <summary>
    /// Stops the download.
    /// </summary>
    public void StopDownload()
    {
        if (m_fontLoadingBindle != null)
        {
            m_fontLoadingBindle.StopDownload();
            // Invoking OnDownloadError runs the error handler registered in DownloadFont right
            // away, so teardown and the DownloadComplete event happen inside this call.
            m_fontLoadingBindle.OnDownloadError();
        }
    }

	/// <summary>
	/// Downloads the font.
	/// </summary>
    public void DownloadFont()
    {
            if (m_fontLoadingBindle == null)
            {
                m_fontLoadingBindle = gameObject.AddComponent<LoadingBundle>();
                m_fontLoadingBindle.zendActionName = "/index/getfonts";
                m_fontLoadingBindle.dontUseMessages = true;
                m_fontLoadingBindle.autoInstantiate = false;
                m_fontLoadingBindle.contenttype = LoadingBundle.ContentTypes.GO;
                m_fontLoadingBindle.formData =
                    new LoadingBundle.FormData[1]{
                                new LoadingBundle.FormData{label="name",value="font"} // TYPE OF BUNDLE
                    };

                is_loading = true;

                m_fontLoadingBindle.version = ServerData.GetFontBundleVersion();
                // The handlers are attached after Download() is called, so a completion raised
                // inside Download itself would not reach them.
                m_fontLoadingBindle.Download();

                m_fontLoadingBindle.OnDownloadedGO += delegate(List<GameObject> objs)
                {
                    // Only the first downloaded object is used.
                    SniperArena.UpdateFont(objs[0]);
                    
                    if (DownloadComplete != null)
                    DownloadComplete();
                    // Cleared after invoking, so each subscriber is called at most once per
                    // download.
                    DownloadComplete = null;

                    Destroy(m_fontLoadingBindle);
                    m_fontLoadingBindle = null;
                    is_loading = false;
                };
                m_fontLoadingBindle.OnDownloadError += delegate
                {
                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    // Destroy on success defers removal to the end of the frame, while
                    // DestroyImmediate here removes the component at once.
                    DestroyImmediate(m_fontLoadingBindle);
                    m_fontLoadingBindle = null;
                    is_loading = false;
                };
                // DOWNLOAD FINISHED
            }
    }
}
