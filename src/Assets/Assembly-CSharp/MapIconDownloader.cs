/*
 * Lazily created singleton that downloads the icon texture for one map through a LoadingBundle on
 * its own GameObject. On success it stores the icon in ServerData.map_icons under the full map
 * name. Only one download runs at a time regardless of map, so a request for another map while one
 * is loading is ignored. Success and error both fire DownloadComplete once, clear its subscribers
 * and tear down the loader.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapIconDownloader : MonoBehaviour
{
    #region PUBLIC VARIABLES
    /// <summary>
    /// Cleared after every finish, so a subscription covers only one download.
    /// </summary>
    public event System.Action DownloadComplete;    // DOWNLOAD COMPLETE EVENT
    #endregion

    #region PRIVATE VARIABLES
    /// <summary>
    /// Holds the map-icon loader; it is non-null only during a download and acts as the
    /// single-download guard.
    /// </summary>
    private LoadingBundle m_camoLoadingBindle;      // ICON LOADING BUNDLE
    private static MapIconDownloader m_Instance;    // INSTANCE
    private bool is_loading;                        // IS LOADING
    #endregion

    /// <summary>
/// Class instance.
/// </summary>
/// <value>The instance.</value>
    public static MapIconDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Reuses an existing scene instance before creating a new one.
                m_Instance = FindObjectOfType(typeof(MapIconDownloader)) as MapIconDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("MapIconDownloader");
                    m_Instance = inst.AddComponent<MapIconDownloader>();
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
            // Runs the error handler right away, which removes the map's cached icon and fires
            // DownloadComplete.
            m_camoLoadingBindle.OnDownloadError();
        }
    }

	/// <summary>
	/// Download the specified map.
	/// </summary>
	/// <param name="map">Map.</param>
    public void Download(string map)
    {
            if (m_camoLoadingBindle == null)
            {
                // START LOADING MAP_ICON
                m_camoLoadingBindle = gameObject.AddComponent<LoadingBundle>();
                m_camoLoadingBindle.zendActionName = "/index/getmapicon";
                m_camoLoadingBindle.dontUseMessages = true;
                m_camoLoadingBindle.autoInstantiate = false;
                m_camoLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
                m_camoLoadingBindle.formData =
                    new LoadingBundle.FormData[1]{
                                new LoadingBundle.FormData{label="iconName",value="map_icon_" + map.Substring(3)} // NAME OF ICON
                    };

                is_loading = true;

                // The version is looked up by the full map name, not the trimmed icon name.
                m_camoLoadingBindle.version = ServerData.GetIconBundleVersion(map);
                // The handlers are attached after this call, so a completion raised inside
                // Download itself would be missed.
                m_camoLoadingBindle.Download();

                m_camoLoadingBindle.OnDownloadedTex2D += delegate(List<Texture2D> objs)
                {

                    // The indexer adds the entry or overwrites an existing icon for the same map.
                    ServerData.map_icons[map] = objs[0];

                    if (DownloadComplete != null)
                    DownloadComplete();
                    DownloadComplete = null;

                    Destroy(m_camoLoadingBindle);
                    m_camoLoadingBindle = null;
                    is_loading = false;
                };
				m_camoLoadingBindle.OnDownloadError += delegate
                {
                    // A failed download removes any previously cached icon for the map, so a
                    // lookup finds no entry instead of an old icon.
                    if (ServerData.map_icons.ContainsKey(map))
                        ServerData.map_icons.Remove(map);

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
