/*
 * Drives the helmet camouflage menu. When the menu is enabled, it loads the active helmet, moves
 * the bottom navigator to the installed camo, shows that helmet model and fills the five stat bars
 * from the helmet's attributes. Picking a navigator element looks up that camo's tuning and
 * updates the name label and the row of bonus entries in infoBlock. It also chooses one action
 * button, swaps the model to preview the camo and recomputes preview stats. activeHelmet and
 * selectedcamo are the shared state, and OnEnable sets activeHelmet before any selection reads it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Overrides LockBottomButtons and ApplyStats of MenuCamouflages.
/// </summary>
public class MenuHelmetCamouflages : MenuCamouflages {
    public enum AnimStatus { idle, hiding, showing }

    public tk2dTextMesh namecamo;
    public MenuUpgradeStats stats;
    public GameObject loader;
    public MenuWeaponLights lights;
    public Transform model;
    public Menu3DElementInputRotate inputRotate;
    public MenuHelmetsLoaded menuHelmetLoaded;
    public GameObject modelBlock;
    public GameObject camoBlock;
    public float switchSpeed = 3;
    public Transform infoBlock;
    public GameObject paintStatPrefab;

    /// <summary>
    /// OnEnable sets this to hiding when the helmet model already shown does not match the active
    /// helmet.
    /// </summary>
    public AnimStatus animStatus;

    /// <summary>
    /// Bundle options for the active helmet's installed camo, refreshed on every OnEnable.
    /// </summary>
    Tunings.BundleOptions selectedcamobundle;

    float[] velo = new float[1];
    /// <summary>
    /// The last element passed to OnBottomItemSelect, kept so OnDownloadError can repeat that
    /// selection.
    /// </summary>
    Transform lastselectedtransform;

    /// <summary>
    /// Unity calls Start once, after the first OnEnable, so the navigator handler is subscribed
    /// only once. The GoToCamoElement and SetStats calls repeat what OnEnable already did. A
    /// camo_type of 0 sends the navigator to element 1 rather than element 0.
    /// </summary>
    void Start() {
        bottomNavigator.OnPoseChange += OnBottomItemSelect;
        if (activeHelmet.camo_type != 0)
            bottomNavigator.GoToCamoElement(activeHelmet.camo_type);
        else
            bottomNavigator.GoToCamoElement(1);

        // applyPermament true commits each value on its stat widget.
        SetStats(activeHelmet.attributes.armor, activeHelmet.attributes.seekpower, activeHelmet.attributes.camouflage, activeHelmet.attributes.battery, activeHelmet.attributes.frequency, true, false);
    }

    void OnDownloaded(List<GameObject> objects) {
    }

    /// <summary>
    /// Caching.CleanCache clears Unity's asset bundle cache, and the last selection is then
    /// replayed, so the helmet switch and its download are requested again.
    /// </summary>
    void OnDownloadError() {
        Caching.CleanCache();
        OnBottomItemSelect(lastselectedtransform);
    }

    /// <summary>
    /// Runs each time the menu is shown, before any selection from the navigator.
    /// </summary>
    void OnEnable() {
        // Init and UnLockScroll reset the navigator before it is moved to a camo element below.
        bottomNavigator.Init();
        bottomNavigator.UnLockScroll();

        // activeHelmet is refreshed here so the later steps and every selection use the helmet
        // that is active now.
        activeHelmet = Helmets.GetActiveHelmet();
        selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.HelmetCamo, activeHelmet.type, activeHelmet.camo_type);
        // selectedcamo is set only when null, so a camo picked during an earlier visit stays
        // selected on the next one.
        if (selectedcamo == null)
            selectedcamo = Tunings.GetTuning(Tunings.TuningGroups.HelmetCamo, activeHelmet.type, activeHelmet.camo_type);

        SetStats(activeHelmet.attributes.armor, activeHelmet.attributes.seekpower, activeHelmet.attributes.camouflage, activeHelmet.attributes.battery, activeHelmet.attributes.frequency, true, false);

        // Shows the active helmet at its upgrade level and aero type with its installed camo,
        // before any preview.
        menuHelmetLoaded.helmetcontroller.SwitchHelmet(activeHelmet.type, Helmets.GetUpgradeLevel(activeHelmet), activeHelmet.aero_type, activeHelmet.camo_type);

        if (activeHelmet.camo_type != 0)
            bottomNavigator.GoToCamoElement(activeHelmet.camo_type);
        else
            bottomNavigator.GoToCamoElement(1);

        // With a camo installed, the installed button shows the localized format string filled
        // with the remaining battle count.
        if (activeHelmet.camo_type != 0) {
            buttons.SetButtonText(buttons.installed, string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), activeHelmet.camo_leftuses));
        }

        // needAnimate stays true when storage is empty or holds only nulls, or when the controller
        // has no current helmet. The loop uses each entry only for the null check, so the first
        // non-null entry decides the outcome. If the current model's name contains the active
        // helmet's name, no hide animation is started.
        bool needAnimate = true;


        foreach (GameObject g in menuHelmetLoaded.helmetcontroller.HelmetStorage) {
            if (g == null) continue;
            if (menuHelmetLoaded.helmetcontroller.currentHelmet == null) break;
            if (menuHelmetLoaded.helmetcontroller.currentHelmet.name.Contains(activeHelmet.name)) {
                needAnimate = false;
                break;
            }
        }

        if (needAnimate) animStatus = AnimStatus.hiding;


        // Lock icons are re-evaluated here because they depend on activeHelmet.type, which may
        // have just changed.
        LockBottomButtons();


    }

    /// <summary>
    /// For each navigator element, finds the first child named Icon and sets that icon's first
    /// child active or inactive from the element's camo tuning.
    /// </summary>
    public override void LockBottomButtons() {
        foreach (Transform t in bottomNavigator.elements) {
            int camotype = t.GetComponent<MenuWeaponCamoBtn>().camotype;

            foreach (Transform lo in t) {
                if (lo.name.Equals("Icon")) {
                    Tunings.Tuning camo = Tunings.GetTuning(Tunings.TuningGroups.HelmetCamo, activeHelmet.type, camotype);
                    if (camo != null) {

                        // The icon's child is activated only when requirements are unmet and the
                        // server gives no reward for the camo. Example: unmet requirements with a
                        // reward of 3 leaves it inactive, because any reward overrides the
                        // requirement.
                        if (!camo.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.HelmetCamo, (int)camo.tuningType) == 0)
                            lo.GetChild(0).gameObject.SetActive(true);
                        else
                            lo.GetChild(0).gameObject.SetActive(false);
                    }
                    else {
                        // A missing tuning logs an error, except for helmet type 0, and leaves the
                        // icon's child as it was.
                        if(activeHelmet.type != 0)
                            Debug.LogError("Camo not found");

                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Releases unused tunings each time the menu is hidden.
    /// </summary>
    void OnDisable() {
        Tunings.UnloadUnusedTunings();
    }






    /// <summary>
    /// Hides the model block and shows the camo block while a camo download starts.
    /// </summary>
    void OnStartCamoDownload() {
        modelBlock.SetActive(false);
        camoBlock.SetActive(true);
    }

    void OnDownloadedCamo(List<Texture2D> objects) {
    }

    /// <summary>
    /// Selection handler for the bottom navigator. The loader is hidden and the lights are reset
    /// before the component checks. A null transform, a missing MenuWeaponCamoBtn, a null
    /// activeHelmet or a missing tuning ends the method early, leaving the label, buttons, model
    /// and stats from the previous selection.
    /// </summary>
    void OnBottomItemSelect(Transform t) {
        if (t == null) return;

        lastselectedtransform = t;

        if (loader != null)
            loader.SetActive(false);
        lights.SetLightsOne();

        selectedelement = t.GetComponent<MenuWeaponCamoBtn>();

        if (selectedelement == null || activeHelmet == null) return;

        selectedcamo = Tunings.GetTuning(Tunings.TuningGroups.HelmetCamo, activeHelmet.type, selectedelement.camotype);

        if (selectedcamo == null)
            return;
        if(SniperArena.APP_DEBUGMODE)
            Debug.Log("Selected camo " + selectedcamo.name + " helmet " + activeHelmet.name);
        // A positive server reward replaces max_uses in the label. Example: max_uses 20 with a
        // reward of 5 shows 5, and a reward of 0 shows 20.
        int camoreward = ServerData.GetTuningReward(selectedcamo.tuningGroup, (int)selectedcamo.tuningType);

        namecamo.text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_" + selectedelement.camotype.ToString())) + " ";
        // A max_uses above 10000 is shown as unlimited battles instead of a count.
        if (selectedcamo.max_uses > 10000)
        {
            namecamo.text += Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
        }
        else
            namecamo.text += string.Format(Localization.GetTranslationForWord(Localization.GetWord("CAMO_FOR_BATTLES")), camoreward > 0 ? camoreward : (int)selectedcamo.max_uses);

        // The bonus row is rebuilt from scratch for the newly selected camo.
        ClearInfoBlock();
        SetupInfoBlock(selectedcamo);

        // Buttons are checked in order. A locked camo with no reward shows the required-tuning
        // button if tuning_required is nonzero, else the max-part button if maxpart_required is
        // set, else the generic required button. An unlocked camo that is not the installed one
        // shows the upgrade button, labelled FREE when a server reward exists. The installed camo
        // shows the remaining battles, or unlimited.
        if(!selectedcamo.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.HelmetCamo, (int)selectedcamo.tuningType) == 0) {
            if(selectedcamo.tuning_required != 0) {
                buttons.ShowButton(buttons.requiredTuning, null);
            } else if(selectedcamo.maxpart_required) {
                buttons.ShowButton(buttons.requiredMaxPart, null);
            }else {
                buttons.ShowButton(buttons.required, null);
            }
        }
        else if (activeHelmet.camo_type != selectedcamo.tuningType) {
            buttons.ShowButton(buttons.upgrade, ServerData.GetTuningReward(Tunings.TuningGroups.HelmetCamo, (int)selectedcamo.tuningType) == 0 ? null : "FREE");
        }
        else {
            string camoinfo;
            if (selectedcamo.max_uses > 10000)
                camoinfo = Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
            else
                camoinfo = string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), activeHelmet.camo_leftuses);
            buttons.ShowButton(buttons.installed, camoinfo);
        }


        // Any pending helmet download is stopped before the switch. The model then shows the
        // selected camo, while activeHelmet.camo_type keeps the installed one.
        menuHelmetLoaded.helmetcontroller.StopDownload();
        menuHelmetLoaded.helmetcontroller.SwitchHelmet(activeHelmet.type, Helmets.GetUpgradeLevel(activeHelmet), activeHelmet.aero_type, selectedcamo.tuningType);

        // Attributes are recalculated first because CalculateStats reads both attributes and
        // attributesWithoutCamo.
        activeHelmet.RecaculateAttributes();
        CalculateStats();
    }

    /// <summary>
    /// For the installed camo, shows the real attributes and commits them. Otherwise it previews
    /// the selected camo: each stat gets its own camo percentage, then all five are scaled by
    /// maxParamPercent. Example: armor 50 with camo armor 10 gives 50 + 50*10/100 = 55, and
    /// maxParamPercent 20 then gives 55 * 1.2 = 66.
    /// </summary>
    void CalculateStats() {
        if (activeHelmet.camo_type == selectedcamo.tuningType) {
            SetStats(activeHelmet.attributes.armor, activeHelmet.attributes.seekpower, activeHelmet.attributes.camouflage, activeHelmet.attributes.battery, activeHelmet.attributes.frequency, true, false);
        }
        else {
            // The freshly constructed value is immediately replaced by attributesWithoutCamo, so
            // the preview starts from stats without any camo bonus.
            HelmetAttributes camoPreview = new HelmetAttributes();
            camoPreview = activeHelmet.attributesWithoutCamo;

            camoPreview.armor += camoPreview.armor * selectedcamo.armor / 100d;
            camoPreview.seekpower += camoPreview.seekpower * selectedcamo.seekpower / 100d;
            camoPreview.camouflage += camoPreview.camouflage * selectedcamo.camouflage / 100d;
            camoPreview.battery += camoPreview.battery * selectedcamo.battery / 100d;
            camoPreview.frequency += camoPreview.frequency * selectedcamo.frequency / 100d;
            // maxParamPercent is applied after the per-stat percentages and only when positive, so
            // negative values change nothing in this preview.
            if (selectedcamo.maxParamPercent > 0) {
                camoPreview.armor *= 1d + selectedcamo.maxParamPercent / 100d;
                camoPreview.seekpower *= 1d + selectedcamo.maxParamPercent / 100d;
								camoPreview.battery *= 1d + selectedcamo.maxParamPercent / 100d;
                camoPreview.camouflage *= 1d + selectedcamo.maxParamPercent / 100d;
                camoPreview.frequency *= 1d + selectedcamo.maxParamPercent / 100d;

            }
            // applyPermament false keeps the preview values from being committed.
            SetStats(camoPreview.armor, camoPreview.seekpower, camoPreview.camouflage, camoPreview.battery, camoPreview.frequency, false, false);
        }
    }

    /// <summary>
    /// Recalculates through Helmets and passes applyEasy true, which sets apply on each stat widget
    /// instead of committing permanently.
    /// </summary>
    public override void ApplyStats() {
        Helmets.RecaculateAttributes(activeHelmet);
        SetStats(activeHelmet.attributes.armor, activeHelmet.attributes.seekpower, activeHelmet.attributes.camouflage, activeHelmet.attributes.battery, activeHelmet.attributes.frequency, false, true);
	}


	/// <summary>
	/// Unity's Destroy takes effect after the current update, so the old entries still exist while
	/// SetupInfoBlock adds the new ones in the same frame.
	/// </summary>
	void ClearInfoBlock() {
		foreach(Transform t in infoBlock) {
			Destroy(t.gameObject);
		}
	}

	/// <summary>
	/// Lays out one entry for each nonzero bonus, left to right, in a fixed order: money, crystals,
	/// rank points, experience, stamina, respawn, all parameters, weapon stats, then helmet stats.
	/// Each entry is placed at posxoffset, which then advances by icon width + spriteTextOffset +
	/// text width + lineOffset. With no bonuses, posxoffset stays 0 and the row is placed at 33.
	/// </summary>
	void SetupInfoBlock(Tunings.Tuning camo) {
		float lineOffset = 35;
		float spriteTextOffset = 40.54193f;
		float posxoffset = 0;

		if (camo.dollars != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("MenuCash");
			// Positive values get a colour code plus a "+" prefix. Negative values get a different
			// colour code and keep their own minus sign from number formatting.
			string added = camo.dollars > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("DOLLARS")) + " " + added + camo.dollars + (camo.dollarsPercent ? "%" : string.Empty);
            // maxChars is set to the string length so the whole text fits the mesh that Commit
            // builds, and Commit runs before the bounds are measured.
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
			posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x  + lineOffset;
		}

		if (camo.crystals != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("MenuDiamond");
			string added = camo.crystals > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("CRYSTALS")) + " " + added + camo.crystals + (camo.crystalsPercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}

		if (camo.rankpoints != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("rankpoints_icon2");
			// Tints the rank points icon with a fixed orange-yellow colour; the experience and
			// stamina icons get the same tint.
			statt.icon.color = new Color(255/255f, 179/255f, 0/255f, 1);
			string added = camo.rankpoints > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("RANKPOINTS_LABEL")) + " " + added + camo.rankpoints + (camo.rankpointsPercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}

		if (camo.experience != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("xp_icon");
			statt.icon.color = new Color(255/255f, 179/255f, 0/255f, 1);
			string added = camo.experience > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("XP_LABEL")) + " " + added + camo.experience + (camo.experiencePercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
			posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}

		if (camo.stamina != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("staminaicon");
			statt.icon.color = new Color(255/255f, 179/255f, 0/255f, 1);
			string added = camo.stamina > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			// Stamina is always shown as a plain number, with no percent option.
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("MENU_STAMINA_LABEL")) + " " + added + camo.stamina;
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
			posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}

		// The respawn entry hides its icon and shows only a localized text. The icon bounds are
		// still added to posxoffset.
		if (camo.special == "RESPAWN") {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.gameObject.SetActive(false);
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("MASK_PAINT_4"));
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}

		if (camo.maxParamPercent != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.gameObject.SetActive(false);
			// Uses >= where the other entries use >, but zero never reaches this point because of
			// the guard above.
			string added = camo.maxParamPercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("ALL_PARAMETERS_LABEL")) +" "+ added + camo.maxParamPercent + "%";
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}
		if (camo.damage != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("IconSpread");
			string added = camo.damage > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_DAMAGE")) + " " + added + camo.damage + (camo.damagePercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}

		if (camo.speed != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("IconSpeed");
			string added = camo.speed > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_SPEED")) + " " + added + camo.speed + (camo.speedPercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
			posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}
		if (camo.zoom != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("IconZoom");
			string added = camo.zoom > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_ZOOM")) + " " + added + camo.zoom + (camo.zoomPercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
			posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}
		if (camo.stability != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("IconStability");
			string added = camo.stability > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_STABILITY")) + " " + added + camo.stability + (camo.stabilityPercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
			posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}
		if (camo.amount != 0) {
			GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
			mask.transform.parent = infoBlock.transform;
			mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
			MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
			statt.icon.SetSprite("IconAmount");
			string added = camo.amount > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_AMOUNT")) + " " + added + camo.amount + (camo.amountPercent ? "%" : string.Empty);
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
			posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
		}

        if (camo.armor != 0)
        {
            GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
            mask.transform.parent = infoBlock.transform;
            mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
            MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
            statt.icon.SetSprite("armor");
            string added = camo.armor > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            // Helmet stats always show "%", unlike the weapon stats, which use their own percent
            // flags.
            statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("HELMET_ARMOR")) + " " + added + camo.armor + "%";
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
        }
        if (camo.camouflage != 0)
        {
            GameObject mask = (GameObject)GameObject.Instantiate(paintStatPrefab);
            mask.transform.parent = infoBlock.transform;
            mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
            MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
            statt.icon.SetSprite("camo");
            string added = camo.camouflage > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("HELMET_CAMOUFLAGE")) + " " + added + camo.camouflage + "%";
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
        }
        if (camo.battery != 0)
        {
            GameObject mask = (GameObject) GameObject.Instantiate(paintStatPrefab);
            mask.transform.parent = infoBlock.transform;
            mask.transform.localPosition = new Vector3(posxoffset, 0, 0);
            MenuPaintStat statt = mask.GetComponent<MenuPaintStat>();
            statt.icon.SetSprite("battery");
            string added = camo.battery > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
            statt.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("HELMET_BATTERY")) + " " + added + camo.battery + "%";
            statt.textMesh.maxChars = statt.textMesh.text.Length;
            statt.textMesh.Commit();
            posxoffset += statt.icon.GetBounds().size.x + spriteTextOffset + statt.textMesh.GetEstimatedMeshBoundsForString(statt.textMesh.text).size.x + lineOffset;
        }

		// Centres the row around 33 and shifts it further left when it is wider than twice the
		// distance past 380 of the buttons' x. Example: posxoffset 400 with buttons at x 500 gives
		// buttxpix 240 and an initial offset of -167. Since 400 > 240, the offset becomes -167 -
		// (80 + 30) = -277.
		float buttonsoffset = posxoffset / 2 * -1 + 33;
		float buttxpix = (buttons.transform.localPosition.x - 380)*2;
		if (posxoffset > buttxpix) {
			buttonsoffset -= ((posxoffset - buttxpix)/2) + 30;
		}

		// Clamps the shift so the row never starts left of -(buttons x + 50). In the example that
		// bound is -550, so -277 is kept.
		if (buttonsoffset < -(buttons.transform.localPosition.x + 50))
			buttonsoffset = -(buttons.transform.localPosition.x + 50);
		

		infoBlock.localPosition = new Vector3(buttonsoffset, infoBlock.localPosition.y, infoBlock.localPosition.z);
	}
	

    /// <summary>
    /// Logs the screen name to analytics on every frame while the menu is enabled.
    /// </summary>
    void Update() {
        GA.LogScreen("Helmet Camouflage");
	}

    /// <summary>
    /// Writes five values, in order, to the widgets named damage, speed, zoom, stability and
    /// amount. Callers pass armor, seekpower, camouflage, battery and frequency. Doubles are cast
    /// to float. applyPermament calls ApplyChangesPermanent after each assignment. applyEasy true
    /// sets apply, and false leaves apply as it was.
    /// </summary>
    void SetStats(double damage, double speed, double zoom, double stability, double amount, bool applyPermament, bool applyEasy) {
        stats.damage.GetComponent<MenuUpgradeStat>().current = (float)damage;
        if (applyPermament) stats.damage.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) stats.damage.GetComponent<MenuUpgradeStat>().apply = applyEasy;

        stats.speed.GetComponent<MenuUpgradeStat>().current = (float)speed;
        if (applyPermament) stats.speed.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) stats.speed.GetComponent<MenuUpgradeStat>().apply = applyEasy;

        stats.zoom.GetComponent<MenuUpgradeStat>().current = (float)zoom;
        if (applyPermament) stats.zoom.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) stats.zoom.GetComponent<MenuUpgradeStat>().apply = applyEasy;

        stats.stability.GetComponent<MenuUpgradeStat>().current = (float)stability;
        if (applyPermament) stats.stability.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) stats.stability.GetComponent<MenuUpgradeStat>().apply = applyEasy;

        stats.amount.GetComponent<MenuUpgradeStat>().current = (float)amount;
        if (applyPermament) stats.amount.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
        if (applyEasy) stats.amount.GetComponent<MenuUpgradeStat>().apply = applyEasy;
    }
}
