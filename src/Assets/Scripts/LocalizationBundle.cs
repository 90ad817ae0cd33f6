/*
 * Fetches the localization asset bundle, from cache or server, and hands its "localizations" text
 * asset to OnDownloadedText. While downloading, the coroutine updates progressBar and, unless
 * dontUseMessages is set, shows a translated loading message in textMesh. Each failure yields
 * false and ends the coroutine; a download error is also shown in textMesh and reported through
 * OnDownloadError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LocalizationBundle : LoadingBundle
{

    public override IEnumerator LoadBundle()
    {
        loading = true;
        // The using block disposes the WWW when the coroutine finishes, including on the early
        // yield break exits.
        using (download = WWW.LoadFromCacheOrDownload(SniperArena.FILESERVERADRESS + parseFormData(), version))
        {

            if (download == null)
            {
                yield return false;
                yield break;
            }

            while (download != null && !download.isDone)
            {
                if (!dontUseMessages)
                {
                    // maxChars is set to the translation's length before the text is assigned, so
                    // the whole message fits.
                    textMesh.maxChars = Localization.GetTranslationForWord(Localization.GetWord(loadingText)).Length;
                    textMesh.text = Localization.GetTranslationForWord(Localization.GetWord(loadingText));
                }
                if (progressBar != null)
                    progressBar.Value = download.progress;
                if (!dontUseMessages)
                {
                    textMesh.Commit();
                }
                yield return new WaitForSeconds(0.1f);
            }

            yield return download;

            if (download == null)
            {
                yield return false;
                yield break;
            }

            if (download.error != null)
            {
                Debug.LogError(download.error + download.url);
                if (!dontUseMessages)
                {
                    textMesh.text = download.error;
                }
                if (OnDownloadError != null) OnDownloadError();
                yield return false;
                yield break;
            }

            if (!dontUseMessages)
            {
                textMesh.text = string.Empty;
            }
            if (progressBar != null)
                progressBar.Value = download.progress;

            // The bundle and URL are copied to locals before ClearDownload, and only these locals
            // are used afterwards.
            AssetBundle bundle = download.assetBundle;

            string url = download.url;

            ClearDownload();

            TextAsset textXML;
            // A null bundle or an asset that is not a TextAsset throws here, and the catch handles
            // it like an absent asset.
            try
            {
                textXML = (TextAsset)bundle.Load("localizations");
            }
            catch
            {
                Debug.LogError("Map not found: " + url);
                textXML = null;
            }
            if (textXML == null)
            {
                yield return false;
                yield break;
            }

            if (OnDownloadedText != null)
            {
                OnDownloadedText(textXML);
            }

            // Reached only on success; every earlier exit leaves loading set to true.
            loading = false;
        }
    }

}
