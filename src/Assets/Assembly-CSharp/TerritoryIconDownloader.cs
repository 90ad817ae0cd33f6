/*
 * Fetches one territory icon texture at a time through a LoadingBundle that it adds to its own
 * GameObject. Instance reuses the scene's component or creates one. The first Download builds and
 * starts the bundle, and any call made while m_iconLoadingBundle is set does nothing, so callers
 * poll IsLoading before asking for the next icon. Both callbacks remove the bundle, null the field
 * and clear is_loading, which frees the downloader for the next territory.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerritoryIconDownloader : MonoBehaviour
{
    private LoadingBundle m_iconLoadingBundle;
    private static TerritoryIconDownloader m_Instance;
    private bool is_loading;

    public static TerritoryIconDownloader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(TerritoryIconDownloader)) as TerritoryIconDownloader;

                if (m_Instance == null)
                {
                    GameObject inst = new GameObject("TerritoryIconDownloader");
                    m_Instance = inst.AddComponent<TerritoryIconDownloader>();
                }
            }
            return m_Instance;
        }
    }

    public bool IsLoading()
    {
        return is_loading;
    }

    public void Download(WarTerritory territory)
    {
        if (m_iconLoadingBundle == null)
        {
            m_iconLoadingBundle = gameObject.AddComponent<LoadingBundle>();
            m_iconLoadingBundle.zendActionName = "/index/getmapicon";
            m_iconLoadingBundle.dontUseMessages = true;
            m_iconLoadingBundle.autoInstantiate = false;
            m_iconLoadingBundle.contenttype = LoadingBundle.ContentTypes.Tex2D;
            m_iconLoadingBundle.formData =
                new LoadingBundle.FormData[1]{
                            new LoadingBundle.FormData{label="iconName",value="territory_icon_" + territory.id}
                };

            m_iconLoadingBundle.version = territory.icon_bundle_version;

            // Keeps only objs[0] as the territory's icon.
            m_iconLoadingBundle.OnDownloadedTex2D += delegate(List<Texture2D> objs)
            {
                territory.territory_icon = objs[0];

                Destroy(m_iconLoadingBundle);
                m_iconLoadingBundle = null;
                is_loading = false;
            };
            // On error the territory's current icon is left as it was.
            m_iconLoadingBundle.OnDownloadError += delegate
            {
                DestroyImmediate(m_iconLoadingBundle);
                m_iconLoadingBundle = null;
                is_loading = false;
            };

            is_loading = true;
            m_iconLoadingBundle.Download();
        }
    }
}
