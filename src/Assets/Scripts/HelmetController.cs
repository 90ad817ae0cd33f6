/*
 * Shows the requested helmet model under this transform. It first downloads the model, then the
 * camo texture and then the aero texture through three singleton downloaders. Each
 * DownloadComplete callback calls ShowHelmet again, so one pass resumes where the last stopped.
 * The request counter stamps every SwitchHelmet and Reset, and callbacks from older requests do
 * nothing. OnHelmetSwitched fires once the helmet is visible and textured.
 */
using UnityEngine;

public class HelmetController : MonoBehaviour
{
	public GameObject[] HelmetStorage = new GameObject[0];	// loaded helmet models, by helmet type
	public GameObject currentHelmet;						// the shown copy
	public int currentHelmetMod;

	public event System.Action OnHelmetSwitched;

	private int helmetType;
	private int helmetAero;
	private int helmetCamo;
	/// <summary>
	/// Bumped by Reset and by each SwitchHelmet. Callbacks capture it and act only if it hasn't
	/// moved, so a slow download for an old choice can't overwrite a newer one.
	/// </summary>
	private int request;
	/// <summary>
	/// The request for which currentHelmet was instantiated. Starting at -1 it matches no request,
	/// and a mismatch makes ShowHelmet replace the instance.
	/// </summary>
	private int shownRequest = -1;
	/// <summary>
	/// Set after a texture download has finished for the current request, so an empty texture list
	/// afterwards counts as ready instead of starting the same download again.
	/// </summary>
	private bool camoTried;
	private bool aeroTried;
	private Helmet helmetLoading;
	private Tunings.BundleOptions camoLoading;
	private Tunings.BundleOptions aeroLoading;

	public bool IsLoading()
	{
		return HelmetDownloader.Instance.IsLoading() ||
			   HelmetCamoDownloader.Instance.IsLoading() ||
			   HelmetAeroDownloader.Instance.IsLoading();
	}

	public void StopDownload()
	{
		HelmetDownloader.Instance.StopDownload();
		HelmetCamoDownloader.Instance.StopDownload();
		HelmetAeroDownloader.Instance.StopDownload();
	}

	public void Reset()
	{
		// Bumping the request turns pending callbacks into no-ops. Clearing HelmetStorage makes
		// the next show read each model from its bundle again.
		request++;
		if (currentHelmet != null)
			Destroy(currentHelmet);
		currentHelmet = null;
		System.Array.Clear(HelmetStorage, 0, HelmetStorage.Length);
	}

	public void SwitchHelmet(int type, int upgradeLevel, int aero, int camo)
	{
		request++;
		helmetType = type;
		currentHelmetMod = upgradeLevel;
		helmetAero = aero;
		helmetCamo = camo;
		// This is a new choice, so the texture attempts of the previous one no longer count.
		camoTried = false;
		aeroTried = false;
		ShowHelmet();
	}

	void ShowHelmet()
	{
		Helmet helmet = Helmets.GetHelmetViaType(helmetType);
		if (helmet == null)
			return;
		// Grows the cache to fit the type index, e.g. type 5 with length 3 resizes it to 6.
		if (HelmetStorage.Length <= helmetType)
			System.Array.Resize(ref HelmetStorage, helmetType + 1);
		if (HelmetStorage[helmetType] == null)
			HelmetStorage[helmetType] = helmet.bundleOptions.model;

		// With no model yet, the old helmet is hidden and a download starts. The callback shows
		// the helmet only if the request is unchanged and a model arrived, so after a failure it
		// stays hidden.
		if (HelmetStorage[helmetType] == null)
		{
			if (currentHelmet != null)
				currentHelmet.SetActive(false);
			if (HelmetDownloader.Instance.IsLoading() && helmetLoading != helmet)
				HelmetDownloader.Instance.StopDownload();
			helmetLoading = helmet;
			int r = request;
			HelmetDownloader.Instance.DownloadComplete += delegate
			{
				helmetLoading = null;
				if (r == request && helmet.bundleOptions.model != null)
					ShowHelmet();
			};
			HelmetDownloader.Instance.DownloadHelmet(helmetType);
			return;
		}

		// Instantiates once per request; repeat passes from texture callbacks reuse the copy.
		if (currentHelmet == null || shownRequest != request)
		{
			if (currentHelmet != null)
				Destroy(currentHelmet);
			currentHelmet = Instantiate(HelmetStorage[helmetType]) as GameObject;
			currentHelmet.transform.parent = transform;
			currentHelmet.transform.localPosition = Vector3.zero;
			currentHelmet.transform.localScale = Vector3.one;
			shownRequest = request;
		}

		// TexturesReady may start a download whose callback calls ShowHelmet again, and until then
		// the helmet stays hidden.
		if (!TexturesReady())
		{
			currentHelmet.SetActive(false);
			return;
		}

		currentHelmet.SetActive(true);
		// camo paints the helmet (first material), aero the mask (second material, as MaskController)
		SetupTexture(Tunings.TuningGroups.HelmetCamo, helmetCamo, 0);
		SetupTexture(Tunings.TuningGroups.HelmetAero, helmetAero, 1);

		// Raised only once the textured helmet is shown, then cleared, so a subscriber hears one
		// completed switch.
		if (OnHelmetSwitched != null)
			OnHelmetSwitched();
		OnHelmetSwitched = null;
	}

