/*
 * Shows a weapon model in a menu and fetches what is missing first. One path runs on bundle
 * events: OnDownloaded starts a coroutine that parents the first downloaded object here, caches an
 * inactive copy as the weapon's model, and fires OnLoaded. The other path is SwitchWeapon:
 * SetupWeapon downloads the model through WeaponDownloader if none is cached, then instantiates
 * it, and SetupWeaponCamo makes sure the camo textures are present before ShowWeapon reveals it.
 * FixedUpdate polls both downloaders and shows progress overlays. loadedElement is the shared
 * state: the model instance currently under this transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MenuWeaponLoaded : MonoBehaviour
{
    private const string LOADER_PATH = "Prefabs/GUI/LoaderOffset";

    public delegate void OnLoadedDeligate( int weaponType, GameObject weapon );

    /// <summary>
    /// Invoked after a bundle download has been handled, with the weapon's type and the object now
    /// shown.
    /// </summary>
    public OnLoadedDeligate OnLoaded;
    public LoadingBundle loadingBundle;
    public GameObject loader;
    public GameObject loadedElement;
    public GameObject modelBlock;
    /// <summary>
    /// Active state of modelBlock before OnDownloaded forced it on; the coroutine reads it to
    /// decide whether to hide modelBlock again.
    /// </summary>
    private bool oldmodelblockactivestate = false;

    private MenuLoader m_Loader;
    private MenuLoader m_LoaderWeapon;
    
    /// <summary>
    /// One-shot callback: ShowWeapon invokes it and then clears it, so a subscriber must add it
    /// again for each switch.
    /// </summary>
    public System.Action OnWeaponSwitched;
    /// <summary>
    /// Set by SetupWeapon and read later by ShowWeapon, which may run only after a camo download
    /// completes.
    /// </summary>
    private int currentWeaponType;
    private int currentWeaponCamo;

    /// <summary>
    /// Each call adds the handlers again, so calling it twice makes each event fire twice;
    /// RemoveBundleDelegates and OnDestroy unsubscribe.
    /// </summary>
    public void AddBundleDelegates()
    {
        loadingBundle.OnDownloadedGO += OnDownloaded;
        loadingBundle.OnStartDownload += OnStartDownload;
    }

    public void RemoveBundleDelegates()
    {
        loadingBundle.OnDownloadedGO -= OnDownloaded;
        loadingBundle.OnStartDownload -= OnStartDownload;
    }

    public void OnStartDownload()
    {
        loader.SetActive( true );
    } 

    void OnDestroy()
    {
        loadingBundle.OnDownloadedGO -= OnDownloaded;
        loadingBundle.OnStartDownload -= OnStartDownload;
    }

    /// <summary>
    /// modelBlock is switched on while the coroutine runs. At the end the coroutine hides it again
    /// if it was inactive before.
    /// </summary>
    public void OnDownloaded(List<GameObject> objects)
    {
        if (modelBlock != null)
        {
            oldmodelblockactivestate = modelBlock.activeSelf;
            modelBlock.SetActive(true);
        }
        loader.SetActive(false);
        StartCoroutine(OnDownloadedNumerator(objects));
    }
    private IEnumerator OnDownloadedNumerator( List < GameObject > objects )
    {
	    // Only the first object is used, and an empty list throws here. The suffixes are stripped
	    // so the name matches the weapon lookup and the child names, e.g. "Rifle_1(Clone)" becomes
	    // "Rifle".
	    objects[0].name = objects[0].name.Replace( "(Clone)", string.Empty ).Replace( "_1", string.Empty );

        Weapon weapon = Weapons.GetWeaponViaName( objects[0].name );

        // A direct child with this name means the model is already shown. That child is reused and
        // the new object is destroyed.
        Transform child = transform.FindChild( objects[0].name );

        weapon.bundleOptions.modelDefaultPos = objects[0].transform.localPosition;
        // The same fixed 270 degree Y rotation that SetupWeapon gives its instances.
        weapon.bundleOptions.modelDefaultRot = Quaternion.Euler(0f, 270f, 0f);
        
        
        // Captured before reparenting and then written back as local values, so the object's world
        // position becomes its offset under this transform.
        Vector3 pos = objects[0].transform.position;
        Vector3 scale = objects[0].transform.localScale;

        if ( child == null )
        {
            SniperArena.ResetShader( objects[0] );
            objects[0].transform.parent = transform;
            objects[0].transform.localPosition = pos;
            objects[0].transform.localScale = scale;

            loadedElement = objects[0];

            // The first download also stores an inactive copy as the weapon's model, so
            // SetupWeapon can instantiate it later without downloading again.
            if( weapon.bundleOptions.model == null )
            {
                GameObject newobject = (GameObject)Instantiate( objects[0] );
                yield return newobject;

                weapon.bundleOptions.model = newobject;
                weapon.bundleOptions.model.SetActive( false );
            }
        }
        else             
        {
            child.transform.localPosition = pos;
            child.transform.localScale = scale;
            loadedElement = child.gameObject;
            Destroy( objects[0] );
        }

        if( OnLoaded != null )
            OnLoaded( weapon.type, loadedElement );
        
        if (modelBlock != null)
        {
            if (!oldmodelblockactivestate)
            {
                oldmodelblockactivestate = true;
                modelBlock.SetActive(false);
            }
        }
    }
    
    public bool IsLoading()
    {
        return WeaponDownloader.Instance.IsLoading() ||
               WeaponCamoDownloader.Instance.IsLoading();
    }
    
    public void StopDownload()
    {
        WeaponDownloader.Instance.StopDownload();
        WeaponCamoDownloader.Instance.StopDownload();
    }

    /// <summary>
    /// With no cached model, the current instance is hidden and a completion handler retries after
    /// the download. Otherwise an instance is built or reused and handed on to the camo step.
    /// </summary>
    void SetupWeapon(int newWeapon, int camo_type)
    {
        Weapon weapon = Weapons.GetWeaponViaType(newWeapon);
        if (weapon.bundleOptions.model == null)
        {
            if (loadedElement != null)
            {
                loadedElement.SetActive(false);
            }
            WeaponDownloader.Instance.DownloadComplete += () =>
            {
                // Unity's overloaded == makes a destroyed component compare equal to null, so the
                // handler exits if this menu is gone.
                if (this == null) return;
                ShowLoaderWeapon(false);
                if (weapon.bundleOptions.model != null)
                {
                    // Reset destroys every child so the retry builds a fresh instance.
                    Reset();
                    SetupWeapon(newWeapon, camo_type);

                }
            };
            WeaponDownloader.Instance.DownloadWeapon(newWeapon);
        }
        else
        {
            if (loadedElement == null || loadedElement.name != weapon.name)
            {
                if (loadedElement != null)
                {
                    Destroy(loadedElement);
                }
                loadedElement = Instantiate(weapon.bundleOptions.model) as GameObject;
                loadedElement.name = loadedElement.name.Replace("(Clone)", string.Empty).Replace("___1", string.Empty);
                // Kept inactive until ShowWeapon runs, which may be after a camo download.
                loadedElement.SetActive(false);

                loadedElement.transform.parent = transform;

                loadedElement.transform.localPosition = Vector3.zero;
                loadedElement.transform.localScale = Vector3.one;

                Quaternion ab = Quaternion.Euler(0f, 270f, 0f);
                loadedElement.transform.localRotation = ab;

            }
            currentWeaponCamo = camo_type;
            currentWeaponType = weapon.type;
            SetupWeaponCamo(newWeapon, camo_type);
        }
    }

    /// <summary>
    /// Clears loadedElement and destroys every child of this transform. Unity's Destroy takes
    /// effect at the end of the frame.
    /// </summary>
    public void Reset()
    {
        loadedElement = null;
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
    
    public void SwitchWeapon(int newHelmet, int camo_type)
    {
        SetupWeapon(newHelmet, camo_type);
    }

    /// <summary>
    /// Activates the instance and applies the optional position and size correction components on
    /// this object. It then applies the camo texture when a camo above zero has textures, and
    /// finally fires OnWeaponSwitched.
    /// </summary>
    void ShowWeapon()
    {
        if (loadedElement == null)
            return;

        Weapon weapon = Weapons.GetWeaponViaType(currentWeaponType);

        loadedElement.SetActive(true);

        MenuArmoryPosCorrection corPos = GetComponent<MenuArmoryPosCorrection>();
        if (corPos != null)
            corPos.CorrectPosition(weapon.type, loadedElement);

        MenuArmorySizeCorrection corSize = GetComponent<MenuArmorySizeCorrection>();
        if (corSize != null)
            corSize.CorrectSize(weapon.type, loadedElement);

        if (currentWeaponCamo > 0)
        {
            Tunings.BundleOptions selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, currentWeaponType, currentWeaponCamo);
            if (selectedcamobundle.tex2D.Count > 0)
            {
                SetupTexture(selectedcamobundle, weapon, currentWeaponCamo);
            }
        }
        if (OnWeaponSwitched != null)
        {
            OnWeaponSwitched();
        }
        OnWeaponSwitched = null;
    }

    /// <summary>
    /// A camo of zero or less means no camo, and the weapon is shown directly. A null bundle
    /// returns without showing anything, which leaves the instance hidden. Missing textures trigger
    /// a download, and the method re-enters once the captured bundle has textures.
    /// </summary>
    void SetupWeaponCamo(int newWeapon, int camo_type)
    {
        if (camo_type > 0)
        {
            Tunings.BundleOptions selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, newWeapon, camo_type);
            if (selectedcamobundle == null)
                return;
            
			if( selectedcamobundle.tex2D.Count > 0)
            {
                ShowWeapon();
            }
            else
            {
                WeaponCamoDownloader.Instance.DownloadCamo(newWeapon, camo_type);
                WeaponCamoDownloader.Instance.DownloadComplete += () =>
                {
                    if (this == null) return;
					ShowLoader(false);
					if( selectedcamobundle.tex2D.Count > 0)
                    {
                        SetupWeaponCamo(newWeapon, camo_type);
                    }
                };
            }
        }
        else
        {
            ShowWeapon();
        }
    }

    /// <summary>
    /// Creates the camo progress overlay from the LoaderOffset prefab four levels above
    /// loadedElement, only while an instance exists. Passing false destroys the overlay. Showing it
    /// also hides the model.
    /// </summary>
    private void ShowLoader( bool show )
    {
        if( show == true )
        {
            if( m_Loader == null && loadedElement != null )
            {
                GameObject loader_go = Resources.Load< GameObject > ( "Prefabs/GUI/LoaderOffset");
                GameObject obj = Instantiate( loader_go ) as GameObject;
                m_Loader = obj.GetComponent<MenuLoader>();
                m_Loader.transform.parent = loadedElement.transform.parent.parent.parent.parent;
                m_Loader.transform.localPosition = Vector3.zero;
                m_Loader.transform.localScale = Vector3.one;
                m_Loader.loader.SetActive( true );
            }
        }
        else if ( m_Loader != null )
        {
            Destroy( m_Loader.gameObject );
            m_Loader = null;
        }

        if( loadedElement != null && show == true )
        {
            loadedElement.SetActive(false);
        }
    }

    /// <summary>
    /// Same as ShowLoader but for weapon downloads, with its own field, so both overlays can exist
    /// at once.
    /// </summary>
    private void ShowLoaderWeapon( bool show )
    {
        if( show == true )
        {
            if( m_LoaderWeapon == null && loadedElement != null )
            {
                GameObject loader_go = Resources.Load< GameObject > ( "Prefabs/GUI/LoaderOffset");
                GameObject obj = Instantiate( loader_go ) as GameObject;
                m_LoaderWeapon = obj.GetComponent<MenuLoader>();
                m_LoaderWeapon.transform.parent = loadedElement.transform.parent.parent.parent.parent;
                m_LoaderWeapon.transform.localPosition = Vector3.zero;
                m_LoaderWeapon.transform.localScale = Vector3.one;
                m_LoaderWeapon.loader.SetActive( true );
            }
        }
        else if ( m_LoaderWeapon != null )
        {
            Destroy( m_LoaderWeapon.gameObject );
            m_LoaderWeapon = null;
        }

        if( loadedElement != null && show == true )
        {
            loadedElement.SetActive(false);
        }
    }

    /// <summary>
    /// An existing overlay mirrors its downloader's progress. Without one, an overlay is created
    /// while progress lies in [0.01, 1): for example 0.5 creates one, while 0 or 1.0 does not. The
    /// completion handlers destroy the overlays.
    /// </summary>
    void FixedUpdate()
    {
        if( m_Loader != null )
        {
            m_Loader.progressbar.Value = WeaponCamoDownloader.Instance.Progress;
        }
        else if( WeaponCamoDownloader.Instance.Progress >= 0.01f && 
                 WeaponCamoDownloader.Instance.Progress < 1f )
        {
            ShowLoader( true );
        }

        if( m_LoaderWeapon != null )
        {
            m_LoaderWeapon.progressbar.Value = WeaponDownloader.Instance.Progress;
        }
        else if( WeaponDownloader.Instance.Progress >= 0.01f && 
                 WeaponDownloader.Instance.Progress < 1f )
        {
            ShowLoaderWeapon( true );
        }
    }
    
    /// <summary>
    /// Picks the first texture whose name contains the tuning's name. It is set as _MainTex on
    /// every renderer's material under loadedElement, and Renderer.material gives each renderer its
    /// own material copy. With no match the materials stay unchanged.
    /// </summary>
    void SetupTexture(Tunings.BundleOptions selectedcamobundle, Weapon weapon, int camo_type)
    {
        Texture texture = null;
        Tunings.Tuning tuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo, weapon.type, camo_type);
        foreach (Texture2D tex in selectedcamobundle.tex2D)
        {
            if (tex.name.Contains(tuning.name))
            {
                texture = tex;
                break;
            }
        }
        if (loadedElement != null)
        {
            Renderer[] arrayRender = loadedElement.GetComponentsInChildren<Renderer>();

            foreach (Renderer rendererInstance in arrayRender)
            {
                if (rendererInstance.material != null
                            && texture != null)
                {
                    rendererInstance.material.SetTexture("_MainTex", texture);
                }
            }
        }
    }
}
