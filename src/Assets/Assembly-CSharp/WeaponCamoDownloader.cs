using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Weapon camo downloader.
/// </summary>
public class WeaponCamoDownloader : MonoBehaviour
{
    #region PUBLIC VARIABLES
    public event System.Action DownloadComplete;    // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    private LoadingBundle m_camoLoadingBindle;      // CAMO LOADING BUNDLE
    private static WeaponCamoDownloader m_Instance; // INSTANCE
    private bool is_loading;                        // IS LOADING
    #endregion

    /// <summary>
/// Class instance.
/// </summary>
/// <value>The instance.</value>
    public static WeaponCamoDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(WeaponCamoDownloader)) as WeaponCamoDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("WeaponCamoDownloader");
                    m_Instance = inst.AddComponent<WeaponCamoDownloader>();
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
            m_camoLoadingBindle.OnDownloadError();
        }
    }

	/// <summary>
	/// Downloads the camo (camo 0 is the weapon's default one).
	/// </summary>
	/// <param name="type">Weapon type.</param>
	/// <param name="camo_type">Camo type.</param>
    public void DownloadCamo(int type, int camo_type)
    {
            if (m_camoLoadingBindle == null)
            {
                // START LOADING TEXTURES
                Tunings.BundleOptions selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, type, camo_type);
                if (selectedcamobundle == null)
                {
                    Debug.LogError("Weapon camo bundle not found: " + type + " " + camo_type);
                    return;
                }

                m_camoLoadingBindle = gameObject.AddComponent<LoadingBundle>();
                m_camoLoadingBindle.zendActionName = "/index/gettuning";
                m_camoLoadingBindle.dontUseMessages = true;
                m_camoLoadingBindle.autoInstantiate = false;
                m_camoLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
                m_camoLoadingBindle.formData =
                    new LoadingBundle.FormData[2]{
                                new LoadingBundle.FormData{label="name",value=string.Format("weapon_{0:D2}_cam{1:D2}",type,camo_type)}, // NAME OF CAMO
                        new LoadingBundle.FormData{label="type",value="weaponcamouflages"}       // TYPE OF BUNDLE
                    };

                is_loading = true;

                m_camoLoadingBindle.version = selectedcamobundle.version;
                m_camoLoadingBindle.Download();

                m_camoLoadingBindle.OnDownloadedTex2D += delegate(List<Texture2D> objs)
                {
                    selectedcamobundle.tex2D = objs;

                    Destroy(m_camoLoadingBindle);
                    Finish();
                };
				m_camoLoadingBindle.OnDownloadError += delegate
                {
                    selectedcamobundle.tex2D.Clear();

                    DestroyImmediate(m_camoLoadingBindle);
                    Finish();
                };
            }
    }

    // done before raising the event, so that a listener may start the next download
    void Finish()
    {
        m_camoLoadingBindle = null;
        is_loading = false;

        System.Action complete = DownloadComplete;
        DownloadComplete = null;
        if (complete != null)
            complete();
    }
}
