/*
 * Downloads an asset bundle from an address built from a server root and a query string, using the
 * Unity cache keyed by version, and collects the assets of one chosen kind. Download clears the
 * result lists, fires OnStartDownload and starts the LoadBundle coroutine. LoadBundle polls the
 * request to update the text mesh and progress bar, then reads a "bundlemap" XML text asset from
 * the bundle. It loads each listed asset whose type text matches contenttype, optionally clones
 * it, and passes the filled list to the matching callback. StopDownload halts the coroutine by
 * name and disposes the request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using UnityEngine;

public class LoadingBundle : MonoBehaviour {

	public  delegate  void OnBundleGoDownloaded(List<GameObject> objs);
    public  OnBundleGoDownloaded OnDownloadedGO;

	public  delegate  void OnBundleACDownloaded(List<AudioClip> objs);
    public  OnBundleACDownloaded OnDownloadedAC;
	

	public  delegate  void OnBundleTex2DDownloaded(List<Texture2D> objs);
    public  OnBundleTex2DDownloaded OnDownloadedTex2D;

    public delegate void OnBundleTextDownloaded(TextAsset t);
    public OnBundleTextDownloaded OnDownloadedText;
	

    public delegate void OnDownloadDgt();
    public OnDownloadDgt OnStartDownload;
    public OnDownloadDgt OnDownloadError;

	/// <summary>
	/// contenttype decides which list LoadBundle fills and which of the three list callbacks it
	/// invokes.
	/// </summary>
	public enum ContentTypes {GO, AC, Tex2D};
	public ContentTypes contenttype;
	
    /// <summary>
    /// Passed to LoadFromCacheOrDownload, so a cached bundle with the same version is reused
    /// instead of being downloaded again.
    /// </summary>
    public int version = 1;
    public string zendActionName = "/index/";
    public bool autoInstantiate = true;
    /// <summary>
    /// When true, the coroutine yields each loaded asset and each clone, which spreads the loading
    /// over several frames.
    /// </summary>
    public bool yieldfunction = false;
    /// <summary>
    /// When true, every textMesh access is skipped, so textMesh can be left unassigned.
    /// </summary>
    public bool dontUseMessages = false;
    public uint crc32 = 0;
	[System.Serializable]
	public class FormData
	{
		public string label;
		public string value;
	}
    /// <summary>
    /// Each pair is appended to the query as label=value, concatenated as it stands.
    /// </summary>
    public FormData[] formData;
    public string loadingText = "LOADING";
    
	public tk2dTextMesh textMesh;
	public tk2dUIProgressBar progressBar;
	
	public List<GameObject> gameobjects;
	public List<AudioClip> audioclips;
	public List<Texture2D> textures2d;
	
	protected bool loading = false;
    protected WWW download;

    /// <summary>
    /// Returns 0 whenever no request exists, including after ClearDownload has nulled it.
    /// </summary>
    public float Progress {
        get {
            if (download != null) {
                return download.progress;
            }
            return 0;
        }
    }

	/// <summary>
	/// The lists are created here so that Download can Clear them without a null check.
	/// </summary>
	void Awake()
	{
		gameobjects = new List<GameObject>();
		audioclips = new List<AudioClip>();
		textures2d = new List<Texture2D>();
	}

    public bool isLoading() {
        return loading;
    }
	
    /// <summary>
    /// Results are cleared first, so a repeated download does not append to the previous one.
    /// </summary>
    public virtual void Download() {
        gameobjects.Clear();
        audioclips.Clear();
        textures2d.Clear();
        if (OnStartDownload != null) OnStartDownload();
        // The coroutine is started by its string name so that StopDownload can stop it by that
        // same name.
        StartCoroutine("LoadBundle");
    }

    public void StopDownload() {
        // Each step has its own try block, so a failure in either one still lets loading reset to
        // false.
        try {
            StopCoroutine("LoadBundle");
        } catch {
            Debug.Log("LoadBundle method missing, but is ok");
        }
        try {
            ClearDownload();
        } catch {
            Debug.Log("Dispose fail, but is ok on iOS");
        }
        loading = false;
    }

    public void ClearDownload() {
        if (download != null) {
            download.Dispose();
            download = null;
        }
    }

    public virtual IEnumerator LoadBundle()
	{
        Debug.Log("Started bundle download " + parseFormData());

        loading = true;

        // The URL is the server root plus the action and query from parseFormData, and the version
        // selects the cache entry.
        using (download = WWW.LoadFromCacheOrDownload(SniperArena.FILESERVERADRESS + parseFormData(),  version))  // Load from web and cache
		{
			if (download == null) {
				yield return false;
                yield break;
			}

			// Polls every 0.1 seconds, and the null check ends the loop if the request was cleared
			// in the meantime.
			while (download != null && !download.isDone) {
				if (!dontUseMessages) {
					// maxChars is set to the translated text's length so that the mesh can hold
					// the whole string.
					textMesh.maxChars = Localization.GetTranslationForWord(Localization.GetWord(loadingText)).Length;
					textMesh.text = Localization.GetTranslationForWord(Localization.GetWord(loadingText));
				}
				if(progressBar != null)
					progressBar.Value = download.progress;
				if (!dontUseMessages) {
					textMesh.Commit();
				}
				yield return new WaitForSeconds(0.1f);
			}
			
			// Waits for the request to finish completely before its error and bundle are read.
			yield return download;

			if (download == null) {
                yield return false;
                yield break;
			}

			if (download.error != null) {
				Debug.LogError(download.error  + download.url);
                if (!dontUseMessages) {
                    textMesh.text = download.error;
                }
                if (OnDownloadError != null) OnDownloadError();
				yield return false;
                yield break;
			}

            if (!dontUseMessages) {
                textMesh.text = string.Empty;
            }
			if(progressBar != null)
				progressBar.Value = download.progress;
			
			// The bundle and URL are copied out before ClearDownload disposes the request and sets
			// the field to null.
			AssetBundle bundle = download.assetBundle;

			string url = download.url;

            ClearDownload();

            TextAsset textXML;
            try {
                // If the map is missing or is not a TextAsset, the failure is logged and the
                // coroutine stops without a callback.
                textXML = (TextAsset)bundle.Load("bundlemap");
            } catch {
                Debug.LogError("Map not found: " + url);
                textXML = null;
            }
            if (textXML == null) {
                yield return false;
                yield break;
            }
            XmlDocument xml = new XmlDocument();
            xml = new XmlDocument();
            xml.LoadXml(textXML.text);
            // Only the first bundle element is read; in each of its child nodes, child 0 holds the
            // asset name and child 1 holds the type text.
            XmlNode root = xml.GetElementsByTagName("bundle")[0];

			foreach (XmlNode node in root.ChildNodes)
			{
				switch(contenttype) {
					case ContentTypes.GO: 
                        // The match uses Contains, so type text such as "UnityEngine.GameObject"
                        // is accepted.
                        if (node.ChildNodes[1].InnerText.Contains("GameObject"))
                        {
                            GameObject obj = bundle.Load(node.ChildNodes[0].InnerText, typeof(GameObject)) as GameObject;
                            if (yieldfunction)
                            {
                                yield return obj;
                            }
                            if (autoInstantiate)
                            {
                                GameObject newobj = Instantiate(obj) as GameObject;
                                if (yieldfunction)
                                {
                                    yield return newobj;
                                }
                                // Instantiate appends "(Clone)" to the name, so a clone named
                                // "Tree(Clone)" is renamed back to "Tree".
                                newobj.name = newobj.name.Replace("(Clone)", string.Empty);
                                gameobjects.Add(newobj);
                            }
                            else
                            {
                                gameobjects.Add(obj);
                            }
                        }
						break;
					case ContentTypes.AC:
                        if (node.ChildNodes[1].InnerText.Contains("AudioClip"))
                        {
                            AudioClip ac = bundle.Load(node.ChildNodes[0].InnerText, typeof(AudioClip)) as AudioClip;
                            if (yieldfunction)
                            {
                                yield return ac;
                            }
                            if (autoInstantiate)
                            {
                                AudioClip newac = Instantiate(ac) as AudioClip;
                                if (yieldfunction)
                                {
                                    yield return newac;
                                }
                                newac.name = newac.name.Replace("(Clone)", string.Empty);
                                audioclips.Add(newac);
                            }
                            else
                            {
                                audioclips.Add(ac);
                            }
                        }
						break;
					case ContentTypes.Tex2D:
                        if (node.ChildNodes[1].InnerText.Contains("Texture2D"))
                        {
                            Texture2D tex2d = bundle.Load(node.ChildNodes[0].InnerText, typeof(Texture2D)) as Texture2D;
                            if (yieldfunction)
                            {
                                yield return tex2d;
                            }
                            if (autoInstantiate)
                            {
                                Texture2D newtex2d = Instantiate(tex2d) as Texture2D;
                                if (yieldfunction)
                                {
                                    yield return newtex2d;
                                }
                                newtex2d.name = newtex2d.name.Replace("(Clone)", string.Empty);
                                textures2d.Add(newtex2d);
                            }
                            else
                            {
                                textures2d.Add(tex2d);
                            }
                        }
						break;
				}
			}

			// Passing false frees the bundle's own data but keeps the assets already loaded from
			// it, so the list entries stay usable.
			bundle.Unload(false);

            // The callback runs one end-of-frame later, after any instantiated objects have been
            // through a frame.
            yield return new WaitForEndOfFrame();
			
			switch(contenttype) {
				case ContentTypes.GO: 
					if(OnDownloadedGO != null) {
						OnDownloadedGO(gameobjects);
					}
					break;
				case ContentTypes.AC:
					if(OnDownloadedAC != null) {
						OnDownloadedAC(audioclips);
					}
					break;
				case ContentTypes.Tex2D:
					if(OnDownloadedTex2D != null) {
						OnDownloadedTex2D(textures2d);
					}
					break;
			}
			
			loading = false;
		}
	}
    
	public string parseFormData()
	{
		// The "g" format writes the enum's name. For example, label/value pairs a/1 and b/2 give
		// "/index/?platform=" followed by that name, then "&a=1&b=2".
		string parsedFormData = zendActionName + "?platform=" + SniperArena.currentPlatform.ToString("g");
		if(formData.Length > 0) parsedFormData += "&";
		for (int i = 0; i < formData.Length; i++)
		{
			parsedFormData += formData[i].label + "=" + formData[i].value;
			// The separator is left off after the last pair, so the query never ends with "&".
			if (i != formData.Length - 1) parsedFormData += "&";
		}
		return parsedFormData;
	}
	
}
