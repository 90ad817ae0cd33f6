/*
 * Shows one player's equipped weapon or helmet on a profile screen, with its name, stats and 3D
 * preview, plus a scrollable list of every owned item of that kind. OnEnable subscribes to the
 * server's profile event. When a player is selected, Init either uses the local profile at once or
 * requests the other player's profile; OnPlayerProfileReceived then picks the active item, fills
 * the texts and starts the preview. A single button switches between the equipped view and the
 * owned list by swapping its own OnDown handler on each press. activeEquipment decides which
 * branch each step takes, and OnDisable undoes the subscriptions and stops or discards loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public class ProfileEquipmentsMenu : MonoBehaviour
{
    const int MODULE = 5;

    /// <summary>
    /// The only use shown is as an upper bound on weapon types in GetLocalizedNameWeapon.
    /// </summary>
    string[] weaponNames = { "AS50", "AWM", "Barrett", "Cheytac", "L42Enfield", "M21", "PGM", "PSG1", "SR25", "SVD", "Vyhlop" , "ORSIS","DSR50", "TRAC300", "Vyhlop2", "Barrett2", "PGM2"};

    string[] helmetNames = { "HELMET_NONE", "HELMET_TYPE_1", "HELMET_TYPE_2", "HELMET_TYPE_3", "HELMET_TYPE_4", "HELMET_TYPE_5", "HELMET_TYPE_6" };


    /// <summary>
    /// The item currently shown. OnPlayerProfileReceived or CustomInit sets it, and the loaders and
    /// download callbacks read it, including weapon.type - 1 as the tuning index.
    /// </summary>
    PlayerProfile.Weapon weapon;
    PlayerProfile.Helmet helmet;
    public MenuPreview3dObjects control3Dobjects;
    public enum Equipment { Weapon, Helmet };
    public Equipment activeEquipment;
    public tk2dTextMesh elementName;
    public tk2dTextMesh elementStats;
    public GameObject elementEquiped;
    public LoadingBundle loadingbundle;
    public LoadingBundle loadingweaponcamobundle;
    public MenuWeaponLoaded menuWeaponLoaded;
    public MenuHelmetsLoaded menuHelmetLoaded;
    public GameObject camoblock;
    public GameObject modelblock;
    public GameObject loader;
    public Transform model;
    public Camera cam;
    public GameObject equipGO;
    public GameObject ownedGO;
    public tk2dUIItem button;
    public GameObject loadinggo;
    public GameObject contentgo;
    public GameObject textprefab;
    public tk2dUIScrollableArea scroll;

    /// <summary>
    /// Guards GetItems so a second start while a list build is pending is ignored; OnGetItems and
    /// ButtonEquip clear it.
    /// </summary>
    bool inprocess = false;
    /// <summary>
    /// Refresh compares this against current UTC Unix seconds. On sets it to long.MaxValue, which
    /// makes OnGetItems skip starting Refresh.
    /// </summary>
    long updateTime;

    public tk2dTextMesh ownedText;
    public tk2dTextMesh buttonText;
    NumberFormatInfo numberFormatInfo;
    /// <summary>
    /// The subscription is made before Init, because Init may request a profile whose reply arrives
    /// through this event.
    /// </summary>
    void OnEnable()
    {
        SocketServerLink.Instance.OnPlayerProfileReceived += OnPlayerProfileReceived;

        // A player value of 0 skips loading entirely.
        if (ProfileMenuElement.player != 0 ) Init();

        // The button starts in equipped mode, so its first press opens the owned list.
        button.OnDown += ButtonOwned;
    }

    /// <summary>
    /// While camo textures download, the placeholder block replaces the model block.
    /// </summary>
    void OnStartCamoDownload()
    {
        modelblock.SetActive(false);
        camoblock.SetActive(true);
    }

    /// <summary>
    /// Stores the downloaded textures in the camo tuning bundle at index weapon.type - 1 (type 1
    /// maps to 0). It then applies the matching texture to the first loaded weapon object and
    /// detaches the weapon loader's delegates.
    /// </summary>
    void OnDownloadedCamo(List<Texture2D> objects) 
    {
        camoblock.SetActive(false);
        modelblock.SetActive(true);
        Tunings.BundleOptions devicetuning = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weapon.type - 1);
        devicetuning.tex2D = objects;
        SetupWeaponCamo(loadingbundle.gameobjects[0]);
        menuWeaponLoaded.RemoveBundleDelegates();
    }

    /// <summary>
    /// Hangs the loaded weapon under the loader at a local height of -4.
    /// </summary>
    void OnDownloadedWeapon(List<GameObject> gameobjects)
    {
        gameobjects[0].transform.parent = loader.transform;
        gameobjects[0].transform.localPosition = new Vector3(0, -4f, 0);
    }

    /// <summary>
    /// Runs either from the event or directly from Init for the local user. It unsubscribes at the
    /// end, so later profile broadcasts do not rebuild this view until OnEnable subscribes again.
    /// The button label is set to the owned count because the button starts in equipped mode.
    /// </summary>
    void OnPlayerProfileReceived()
    {
        if (activeEquipment == Equipment.Weapon)
        {
            menuWeaponLoaded.AddBundleDelegates();
            loadingweaponcamobundle.OnDownloadedTex2D += OnDownloadedCamo;
            loadingweaponcamobundle.OnStartDownload += OnStartCamoDownload;
            
                
            // Download callbacks are attached here, before WeaponLoader calls SwitchWeapon, and
            // detached in OnDisable.
            loadingbundle.OnDownloadedGO += OnDownloadedWeapon;
            weapon = GetActiveWeapon();
            WeaponLoader();
            
            buttonText.text = "^Cffb400FF" + Localization.GetTranslationForWord(Localization.GetWord("RIFLES_OWNED")) + " " + "^CffffffFF" + PlayerProfile.weapons.Count.ToString();
        }

        if (activeEquipment == Equipment.Helmet)
        {
            helmet = GetActiveHelmet();
            loadingbundle.OnDownloadedGO += OnDownloadedHelmet;
            HelmetLoader();
            buttonText.text = "^Cffb400FF" + Localization.GetTranslationForWord(Localization.GetWord("HELMETS_OWNED")) + " " + "^CffffffFF" + PlayerProfile.helmets.Count.ToString();
        }

        // Removing the handler inside its own invocation is fine, because the event's invocation
        // list is fixed when it is raised.
        SocketServerLink.Instance.OnPlayerProfileReceived -= OnPlayerProfileReceived;
    }

    /// <summary>
    /// Puts the button back into equipped mode, then shows the given item. Only the argument
    /// matching activeEquipment is used, so callers pass default for the other one.
    /// </summary>
    public void CustomInit(PlayerProfile.Weapon customWeapon, PlayerProfile.Helmet customHelmet)
    {
        ButtonEquip();
        if (activeEquipment == Equipment.Weapon)
        {
            weapon = customWeapon;
            WeaponLoader();
        }

        if (activeEquipment == Equipment.Helmet)
        {
            helmet = customHelmet;
            HelmetLoader();
        }
    }

   /// <summary>
   /// For weapons, both bundles get fresh empty lists, so index 0 in the download callbacks and
   /// OnDisable refers only to objects loaded for this display.
   /// </summary>
   public void Init()
    {
        modelblock.transform.localScale = new Vector3(1, 1, 1);

        if  (activeEquipment == Equipment.Weapon)
        {
            loadingbundle.gameobjects = new List<GameObject>();
            loadingbundle.audioclips = new List<AudioClip>();
            loadingbundle.textures2d = new List<Texture2D>();

            loadingweaponcamobundle.gameobjects = new List<GameObject>();
            loadingweaponcamobundle.audioclips = new List<AudioClip>();
            loadingweaponcamobundle.textures2d = new List<Texture2D>();
        }

        // The local user's data is already in PlayerProfile, so no request is needed; any other
        // player is fetched, and the view fills in when the event fires.
        if ((int)ProfileMenuElement.player == PlayerProfile.user_id)
        {
            OnPlayerProfileReceived();
        }
        else
        {
            SocketServerLink.Instance.GetPlayerProfile((int)ProfileMenuElement.player);
        }
    }

    

    /// <summary>
    /// For weapons, it stops unfinished downloads; if the weapon bundle has finished, its first
    /// loaded object is destroyed instead. For helmets, that object is destroyed only when the
    /// helmet bundle is not loading. Both button handlers are removed, so the handler swap starts
    /// clean on the next enable.
    /// </summary>
    void OnDisable()
    {
        SocketServerLink.Instance.OnPlayerProfileReceived -= OnPlayerProfileReceived;

        if (activeEquipment == Equipment.Weapon)
        {
            menuWeaponLoaded.RemoveBundleDelegates();
            loadingweaponcamobundle.OnDownloadedTex2D -= OnDownloadedCamo;
            loadingweaponcamobundle.OnStartDownload -= OnStartCamoDownload;


            loadingbundle.OnDownloadedGO -= OnDownloadedWeapon;
            if (loadingweaponcamobundle.isLoading())
            {
                loadingweaponcamobundle.StopDownload();
            }
            if (loadingbundle.isLoading())
            {
                loadingbundle.StopDownload();
            }
            else
            {
                if (loadingbundle.gameobjects.Count > 0)
                {
                    Destroy(loadingbundle.gameobjects[0]);
                }
            }
        }

        if (activeEquipment == Equipment.Helmet)
        {

            loadingbundle.OnDownloadedGO -= OnDownloadedHelmet;
            if (!menuHelmetLoaded.loadingBundle.isLoading())
            {
                if (loadingbundle.gameobjects.Count > 0)
                {
                    Destroy(loadingbundle.gameobjects[0]);
                }
            }
        }

        button.OnDown -= ButtonOwned;
        button.OnDown -= MainEquip;
        // Any exception from resetting the two panels is swallowed so disabling still completes.
        try
        {
            equipGO.SetActive(true);
            ownedGO.SetActive(false);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Scans every owned weapon, and the last one flagged active wins. With none active, a fresh
    /// default Weapon is returned.
    /// </summary>
    public PlayerProfile.Weapon GetActiveWeapon()
    {
        PlayerProfile.Weapon weapt = new PlayerProfile.Weapon();
        foreach (PlayerProfile.Weapon a in PlayerProfile.weapons)
        {
            if (a.active == true)
            {
                weapt = a;
            }
        }
        return weapt;
    }

    /// <summary>
    /// Same rule as GetActiveWeapon: the last active helmet wins, otherwise a default Helmet.
    /// </summary>
    public PlayerProfile.Helmet GetActiveHelmet()
    {
        PlayerProfile.Helmet helm = new PlayerProfile.Helmet();
        foreach (PlayerProfile.Helmet a in PlayerProfile.helmets)
        {
            if (a.active == true)
            {
                helm = a;
            }
        }
        return helm;
    }

    /// <summary>
    /// Builds "name Mk.X Mod.Y" from the sum of the part values, five to a Mk level. A sum of 7
    /// gives mod 2 and add 1, then 2, so Mk.2 Mod.2. A sum of 10 gives mod 0, which becomes 5, and
    /// add 2, so Mk.2 Mod.5. A sum of 0 gives Mk.1 Mod.0.
    /// </summary>
    public string GetLocalizedNameHelmet(PlayerProfile.Helmet w)
    {
        int parcent = 0;
        for (int j = 0; j < w.parts.Length; j++)
        {
            if (w.parts[j] != 0)
            {
                parcent += w.parts[j];
            }
        }

        int levelAdd = 0;
        int levelMod = 0;

        if (parcent == 0)
        {
            levelAdd = 1;
            levelMod = 0;
        }
        else
        {
            levelMod = parcent % 5;
            levelAdd = parcent / 5;
            if (levelMod == 0)
            {
                levelMod = 5;
            }
            else
            {
                levelAdd++;
            }
        }
        string helmetName = Helmets.GetHelmetViaType(w.type).DefaultName;
        // Type 0 gets the localized "none" text with no Mk/Mod suffix.
        if (w.type == 0)
        {
            helmetName = Localization.GetTranslationForWord(Localization.GetWord("HELMET_NONE"));
        }

        return helmetName + ((w.type > 0) ? " Mk." + levelAdd + " Mod." + levelMod : string.Empty);
 
    }

    /// <summary>
    /// Same Mk/Mod arithmetic as GetLocalizedNameHelmet, but with no special case for a zero type.
    /// </summary>
    public string GetLocalizedNameWeapon(PlayerProfile.Weapon w)
    {
        int parcent = 0;
        for (int j = 0; j < w.parts.Length; j++)
        {
            if (w.parts[j] != 0)
            {
                parcent += w.parts[j];
            }
        }

        int levelAdd = 0;
        int levelMod = 0;

        if (parcent == 0)
        {
            levelAdd = 1;
            levelMod = 0;
        }
        else
        {
            levelMod = parcent % 5;
            levelAdd = parcent / 5;
            if (levelMod == 0)
            {
                levelMod = 5;
            }
            else
            {
                levelAdd++;
            }
        }
        // A type above the weaponNames count yields an empty name.
        if (w.type <= weaponNames.Length)
        {
            return Weapons.GetWeaponViaType(w.type).DefaultName + " Mk." + levelAdd + " Mod." + levelMod;
        }
        return string.Empty;
    }

    /// <summary>
    /// Fills the name and a single stats line; accuracy is truncated to a whole percent, so 87.9
    /// shows as 87%. Preview element 0 is pointed at the weapon loader before SwitchWeapon loads
    /// the model and camo.
    /// </summary>
    public void WeaponLoader()
    {
        elementName.text = GetLocalizedNameWeapon(weapon);

        elementStats.text = Localization.GetTranslationForWord(Localization.GetWord("BATTLES_WEAPON")) + " " + weapon.battles.ToString() +
            "   " + Localization.GetTranslationForWord(Localization.GetWord("SHOTS_WEAPON_TOTAL")) + " " + weapon.shots.ToString() +
            "   " + Localization.GetTranslationForWord(Localization.GetWord("HEADSHOTS_WEAPON")) + " " + weapon.headshots.ToString() +
            "   " + Localization.GetTranslationForWord(Localization.GetWord("ACCURACY_WEAPON")) + " " + ((int)weapon.Accuracy).ToString() + "%"
            + "   " + Localization.GetTranslationForWord(Localization.GetWord("KILLS_WEAPON")) + " " + weapon.kills.ToString()
            + "   " + Localization.GetTranslationForWord(Localization.GetWord("WIN_WEAPON")) + " " + weapon.wins.ToString() + "   ";


        if (weapon.active)
        {
            elementName.text += "^C67696cFF " + Localization.GetTranslationForWord(Localization.GetWord("EQUIPPED"));
        }

        control3Dobjects.elements[0].obj = menuWeaponLoaded.transform;
        menuWeaponLoaded.SwitchWeapon(weapon.type, weapon.camo_type);
    }

    /// <summary>
    /// Helmet counterpart of WeaponLoader, using preview element 1 and three stats.
    /// </summary>
    public void HelmetLoader()
    {
        elementName.text = GetLocalizedNameHelmet(helmet);

        elementStats.text = Localization.GetTranslationForWord(Localization.GetWord("BATTLES_HELMET")) + " " + helmet.battles.ToString() +
            "   " + Localization.GetTranslationForWord(Localization.GetWord("REFLECT_DAMAGE_HELMET")) + " " + helmet.helmet_hits.ToString() +
            "   " + Localization.GetTranslationForWord(Localization.GetWord("SPECIAL_TIME_HELMET")) + " " + helmet.ir_time.ToString() + "   ";


        if (helmet.active)
        {
            elementName.text += "^C67696cFF " + Localization.GetTranslationForWord(Localization.GetWord("EQUIPPED"));

        }

        control3Dobjects.elements[1].obj = menuHelmetLoaded.transform;
        // Arguments are passed in this order, with camo_type given twice.
        menuHelmetLoaded.helmetcontroller.SwitchHelmet(helmet.type, helmet.camo_type, helmet.aero_type, helmet.camo_type);
    }



    /// <summary>
    /// Clears the helmet controller, puts the bundle's first object into the storage slot for
    /// helmet.type, and switches to it with the current camo and aero values.
    /// </summary>
    void OnDownloadedHelmet(List<GameObject> objects)
    {
        foreach (GameObject t in menuHelmetLoaded.helmetcontroller.HelmetStorage)
        {
            if (t != null)
            {
                if (menuHelmetLoaded.helmetcontroller.currentHelmet == null)
                    break;
            }
        }
        menuHelmetLoaded.helmetcontroller.Reset();
        menuHelmetLoaded.helmetcontroller.HelmetStorage[helmet.type] = loadingbundle.gameobjects[0];
        menuHelmetLoaded.helmetcontroller.SwitchHelmet(helmet.type, helmet.camo_type, helmet.aero_type, helmet.camo_type);
        Destroy(loadingbundle.gameobjects[0]);
    }




    /// <summary>
    /// The camo entry at camo_type - 1 supplies a tuningType, which selects a second camouflage
    /// entry. The first bundle texture whose name contains that entry's name is set as _MainTex on
    /// each direct child of the weapon that has a material.
    /// </summary>
    void SetupWeaponCamo(GameObject weap)
    {
        Texture texture = new Texture();
        Tunings.BundleOptions devicetuning = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weapon.type - 1);
        Tunings.Tuning weapontuning = Tunings.GetCamouflage(weapon.type - 1, Tunings.GetCamouflage(weapon.type - 1, weapon.camo_type - 1).tuningType);
        foreach (Texture2D t in  devicetuning.tex2D)
        {
            if (t.name.Contains(weapontuning.name))
            {
                texture = t;
                break;
            }
        }
        foreach (Transform t in weap.transform)
        {
            if(t.renderer.material != null)
                t.renderer.material.SetTexture("_MainTex", texture);
        }
    }
    /// <summary>
    /// The button handler while the owned list is open; it returns the view to the currently active
    /// item.
    /// </summary>
    void MainEquip()
    {
        if (activeEquipment == Equipment.Weapon)
        {
            CustomInit(GetActiveWeapon(), default(PlayerProfile.Helmet));
        }

        if (activeEquipment == Equipment.Helmet)
        {
            CustomInit(default(PlayerProfile.Weapon),GetActiveHelmet());
        }
    }

    /// <summary>
    /// Swaps the button back so its next press opens the owned list, and clears inprocess so a
    /// later list build is not blocked.
    /// </summary>
    void ButtonEquip()
    {
        button.OnDown += ButtonOwned;
        button.OnDown -= MainEquip;
        StopCoroutine("GetItems");
        inprocess = false;
        equipGO.SetActive(true);
        ownedGO.SetActive(false);  
            if (activeEquipment == Equipment.Weapon)
            {
                buttonText.text = "^Cffb400FF" + Localization.GetTranslationForWord(Localization.GetWord("RIFLES_OWNED")) + " " + "^CffffffFF" + PlayerProfile.weapons.Count.ToString();
            }
            if (activeEquipment == Equipment.Helmet)
            {
                buttonText.text = "^Cffb400FF" + Localization.GetTranslationForWord(Localization.GetWord("HELMETS_OWNED")) + " " + "^CffffffFF" + PlayerProfile.helmets.Count.ToString();
            }
            
    }

    /// <summary>
    /// Swaps the handlers so the next press calls MainEquip. It clears the old rows and starts a
    /// rebuild, and the label now names the equipped view as the next action.
    /// </summary>
    void ButtonOwned()
    {
        button.OnDown -= ButtonOwned;
        button.OnDown += MainEquip;
        equipGO.SetActive(false);
        ownedGO.SetActive(true);
        Reset();
        On();
        buttonText.text = "^Cffb400FF" + Localization.GetTranslationForWord(Localization.GetWord("EQUIPPED"));
    }

    public void On()
    {
        // Starting the coroutine before updateTime is set is safe, because GetItems waits before
        // OnGetItems reads it.
        StartCoroutine(GetItems());
        updateTime = long.MaxValue;
    }

    /// <summary>
    /// Children are collected first and destroyed afterwards, so the transform enumeration never
    /// runs while rows are being removed.
    /// </summary>
    public void Reset()
    {
        List<GameObject> gameObjects = new List<GameObject>();
        foreach (Transform child in scroll.contentContainer.transform)
        {
            gameObjects.Add(child.gameObject);
        }
        gameObjects.ForEach(child => Destroy(child));
        loadinggo.SetActive(true);
        contentgo.SetActive(false);
    }

    /// <summary>
    /// Shows the loading panel for 0.25 seconds before building rows. When inprocess is already
    /// set, it ends without doing anything.
    /// </summary>
    IEnumerator GetItems()
    {
        if (!inprocess)
        {
            inprocess = true;
            loadinggo.SetActive(true);
            contentgo.SetActive(false);
            yield return new WaitForSeconds(0.25f);
            OnGetItems();
        }
    }

    /// <summary>
    /// Builds one row per owned item, each placed 113.4 units below the previous one; the row at
    /// count 2 sits at y = -226.8. Each row gets the item and this menu through Init.
    /// </summary>
    void OnGetItems()
    {
        int count = 0;

        // An invariant-culture clone with a space group separator and no decimals, so 12345 kills
        // prints as "12 345".
        numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormatInfo.NumberGroupSeparator = " ";
        numberFormatInfo.NumberDecimalDigits = 0;

        if (activeEquipment == Equipment.Weapon)
        {
            foreach (PlayerProfile.Weapon w in PlayerProfile.weapons	)
            {
                GameObject go = Instantiate(textprefab) as GameObject;
                go.transform.parent = scroll.contentContainer.transform;
                go.transform.localPosition = new Vector3(0, count * 113.4f * -1, 0);
                ProfileEquipmentElement pee = go.GetComponent<ProfileEquipmentElement>();
                pee.textMesh1.text = GetLocalizedNameWeapon(w);
                pee.textMesh2.text = " " + "^C67696cFF" + w.kills.ToString("n", numberFormatInfo) + " " + Localization.GetTranslationForWord(Localization.GetWord("KILLS_WEAPON"));
                 if (w.active)
                 {
                     pee.textMesh2.text += "^C67696cFF " + Localization.GetTranslationForWord(Localization.GetWord("EQUIPPED"));
                 }
                pee.Init(w, default(PlayerProfile.Helmet), GetComponent<ProfileEquipmentsMenu>());
                count++;
            }
            ownedText.text = Localization.GetTranslationForWord(Localization.GetWord("RIFLES_OWNED")) + " " + PlayerProfile.weapons.Count;
        }

        if (activeEquipment == Equipment.Helmet)
        {
            foreach (PlayerProfile.Helmet w in PlayerProfile.helmets)
            {
                GameObject go = Instantiate(textprefab) as GameObject;
                go.transform.parent = scroll.contentContainer.transform;
                go.transform.localPosition = new Vector3(0, count * 113.4f * -1, 0);
                ProfileEquipmentElement pee = go.GetComponent<ProfileEquipmentElement>();
                pee.textMesh1.text = GetLocalizedNameHelmet(w);
                if (w.active)
                {
                    // Helmet rows append to whatever text the prefab already holds rather than
                    // replacing it.
                    pee.textMesh2.text += "^C67696cFF " + Localization.GetTranslationForWord(Localization.GetWord("EQUIPPED"));
                }
                pee.Init(default(PlayerProfile.Weapon), w, GetComponent<ProfileEquipmentsMenu>());
                count++;
         
            }
            ownedText.text = " " + Localization.GetTranslationForWord(Localization.GetWord("HELMETS_OWNED")) + " " + PlayerProfile.helmets.Count;
        }

        loadinggo.SetActive(false);
        contentgo.SetActive(true);
        if (count > 0)
        {
            // Content length is the measured length plus 2.5 row steps (283.5). The scroll
            // position and container are then reset.
            scroll.ContentLength = scroll.MeasureContentLength() + 113.4f * 2.5f;
            scroll.Value = 1.0f;
            scroll.contentContainer.transform.localPosition = new Vector3(0, 0, 30);
        }
        if (updateTime != long.MaxValue)
        {
            StartCoroutine("Refresh");
        }

        inprocess = false;
    }

    /// <summary>
    /// Checks once a second and keeps rescheduling itself until UTC seconds reach updateTime, then
    /// clears and rebuilds the list.
    /// </summary>
    IEnumerator Refresh()
    {
        yield return new WaitForSeconds(1f);
        if (Util.GetUTCUnixTimeSecsLikeInt() < updateTime)
        {
            StartCoroutine("Refresh");
        }
        else
        {
            Reset();
            On();
        } 
    }
}
