/*
 * Downloads a level asset bundle from the file server, or takes it from Unity's cache for the same
 * URL and version, and keeps it in a static field. DownloadLevel starts the LoadLevelBundle
 * coroutine, which builds its query with parseLevelFormData, shows progress, loads all assets and
 * then invokes onDownloadComplete.
 */
using UnityEngine;
using System.Collections;

public class LoadingLevelBundle : MonoBehaviour {
	
    public delegate void DownloadComplete();
    public DownloadComplete onDownloadComplete;
	public tk2dUIProgressBar progressBar;
	
	[System.Serializable]
	public class LevelFormData
	{
		public string label;
		public string value;
	}
	public LevelFormData[] levelFormData;
	
	public static AssetBundle levelAssetBundle;
    public int version = 1;
    public string zendActionName = "/index/";
	
	protected WWW download;

    public void DownloadLevel()
    {
        StartCoroutine("LoadLevelBundle");
    }

    public IEnumerator LoadLevelBundle()
	{
        Debug.Log("Started LEVEL bundle download " + parseLevelFormData());

        // Raising version makes the cache treat the bundle as new and download it again.
        download = WWW.LoadFromCacheOrDownload(SniperArena.FILESERVERADRESS + parseLevelFormData(), version);	// Load from web and cache

		while (download != null && !download.isDone) {
			if(progressBar != null)
				progressBar.Value = download.progress;
			yield return new WaitForSeconds(0.1f);
		}
		
		yield return download;

		// An error is only logged; the method then reads assetBundle and stops if it is null,
		// without calling onDownloadComplete.
		if (download.error != null) {
			Debug.LogError(download.error  + download.url);
		}
		
		levelAssetBundle = download.assetBundle;
		
		if (levelAssetBundle == null)
			yield break;

		levelAssetBundle.LoadAll();

        Debug.Log("+++++ LEVEL IS LOADED +++++");
        
        if (onDownloadComplete != null)
        {
            onDownloadComplete();
        }
	}
	
	public string parseLevelFormData()
	{
		// For entries a=1 and b=2 this gives zendActionName + "?platform=" + the platform enum
		// name + "&a=1&b=2"; labels and values are appended without escaping.
		string parsedFormData = zendActionName + "?platform=" + SniperArena.currentPlatform.ToString("g");
		if(levelFormData.Length > 0) parsedFormData += "&";
		for (int i = 0; i < levelFormData.Length; i++)
		{
			parsedFormData += levelFormData[i].label + "=" + levelFormData[i].value;
			if (i != levelFormData.Length - 1) parsedFormData += "&";
		}
		return parsedFormData;
	}
}
