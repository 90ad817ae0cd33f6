/*
 * Drives the weapon-handling screen of the menu. OnEnable reads the active weapon, its camo
 * bundle, its camo and its installed handling tuning. It then pushes the weapon's stats, scrolls
 * the bottom navigator to the installed handling and sets each element's lock overlay. Picking a
 * bottom element runs OnBottomItemSelect, which looks up that handling tuning and refreshes the
 * title, the info labels and the action button; it also previews the resulting stats through
 * CalculateStats and SetStats. When the visible model no longer matches the weapon, Update slides
 * the model out and back in, and the camo callbacks re-texture the model through SetupCamo.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuWeaponService : MonoBehaviour {

    /// <summary>
    /// Multiplied by Time.deltaTime to form SmoothDamp's smoothTime in Update, so a larger value
    /// gives a slower slide; at 60 fps, 3 gives about 0.05 s.
    /// </summary>
    public float switchSpeed = 3f;
    
    /// <summary>
    /// Most logic here runs only when this equals SniperArena.Items.weapon.
    /// </summary>
    public SniperArena.Items item;
    public MenuWeaponServiceButtons buttons;
    public tk2dTextMesh namecamo;
    public MenuUpgradeStats stats;
    public LoadingBundle weaponLoadingBundle;
    public LoadingBundle camoweaponLoadingBundle;
    public BottomScroll bottomNavigator;
    public GameObject             loader;
    public MenuWeaponLights lights;
    /// <summary>
    /// Parent of the weapon models; Update moves it along local x and shows only the child whose
    /// name matches the current weapon.
    /// </summary>
    public Transform model;
    public Menu3DElementInputRotate inputRotate;
    public MenuWeaponLoaded menuWeaponLoaded;
    /// <summary>
    /// modelBlock and camoBlock are swapped while a camo download is in progress and swapped back
    /// when it finishes.
    /// </summary>
    public GameObject modelBlock;
    public GameObject camoBlock;
    /// <summary>
    /// Holds the stat labels that SetupInfoBlock builds; they are destroyed and rebuilt on each
    /// selection.
    /// </summary>
    public Transform infoBlock;
    public GameObject paintStatPrefab;

    [HideInInspector]
    public AnimStatus animStatus = AnimStatus.idle;
    
    private MenuWeaponServiceBtn        selectedelement;
    /// <summary>
    /// Camo of the active weapon; SetupCamo finds its texture by checking whether the texture name
    /// contains this camo's name.
    /// </summary>
    private Tunings.Tuning          selectedcamo;
    /// <summary>
    /// Its tex2D list is replaced with freshly downloaded textures in OnDownloadedCamo.
    /// </summary>
    private Tunings.BundleOptions   selectedcamobundle;
    /// <summary>
    /// Handling tuning being previewed. It starts as the installed one and changes with each bottom
    /// selection; GetCurrentHandle returns it.
    /// </summary>
    private Tunings.Tuning          selectedHandle;
    private Weapon activeWeapon;
    /// <summary>
    /// Kept so OnDownloadError can replay the last selection.
    /// </summary>
    private Transform lastselectedtransform;
    
    /// <summary>
    /// A one-element array, so SmoothDamp's ref velocity lasts across frames and carries over
    /// between the hiding and showing phases.
    /// </summary>
    private float[] velo = new float[1];
    
    

    public Weapon GetCurrentWeapon() {
        return this.activeWeapon;
    }

    public Tunings.Tuning GetCurrentHandle() {
        return this.selectedHandle;
    }

    /// <summary>
    /// Relies on OnEnable having already set activeWeapon, since Unity calls OnEnable before Start.
    /// </summary>
    void Start() {
        // The handler is attached before Init and GoToElement, so any pose change they raise
        // reaches OnBottomItemSelect.
        this.bottomNavigator.OnPoseChange += new BottomScroll.OnPoseChangeDelegate( this.OnBottomItemSelect);
        this.bottomNavigator.Init();
        if (this.item == SniperArena.Items.weapon) {
            // Element indices skip handling 0. Handling 3 maps to element 2, and both 0 and 1 map
            // to element 0.
            if (this.activeWeapon.handling_type != 0) this.bottomNavigator.GoToElement(this.activeWeapon.handling_type - 1); //index 0 skip
            else this.bottomNavigator.GoToElement(0);
        }

        // The installed stats are pushed with applyPermament set, which makes them the baseline
        // that later previews are compared against.
        if (this.item == SniperArena.Items.weapon) SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, true, false);
        // Only the weapon bundle's error triggers the retry; the camo bundle has no error handler
        // here.
        this.weaponLoadingBundle.OnDownloadError += new LoadingBundle.OnDownloadDgt(this.OnDownloadError);
    }

    /// <summary>
    /// Clears Unity's asset-bundle cache and then replays the last selection as a retry. If nothing
    /// was selected yet, the null guard in OnBottomItemSelect makes the replay do nothing.
    /// </summary>
    private void OnDownloadError() {
        Caching.CleanCache();
        this.OnBottomItemSelect(this.lastselectedtransform);
    }

    void OnEnable() {
        // Runs on every enable. activeWeapon, the camo data and selectedHandle must be set before
        // the stats, the scroll and LockBottomButtons use them.
        this.menuWeaponLoaded.AddBundleDelegates();
        this.bottomNavigator.UnLockScroll();
        if (this.item == SniperArena.Items.weapon) {
            this.activeWeapon       = Weapons.GetActiveWeapon();
            this.selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, this.activeWeapon.type);
            this.selectedcamo       = Tunings.GetCamouflage(this.activeWeapon.type, this.activeWeapon.camo_type);
            this.selectedHandle     = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, this.activeWeapon.type, this.activeWeapon.handling_type);
            
            if (this.item == SniperArena.Items.weapon) SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, true, false);
            if (this.item == SniperArena.Items.weapon) {
                if (this.activeWeapon.handling_type != 0) this.bottomNavigator.GoToElement(this.activeWeapon.handling_type - 1); //index 0 skip
                else this.bottomNavigator.GoToElement(0);
            }
            // Asks the loaded-weapon component to show this weapon type with its camo_type.
            this.menuWeaponLoaded.SwitchWeapon(this.activeWeapon.type, this.activeWeapon.camo_type);
            LockBottomButtons();

            
            // Only when a handling is installed: the localized text is used as a format string
            // with the remaining uses filled in.
            if (this.activeWeapon.handling_type != 0) this.buttons.SetButtonText(this.buttons.installed, string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), this.activeWeapon.handling_leftuses));
        }
    }

    /// <summary>
    /// For each navigator element, finds its first child named "Icon" and switches that icon's
    /// first child on when the element's handling tuning has unmet requirements and no server
    /// reward, and off otherwise. If the tuning lookup returns null, the element is left as it was.
    /// Needs activeWeapon to be set.
    /// </summary>
    public void LockBottomButtons()
    {
        foreach (Transform child in this.bottomNavigator.elements)
        {
            int handletype = child.GetComponent<MenuWeaponServiceBtn>().handletype;
            
            foreach (Transform subchild in child)
            {
                if (subchild.name == "Icon")
                {
                    Tunings.Tuning houngingTuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, this.activeWeapon.type, handletype);
                    
                    if (houngingTuning != null) {
                        if (!houngingTuning.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.WeaponHandling, houngingTuning.tuningType) == 0)
                        {
                            subchild.GetChild(0).gameObject.SetActive(true);
                        }
                        else
                        {
                            subchild.GetChild(0).gameObject.SetActive(false);
                        }
                    }

                    // Only the first "Icon" child of each element is handled.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks the global SniperArena.currentItem rather than this.item before detaching the
    /// handlers and stopping any downloads still running.
    /// </summary>
    void OnDisable() {
        this.menuWeaponLoaded.RemoveBundleDelegates();

        if (SniperArena.currentItem == SniperArena.Items.weapon) {
            menuWeaponLoaded.OnLoaded -= OnDownloadedWeapon;
            camoweaponLoadingBundle.OnDownloadedTex2D -= OnDownloadedCamo;
            camoweaponLoadingBundle.OnStartDownload -= OnStartCamoDownload;
            
            // Stopping downloads keeps their callbacks from arriving while the screen is hidden.
            if (weaponLoadingBundle.isLoading())
                weaponLoadingBundle.StopDownload();
            if (camoweaponLoadingBundle.isLoading())
                camoweaponLoadingBundle.StopDownload();
        }
    }

    /// <summary>
    /// With an empty texture list the loaded model keeps its default material; textures that are
    /// already present are applied at once.
    /// </summary>
    private void OnDownloadedWeapon(int weaponType, GameObject weapon)
    {
        if (selectedcamobundle.tex2D.Count != 0) 
            SetupCamo(weapon);
    }

    private void OnStartCamoDownload()
    {
        modelBlock.SetActive(false);
        camoBlock.SetActive(true);
    }
    
    /// <summary>
    /// Stores the textures on the bundle so later weapon loads can reuse them. It then re-textures
    /// only the model child whose name equals activeWeapon.name exactly.
    /// </summary>
    private void OnDownloadedCamo(List<Texture2D> objects)
    {
        camoBlock.SetActive(false);
        modelBlock.SetActive(true);
        selectedcamobundle.tex2D = objects;
        
        foreach (Transform child in this.model)
        {
            if (child.name == activeWeapon.name)
            {
                SetupCamo(child.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Uses the first texture whose name contains the camo's name and sets it as _MainTex on every
    /// direct child's material; deeper descendants are not touched. If no texture matches, nothing
    /// changes. Reading renderer.material gives each renderer its own material instance.
    /// </summary>
    private void SetupCamo(GameObject weapon)
    {
        foreach (Texture2D tex in selectedcamobundle.tex2D) 
        {
            if (tex.name.Contains(selectedcamo.name)) 
            {
                foreach (Transform child in weapon.transform) 
                {
                    if (child.renderer.material != null)
                        child.renderer.material.SetTexture("_MainTex", tex);
                }

                break;
            }
        }
    }
    
    //
    // WEAPON
    //
    private void OnBottomItemSelect(Transform t) {
        
        // Selection handler for the bottom navigator. It returns early on a null transform, a
        // missing button component, no active weapon or an unknown handling tuning.
        if (t == null)
            return;
        
        // Stored before the later checks, so a retry replays this selection even if a lookup below
        // fails.
        this.lastselectedtransform = t;
        if (this.loader != null) this.loader.SetActive(false);
        if (this.item == SniperArena.Items.weapon) {
            this.lights.SetLightsOne();
            this.selectedelement = t.GetComponent<MenuWeaponServiceBtn>();
            if(selectedelement == null || activeWeapon == null){
                return;
            }
            
            this.selectedHandle = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, this.activeWeapon.type, this.selectedelement.handletype);

            if (this.selectedHandle == null) {
                return;
            }
            
            // A positive server reward replaces max_uses in the title. With reward 5 the title
            // shows 5; with reward 0 and max_uses 20 it shows 20.
            int reward = ServerData.GetTuningReward(this.selectedHandle.tuningGroup, this.selectedHandle.tuningType);
            this.namecamo.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_TUNING_" + this.selectedelement.handletype)) + " " + string.Format(Localization.GetTranslationForWord(Localization.GetWord("CAMO_FOR_BATTLES")), reward > 0 ? reward : this.selectedHandle.max_uses);
            // Unity's Destroy is deferred to the end of the frame, so the old labels still exist
            // while the new ones are built. The new layout does not depend on them.
            ClearInfoBlock();
            SetupInfoBlock(this.selectedHandle);
            
            // Uses the same locked test as LockBottomButtons. Tunings with a nonzero
            // tuning_required show the requiredTuning button; the rest show required.
            if (!this.selectedHandle.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.WeaponHandling, this.selectedHandle.tuningType) == 0) {
                if (this.selectedHandle.tuning_required != 0) buttons.ShowButton(buttons.requiredTuning, null);
                else buttons.ShowButton(buttons.required, null);
                
            } else {
                
                // A handling that is available but not installed shows the upgrade button,
                // labelled "FREE" when a server reward exists.
                if (activeWeapon.handling_type != selectedHandle.tuningType) buttons.ShowButton(buttons.upgrade, ServerData.GetTuningReward(Tunings.TuningGroups.WeaponHandling, this.selectedHandle.tuningType) == 0 ? null : "FREE");
                else {
                    
                    // max_uses above 10000 is shown as the no-limit text instead of a count of
                    // battles left.
                    string str = this.selectedHandle.max_uses > 10000 ? Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES")) : string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), this.activeWeapon.handling_leftuses);
                    buttons.ShowButton(buttons.installed, str);
                }
            }

            // Only the first active child of model is checked, with "(Clone)" stripped from its
            // name. If its name lacks the weapon name, or no child is active, the hide-and-show
            // slide starts.
            string modelname = this.GetCurrentWeapon().name;
            bool modelFromAnotherCat = true;
            foreach (Transform child in this.model)
            {
                if (child.gameObject.activeSelf) 
                {
                    if (child.name.Replace("(Clone)", string.Empty).Contains(modelname)) modelFromAnotherCat = false;
                    break;
                }
            }
            
            if (modelFromAnotherCat) animStatus = AnimStatus.hiding;
            
            
            // Recalculates the attributes before CalculateStats reads them.
            activeWeapon.RecaculateAttributes();
            CalculateStats();
        }
    }

    /// <summary>
    /// When the previewed handling is installed, shows the weapon's real attributes as the
    /// permanent baseline. Otherwise it builds a preview from attributesWithoutHandling plus the
    /// previewed tuning, and passes it without applyPermament so the baseline stays the same.
    /// </summary>
    private void CalculateStats()
    {
        if (this.item == SniperArena.Items.weapon) {

            if (this.activeWeapon.handling_type == this.selectedHandle.tuningType)
            {
                SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, true, false);
            } else {
                WeaponAttributes attributes = new WeaponAttributes();
                attributes = activeWeapon.attributesWithoutHandling;
                // With a percent flag the stat grows by stat × value / 100; otherwise value is
                // added. Damage 80 with handle damage 10 becomes 88 as a percent, or 90 as a flat
                // value.
                attributes.damage = attributes.damage + ((this.selectedHandle.damagePercent) ? attributes.damage * this.selectedHandle.damage / 100 : this.selectedHandle.damage);
                attributes.speed = attributes.speed + ((this.selectedHandle.speedPercent) ? attributes.speed * this.selectedHandle.speed / 100 : this.selectedHandle.speed);
                attributes.zoom = attributes.zoom + ((this.selectedHandle.zoomPercent) ? attributes.zoom * this.selectedHandle.zoom / 100 : this.selectedHandle.zoom);
                attributes.stability = attributes.stability + ((this.selectedHandle.stabilityPercent) ? attributes.stability * this.selectedHandle.stability / 100 : this.selectedHandle.stability);
                attributes.amount = attributes.amount + ((this.selectedHandle.amountPercent) ? attributes.amount * this.selectedHandle.amount / 100 : this.selectedHandle.amount);

                // Applied after the per-stat step. With maxParamPercent 5, a damage of 88 becomes
                // 92.4, fireSpeed and reloadSpeed shrink by 5%, and bulletSpeed grows by 5%. Those
                // last three are not passed to SetStats.
                if (this.selectedHandle.maxParamPercent > 0)
                {
                    attributes.damage = attributes.damage * (1 + this.selectedHandle.maxParamPercent / 100d);
                    attributes.speed = attributes.speed * (1 + this.selectedHandle.maxParamPercent / 100d);
                    attributes.stability = attributes.stability * (1 + this.selectedHandle.maxParamPercent / 100d);
                    attributes.zoom = attributes.zoom * (1 + this.selectedHandle.maxParamPercent / 100d);
                    attributes.amount = attributes.amount * (1 + this.selectedHandle.maxParamPercent / 100d);
                    
                    attributes.fireSpeed = attributes.fireSpeed * (1 - this.selectedHandle.maxParamPercent / 100d);
                    attributes.reloadSpeed = attributes.reloadSpeed * (1 - this.selectedHandle.maxParamPercent / 100d);
                    attributes.bulletSpeed = attributes.bulletSpeed * (1 + this.selectedHandle.maxParamPercent / 100d);
                }

                // Passes the installed handling_type, so the headshot value shown comes from the
                // installed tuning, not the previewed one.
                SetStats(attributes.damage, attributes.speed, attributes.zoom, attributes.stability, attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, false, false);
            }
        }
    }

    /// <summary>
    /// Recalculates through Weapons and pushes the result with applyEasy, which sets each stat
    /// component's apply flag instead of making the values permanent.
    /// </summary>
    public void ApplyStats() {
        if (this.item == SniperArena.Items.weapon) {

            Weapons.RecaculateAttributes(GetCurrentWeapon());
            SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, false, true);
        }
    }

    private void ClearInfoBlock()
    {
        foreach (Transform child in this.infoBlock)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Lays out one label for each nonzero field of the tuning, left to right in a fixed order.
    /// Each label moves posX on by icon width + spacing + text width + indent. A positive value
    /// gets a "+" and one colour prefix, and a negative value gets another colour prefix.
    /// </summary>
    private void SetupInfoBlock(Tunings.Tuning camo)
    {
        var indent = 35f;
        var spacing = 40.54193f;

        var posX = 0f;

        if (camo.headshotDamagePercent != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            // The headshot label hides its icon, but the icon's bounds still count toward posX
            // below.
            paintStat.icon.gameObject.SetActive(false);
            var signPercent  = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_HEADSHOT_BOOST")) + " " + signPercent + camo.headshotDamagePercent + "%";
            // maxChars is set to the text length so the mesh can hold the whole string. Commit
            // rebuilds the mesh before its bounds are measured.
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.amount != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("IconAmount");
            var signPercent  = camo.amount > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_AMOUNT")) + " " + signPercent + camo.amount + (camo.amountPercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.rankpoints != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("rankpoints_icon2");
            paintStat.icon.color = new Color(1f, 0.7019f, 0f, 1f);
            var signPercent  = camo.rankpoints > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("RANKPOINTS_LABEL")) + " " + signPercent + camo.rankpoints + (camo.rankpointsPercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.experience != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("xp_icon");
            paintStat.icon.color = new Color(1f, 0.7019f, 0f, 1f);
            var signPercent  = camo.experience > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("XP_LABEL")) + " " + signPercent + camo.experience + (camo.experiencePercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.dollars != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("MenuCash");
            var signPercent  = camo.dollars > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("DOLLARS")) + " " + signPercent + camo.dollars + (camo.dollarsPercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.stamina != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            // Stamina never gets a "%", while the battery and headshot labels always do.
            paintStat.icon.SetSprite("staminaicon");
            paintStat.icon.color = new Color(1f, 0.7019f, 0f, 1f);
            var signPercent  = camo.stamina > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("MENU_STAMINA_LABEL")) + " " + signPercent + camo.stamina;
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.battery != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("battery");
            var signPercent  = camo.battery > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("HELMET_PARTS_SPECIAL")) + " " + signPercent + camo.battery + "%";
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.crystals != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("MenuDiamond");
            var signPercent  = camo.crystals > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("CRYSTALS")) + " " + signPercent + camo.crystals + (camo.crystalsPercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.damage != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("IconSpread");
            var signPercent  = camo.damage > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_DAMAGE")) + " " + signPercent + camo.damage + (camo.damagePercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.speed != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("IconSpeed");
            var signPercent  = camo.speed > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_SPEED")) + " " + signPercent + camo.speed + (camo.speedPercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.zoom != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("IconZoom");
            var signPercent  = camo.zoom > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_ZOOM")) + " " + signPercent + camo.zoom + (camo.zoomPercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        if (camo.stability != 0)
        {
            var tmp = Instantiate(paintStatPrefab) as GameObject;
            tmp.transform.parent = this.infoBlock.transform;
            tmp.transform.localPosition = new Vector3(posX, 0f, 0f);
            var paintStat = tmp.GetComponent<MenuPaintStat>();
            paintStat.icon.SetSprite("IconStability");
            var signPercent  = camo.stability > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            paintStat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_STABILITY")) + " " + signPercent + camo.stability + (camo.stabilityPercent ? "%" : string.Empty);
            paintStat.textMesh.maxChars = paintStat.textMesh.text.Length;
            paintStat.textMesh.Commit();
            posX += paintStat.icon.GetBounds().size.x + spacing + paintStat.textMesh.GetEstimatedMeshBoundsForString(paintStat.textMesh.text).size.x + indent;
        }
        
        // Centres the row on x = 33 - posX / 2. A row 400 wide ends up at -167.
        this.infoBlock.localPosition = new Vector3((posX / 2) * -1 + 33f, this.infoBlock.localPosition.y, this.infoBlock.localPosition.z);
    }

    // ANIM 
    void Update() {
        // Called on every frame.
        GA.LogScreen("Weapon Handling");
        
        
        if (animStatus == AnimStatus.hiding)
        {
            // SmoothDamp only approaches 150 and never quite reaches it, so the threshold of 149
            // ends the hiding phase.
            this.model.localPosition = new Vector3(Mathf.SmoothDamp(this.model.localPosition.x, 150f, ref velo[0], switchSpeed * Time.deltaTime), this.model.localPosition.y, this.model.localPosition.z);
            
            if (this.model.localPosition.x >= 149f )
            {
                // Moves the model to the far side at -150. It then activates only the children
                // whose stripped name contains the current weapon name, and the model slides back
                // in from there.
                this.model.localPosition = new Vector3(-150f, this.model.localPosition.y, this.model.localPosition.z);
                if(this.item == SniperArena.Items.weapon) {
                    string modelname = this.GetCurrentWeapon().name;
                    
                    foreach (Transform child in this.model)
                    {
                        if (!child.name.Replace("(Clone)", string.Empty).Contains(modelname))
                        {
                            child.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.gameObject.SetActive(true);
                        }
                    }
                }
                
                animStatus = AnimStatus.showing;
            }
        }
        
        // This is not an else, so the showing phase starts in the same frame the hiding phase
        // ends.
        if (animStatus == AnimStatus.showing)
        {
            this.model.localPosition = new Vector3(Mathf.SmoothDamp(this.model.localPosition.x, 0f, ref velo[0], switchSpeed * Time.deltaTime), this.model.localPosition.y, this.model.localPosition.z);
            
            // The model snaps to 0 once it reaches -1.
            if (this.model.localPosition.x >= -1 )
            {
                this.model.localPosition = new Vector3(0f, this.model.localPosition.y, this.model.localPosition.z);
                animStatus = AnimStatus.idle;  
            }
        }
    }

    // STATS
    private void SetStats(double damage, double speed, double zoom, double stability, double amount, int weapon_type, int headshoot, bool applyPermament, bool applyEasy) {
        // Writes the current value of each of the five MenuUpgradeStat components. applyPermament
        // calls ApplyChangesPermanent on each one, and applyEasy only ever sets apply to true. The
        // headshoot argument is a handling type: its tuning's headshotDamagePercent goes to the
        // damage stat, or 0 when the lookup is null.
        this.stats.damage.GetComponent<MenuUpgradeStat>().current = (float)damage;
        if (applyPermament) this.stats.damage.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) this.stats.damage.GetComponent<MenuUpgradeStat>().apply = applyEasy;
        var tuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, weapon_type, headshoot);
        if(tuning != null)
            this.stats.damage.GetComponent<MenuUpgradeStat>().headshot = tuning.headshotDamagePercent;
        else
            this.stats.damage.GetComponent<MenuUpgradeStat>().headshot = 0;

        this.stats.speed.GetComponent<MenuUpgradeStat>().current = (float)speed;
        if (applyPermament) this.stats.speed.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) this.stats.speed .GetComponent<MenuUpgradeStat>().apply = applyEasy;

        this.stats.zoom.GetComponent<MenuUpgradeStat>().current = (float)zoom;
        if (applyPermament) this.stats.zoom.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) this.stats.zoom.GetComponent<MenuUpgradeStat>().apply = applyEasy;

        this.stats.stability.GetComponent<MenuUpgradeStat>().current = (float)stability;
        if (applyPermament) this.stats.stability.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) this.stats.stability.GetComponent<MenuUpgradeStat>().apply = applyEasy;

        this.stats.amount.GetComponent<MenuUpgradeStat>().current = (float)amount;
        if (applyPermament) this.stats.amount.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) this.stats.amount.GetComponent<MenuUpgradeStat>().apply = applyEasy;
    }

    /// <summary>
    /// Update moves through these in order: idle, then hiding, then showing, then idle.
    /// </summary>
    public enum AnimStatus
    {
        idle,
        hiding,
        showing
    }
}
