/*
 * Lazily created singleton that downloads the main-menu model for one helmet type through a
 * LoadingBundle on its own GameObject. It stores the first returned GameObject on that helmet's
 * bundle options. Only one download runs at a time, and calls made during a download are ignored.
 * Success and error both fire DownloadComplete once, clear its subscribers and tear down the
 * loader; on error the stored model is set to null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helmet downloader.
/// </summary>
public class HelmetDownloader : MonoBehaviour {
    #region PUBLIC VARIABLES
    /// <summary>
    /// Cleared after each finish, so callers must subscribe again for each download.
    /// </summary>
    public event System.Action DownloadComplete;        // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    /// <summary>
    /// Non-null only while loading; DownloadHelmet checks it so that a second download never
    /// starts.
    /// </summary>
    private LoadingBundle m_helmetLoadingBindle;        // HELMET LOADING BUNDLE
    private static HelmetDownloader m_Instance;         // INSTANCE
    private bool is_loading;                            // IS LOADING
    #endregion

    /// <summary>
/// Class instance.
/// </summary>
/// <value>The instance.</value>
    public static HelmetDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Looks for a scene instance before creating a new host GameObject.
                m_Instance = FindObjectOfType(typeof(HelmetDownloader)) as HelmetDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("HelmetDownloader");
                    m_Instance = inst.AddComponent<HelmetDownloader>();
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
            if (m_helmetLoadingBindle != null)
                return m_helmetLoadingBindle.Progress;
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
        if (m_helmetLoadingBindle != null)
        {
            m_helmetLoadingBindle.StopDownload();
            // Calling the error delegate runs the handler from DownloadHelmet at once, nulling the
            // model and firing DownloadComplete.
            m_helmetLoadingBindle.OnDownloadError();
        }
    }

	/// <summary>
	/// Downloads the helmet.
	/// </summary>
	/// <param name="type">Type.</param>
    public void DownloadHelmet(int type)
    {
            if (m_helmetLoadingBindle == null)
            {
                // START LOADING MODEL
                Helmet h = Helmets.GetHelmetViaType(type);

                m_helmetLoadingBindle = gameObject.AddComponent<LoadingBundle>();
                m_helmetLoadingBindle.zendActionName = "/index/getmainmenuhelmet";
                m_helmetLoadingBindle.dontUseMessages = true;
                m_helmetLoadingBindle.autoInstantiate = false;
                // Unlike the texture downloaders, contenttype is left unset, and only
                // OnDownloadedGO is handled for success.
                m_helmetLoadingBindle.formData =
                    new LoadingBundle.FormData[1]{
                                new LoadingBundle.FormData{label="helmetName",value=h.name}, // NAME OF HELMET
                    };

                is_loading = true;

                m_helmetLoadingBindle.version = h.bundleOptions.version;
                // Handlers are attached after Download() is called, so a completion raised inside
                // the call would not reach them.
                m_helmetLoadingBindle.Download();

                m_helmetLoadingBindle.OnDownloadedGO += delegate(List<GameObject> objs)
                { // START INIT BUNDLE OPTIONS
                    // Only the first downloaded object becomes the model.
                    h.bundleOptions.model = objs[0];

                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    Destroy(m_helmetLoadingBindle);
                    m_helmetLoadingBindle = null;
                    is_loading = false;
                }; // LOADING DONE

				m_helmetLoadingBindle.OnDownloadError += delegate
                {
                    // Clearing the model on error means a failed download leaves no stale model
                    // behind.
                    h.bundleOptions.model = null;

                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    DestroyImmediate(m_helmetLoadingBindle);
                    m_helmetLoadingBindle = null;
                    is_loading = false;
                };
                // DOWNLOAD FINISHED
            }
    }
}
