/*
 * Holds the helmet controller used by the camouflage menu and shows a loader object when the
 * shared loading bundle starts a download. The bundle's handlers are attached in OnEnable and
 * detached in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuHelmetsLoaded : MonoBehaviour {

    public delegate void OnLoadedDeligate(int helmetType, GameObject helmet);
    public OnLoadedDeligate OnLoaded;
    public LoadingBundle loadingBundle;
    public GameObject loader;
	public GameObject loadedElement;

    public HelmetController helmetcontroller;

    void OnEnable() {
        loadingBundle.OnDownloadedGO += OnDownloaded;
        loadingBundle.OnStartDownload += OnStartDownload;
    }

    void OnDisable() {
        loadingBundle.OnDownloadedGO -= OnDownloaded;
        loadingBundle.OnStartDownload -= OnStartDownload;
    }

    void OnStartDownload() {
        loader.SetActive(true);
    }

    /// <summary>
    /// Removing a handler that is not subscribed leaves the event unchanged, so repeating these
    /// removals after OnDisable has no further effect.
    /// </summary>
    void OnDestroy() {
        loadingBundle.OnDownloadedGO -= OnDownloaded;
        loadingBundle.OnStartDownload -= OnStartDownload;
    }

    void OnDownloaded(List<GameObject> objects) {
    }
}