	/// <summary>
	/// Camo is checked before aero, and at most one download starts per call. E.g. with both
	/// missing, camo downloads and its callback reruns ShowHelmet, which then starts aero; the
	/// third pass returns true.
	/// </summary>
	bool TexturesReady()
	{
		int r = request;
		Tunings.BundleOptions camo = GetBundle(Tunings.TuningGroups.HelmetCamo, helmetCamo);
		if (camo != null && camo.tex2D.Count == 0 && !camoTried)
		{
			if (HelmetCamoDownloader.Instance.IsLoading() && camoLoading != camo)
				HelmetCamoDownloader.Instance.StopDownload();
			camoLoading = camo;
			HelmetCamoDownloader.Instance.DownloadComplete += delegate
			{
				camoLoading = null;
				// A stale callback leaves camoTried alone, since the newer request runs its own
				// download.
				if (r != request)
					return;
				camoTried = true;
				ShowHelmet();
			};
			HelmetCamoDownloader.Instance.DownloadCamo(helmetType, helmetCamo);
			return false;
		}

		Tunings.BundleOptions aero = GetBundle(Tunings.TuningGroups.HelmetAero, helmetAero);
		if (aero != null && aero.tex2D.Count == 0 && !aeroTried)
		{
			if (HelmetAeroDownloader.Instance.IsLoading() && aeroLoading != aero)
				HelmetAeroDownloader.Instance.StopDownload();
			aeroLoading = aero;
			HelmetAeroDownloader.Instance.DownloadComplete += delegate
			{
				aeroLoading = null;
				if (r != request)
					return;
				aeroTried = true;
				ShowHelmet();
			};
			HelmetAeroDownloader.Instance.DownloadAero(helmetType, helmetAero);
			return false;
		}
		return true;
	}

	Tunings.BundleOptions GetBundle(Tunings.TuningGroups group, int tuningType)
	{
		// A zero helmet or tuning type means none. The null bundle then makes TexturesReady skip
		// it and SetupTexture do nothing.
		if (helmetType == 0 || tuningType == 0)
			return null;
		return Tunings.GetTuningBundle(group, helmetType, tuningType);
	}

	void SetupTexture(Tunings.TuningGroups group, int tuningType, int material)
	{
		Tunings.BundleOptions bundle = GetBundle(group, tuningType);
		Tunings.Tuning tuning = Tunings.GetTuning(group, helmetType, tuningType);
		if (bundle == null || tuning == null)
			return;
		// Only the first texture whose name contains the tuning name is applied. It goes to the
		// given material slot of every renderer that has that slot.
		foreach (Texture2D tex in bundle.tex2D)
		{
			if (tex == null || !tex.name.Contains(tuning.name))
				continue;
			foreach (Renderer r in currentHelmet.GetComponentsInChildren<Renderer>())
			{
				if (r.materials.Length > material && r.materials[material] != null)
					r.materials[material].SetTexture("_MainTex", tex);
			}
			break;
		}
	}
}
