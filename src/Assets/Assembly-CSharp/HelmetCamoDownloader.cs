/*
 * Lazily created singleton that downloads the camouflage textures for one helmet type and camo
 * type through a LoadingBundle on its own GameObject. The textures are stored on the matching
 * Tunings HelmetCamo bundle-options entry captured by both handlers. Only one download runs at a
 * time, and further calls are ignored until it finishes. Success and error both fire
 * DownloadComplete once, clear its subscribers and remove the loader.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helmet camo downloader.
/// </summary>
public class HelmetCamoDownloader : MonoBehaviour
{
    #region PUBLIC VARIABLES
    /// <summary>
    /// Subscribers are cleared after every finish, so a new subscription is needed per download.
    /// </summary>
    public event System.Action DownloadComplete;    // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    /// <summary>
    /// Non-null only during a download and used as the single-download guard.
    /// </summary>
    private LoadingBundle m_camoLoadingBindle;      // CAMO LOADING BUNDLE
    private static HelmetCamoDownloader m_Instance; // INSTANCE
    private bool is_loading;                        // IS LOADING
    #endregion

    /// <summary>
/// Class instance.
/// </summary>
/// <value>The instance.</value>
    public static HelmetCamoDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Reuses an existing instance from the scene before creating one.
                m_Instance = FindObjectOfType(typeof(HelmetCamoDownloader)) as HelmetCamoDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("HelmetCamoDownloader");
                    m_Instance = inst.AddComponent<HelmetCamoDownloader>();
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
            if (m_camoLoadingBindle != null)
                return m_camoLoadingBindle.Progress;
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
        if (m_camoLoadingBindle != null)
        {
            m_camoLoadingBindle.StopDownload();
            // Triggers the registered error handler immediately, so cleanup and DownloadComplete
            // happen inside this call.
            m_camoLoadingBindle.OnDownloadError();
        }
    }

	/// <summary>
	/// Downloads the camo.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="camo_type">Camo type.</param>
    public void DownloadCamo(int type, int camo_type)
    {
        // Type 0 returns at once; no download starts and DownloadComplete is not raised.
        if (type == 0) return;

            if (m_camoLoadingBindle == null)
            {
                // START LOADING TEXTURES
                Tunings.BundleOptions selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.HelmetCamo, type, camo_type);

                m_camoLoadingBindle = gameObject.AddComponent<LoadingBundle>();
                m_camoLoadingBindle.zendActionName = "/index/gettuning";
                m_camoLoadingBindle.dontUseMessages = true;
                m_camoLoadingBindle.autoInstantiate = false;
                m_camoLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
                m_camoLoadingBindle.formData =
                    new LoadingBundle.FormData[2]{
                                new LoadingBundle.FormData{label="name",value=string.Format("helmet_{0:D2}_cam{1:D2}",type,camo_type)}, // NAME OF CAMO
                        new LoadingBundle.FormData{label="type",value="helmetcamouflages"}       // TYPE OF BUNDLE
                    };

                is_loading = true;

                m_camoLoadingBindle.version = selectedcamobundle.version;
                // The handlers are registered after this call, so a completion raised
                // synchronously here would be missed.
                m_camoLoadingBindle.Download();

                m_camoLoadingBindle.OnDownloadedTex2D += delegate(List<Texture2D> objs)
                {

                    // Replaces the texture list on the captured tuning entry.
                    selectedcamobundle.tex2D = objs;
                    
                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    Destroy(m_camoLoadingBindle);
                    m_camoLoadingBindle = null;
                    is_loading = false;
                };
				m_camoLoadingBindle.OnDownloadError += delegate
                {
                    // The error path empties the entry's current list instead of assigning a new
                    // one.
                    selectedcamobundle.tex2D.Clear();

                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    DestroyImmediate(m_camoLoadingBindle);
                    m_camoLoadingBindle = null;
                    is_loading = false;
                };
            }
    }
}
