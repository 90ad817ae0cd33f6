using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Weapon downloader.
/// </summary>
public class WeaponDownloader : MonoBehaviour {
    #region PUBLIC VARIABLES
    public event System.Action DownloadComplete;        // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    private LoadingBundle m_weaponLoadingBindle;        // WEAPON LOADING BUNDLE
    private static WeaponDownloader m_Instance;         // INSTANCE
    private bool is_loading;                            // IS LOADING
    #endregion

    /// <summary>
/// Class instance.
/// </summary>
/// <value>The instance.</value>
    public static WeaponDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(WeaponDownloader)) as WeaponDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("WeaponDownloader");
                    m_Instance = inst.AddComponent<WeaponDownloader>();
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
            if (m_weaponLoadingBindle != null)
                return m_weaponLoadingBindle.Progress;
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
        if (m_weaponLoadingBindle != null)
        {
            m_weaponLoadingBindle.StopDownload();
            m_weaponLoadingBindle.OnDownloadError();
        }
    }

	/// <summary>
	/// Downloads the menu model of the weapon.
	/// </summary>
	/// <param name="type">Type.</param>
    public void DownloadWeapon(int type)
    {
            if (m_weaponLoadingBindle == null)
            {
                // START LOADING MODEL
                Weapon w = Weapons.GetWeaponViaType(type);
                if (w == null) return;

                m_weaponLoadingBindle = gameObject.AddComponent<LoadingBundle>();
                m_weaponLoadingBindle.zendActionName = "/index/getmainmenuweapon";
                m_weaponLoadingBindle.dontUseMessages = true;
                m_weaponLoadingBindle.autoInstantiate = false;
                m_weaponLoadingBindle.formData =
                    new LoadingBundle.FormData[1]{
                                new LoadingBundle.FormData{label="weaponName",value=w.name}, // NAME OF WEAPON
                    };

                is_loading = true;

                m_weaponLoadingBindle.version = w.bundleOptions.version;
                m_weaponLoadingBindle.Download();

                m_weaponLoadingBindle.OnDownloadedGO += delegate(List<GameObject> objs)
                { // START INIT BUNDLE OPTIONS
                    w.bundleOptions.model = objs[0];
                    w.bundleOptions.model.SetActive(false);

                    Destroy(m_weaponLoadingBindle);
                    Finish();
                }; // LOADING DONE

				m_weaponLoadingBindle.OnDownloadError += delegate
                {
                    w.bundleOptions.model = null;

                    DestroyImmediate(m_weaponLoadingBindle);
                    Finish();
                };
                // DOWNLOAD FINISHED
            }
    }

    // done before raising the event, so that a listener may start the next download
    void Finish()
    {
        m_weaponLoadingBindle = null;
        is_loading = false;

        System.Action complete = DownloadComplete;
        DownloadComplete = null;
        if (complete != null)
            complete();
    }
}
