/*
 * Lazily created singleton that downloads the aerography textures for one helmet type and aero
 * type through a LoadingBundle on its own GameObject. The textures are stored on the matching
 * Tunings bundle-options entry, which both handlers capture. Only one download runs at a time, and
 * other calls made while one is loading are ignored. Success and error both fire DownloadComplete
 * once, clear its subscribers and tear down the loader.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helmet aero downloader.
/// </summary>
public class HelmetAeroDownloader : MonoBehaviour
{
    #region PUBLIC VARIABLES
    /// <summary>
    /// Cleared after each finish, so callers must subscribe again for every download.
    /// </summary>
    public event System.Action DownloadComplete;    // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    /// <summary>
    /// Non-null only while a download is running and used as the single-download guard.
    /// </summary>
    private LoadingBundle m_aeroLoadingBindle;      // AERO LOADING BUNDLE
    private static HelmetAeroDownloader m_Instance; // INSTANCE
    private bool is_loading;                        // IS LOADING
    #endregion

    /// <summary>
/// Class instance.
/// </summary>
/// <value>The instance.</value>
    public static HelmetAeroDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Reuses an instance already in the scene before creating a host GameObject.
                m_Instance = FindObjectOfType(typeof(HelmetAeroDownloader)) as HelmetAeroDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("HelmetAeroDownloader");
                    m_Instance = inst.AddComponent<HelmetAeroDownloader>();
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
            if (m_aeroLoadingBindle != null)
                return m_aeroLoadingBindle.Progress;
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
        if (m_aeroLoadingBindle != null)
        {
            m_aeroLoadingBindle.StopDownload();
            // Runs the registered error handler synchronously, which clears the textures and fires
            // DownloadComplete.
            m_aeroLoadingBindle.OnDownloadError();
        }
    }

	/// <summary>
	/// Downloads the aero.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="aero_type">Aero type.</param>
    public void DownloadAero(int type, int aero_type)
    {
        // A helmet type of 0 returns without downloading and without firing DownloadComplete.
        if (type == 0) return;

            if (m_aeroLoadingBindle == null)
            {
                // START LOADING TEXTURES
                Tunings.BundleOptions selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.HelmetAero, type, aero_type);

                m_aeroLoadingBindle = gameObject.AddComponent<LoadingBundle>();
                m_aeroLoadingBindle.zendActionName = "/index/gettuning";
                m_aeroLoadingBindle.dontUseMessages = true;
                m_aeroLoadingBindle.autoInstantiate = false;
                m_aeroLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
                m_aeroLoadingBindle.formData =
                    new LoadingBundle.FormData[2]{
                                new LoadingBundle.FormData{label="name",value=string.Format("Helmet_{0:D2}_aero{1:D2}",type,aero_type)}, // NAME OF AERO
                        new LoadingBundle.FormData{label="type",value="helmetaerography"}       // TYPE OF BUNDLE
                    };

                is_loading = true;

                m_aeroLoadingBindle.version = selectedcamobundle.version;
                // Handlers are attached after this call, so a completion raised inside Download
                // itself would not reach them.
                m_aeroLoadingBindle.Download();

                m_aeroLoadingBindle.OnDownloadedTex2D += delegate(List<Texture2D> objs)
                { // START INIT BUNDLE OPTIONS
                    // Replaces the entry's texture list with the downloaded list.
                    selectedcamobundle.tex2D = objs;
                    
                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    Destroy(m_aeroLoadingBindle);
                    m_aeroLoadingBindle = null;
                    is_loading = false;
                }; // LOADING DONE

				m_aeroLoadingBindle.OnDownloadError += delegate
                {
                    // On error the entry's existing list is emptied in place rather than replaced.
                    selectedcamobundle.tex2D.Clear();
                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    DestroyImmediate(m_aeroLoadingBindle);
                    m_aeroLoadingBindle = null;
                    is_loading = false;
                };
                // DOWNLOAD FINISHED
            }
    }
}
