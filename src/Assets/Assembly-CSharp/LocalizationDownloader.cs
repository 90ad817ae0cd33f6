/*
 * Lazily created singleton that downloads the localization bundle through a LocalizationBundle
 * component on its own GameObject. It passes the resulting TextAsset to
 * SniperArena.LoadLocalizations. Only one download runs at a time, and calls made during it are
 * ignored. Success and error both fire DownloadComplete once, clear its subscribers and remove the
 * component, so the event does not distinguish the two outcomes.
 */
using UnityEngine;

/// <summary>
/// Localization downloader.
/// </summary>
public class LocalizationDownloader : MonoBehaviour
{
    #region PUBLIC VARIABLES
    /// <summary>
    /// Subscribers are removed after each finish and must be added again for the next download.
    /// </summary>
    public event System.Action DownloadComplete;    // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    /// <summary>
    /// Non-null only while a download is in flight; Download checks it as the single-download
    /// guard.
    /// </summary>
    private LocalizationBundle m_textLoadingBindle; // LOCALIZATION LOADING BUNDLE
    private static LocalizationDownloader m_Instance;   // INSTACE
    private bool is_loading;                        // IS LOADING
    #endregion

    /// <summary>
/// Class instance.
/// </summary>
/// <value>The instance.</value>
    public static LocalizationDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Reuses an instance already in the scene, otherwise creates one on a new
                // GameObject.
                m_Instance = FindObjectOfType(typeof(LocalizationDownloader)) as LocalizationDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("LocalizationDownloader");
                    m_Instance = inst.AddComponent<LocalizationDownloader>();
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
            if (m_textLoadingBindle != null)
                return m_textLoadingBindle.Progress;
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
        if (m_textLoadingBindle != null)
        {
            m_textLoadingBindle.StopDownload();
            // Invoking the error delegate runs Download's error handler synchronously, which fires
            // DownloadComplete and removes the component.
            m_textLoadingBindle.OnDownloadError();
        }
    }

    /// <summary>
	/// Download this instance.
	/// </summary>
    public void Download()
    {
            if (m_textLoadingBindle == null)
            {
                m_textLoadingBindle = gameObject.AddComponent<LocalizationBundle>();
                m_textLoadingBindle.zendActionName = "/index/getlocalizations";
                m_textLoadingBindle.dontUseMessages = true;
                m_textLoadingBindle.autoInstantiate = false;
                // The content type is set to Tex2D, but success is taken from OnDownloadedText.
                m_textLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
                m_textLoadingBindle.formData =
                    new LoadingBundle.FormData[1]{
                                new LoadingBundle.FormData{label="name",value="localizations"} // TYPE OF BUNDLE
                    };

                is_loading = true;

                m_textLoadingBindle.version = ServerData.GetLocalizationBundleVersion();
                // The handlers are registered after this call, so a completion raised within
                // Download itself would not be seen.
                m_textLoadingBindle.Download();

                m_textLoadingBindle.OnDownloadedText += delegate(TextAsset t)
                {
                    // The downloaded text is handed over before subscribers are notified, so they
                    // see the new localizations.
                    SniperArena.LoadLocalizations(t);
                    
                    if (DownloadComplete != null)
                    DownloadComplete();
                    // Cleared after invoking, so each subscriber runs at most once.
                    DownloadComplete = null;

                    Destroy(m_textLoadingBindle);
                    m_textLoadingBindle = null;
                    is_loading = false;
                };
				m_textLoadingBindle.OnDownloadError += delegate
                {
                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    // The error path removes the component immediately, while the success path
                    // defers removal to the end of the frame.
                    DestroyImmediate(m_textLoadingBindle);
                    m_textLoadingBindle = null;
                    is_loading = false;
                };
                // DOWNLOAD FINISHED
            }
    }
}
