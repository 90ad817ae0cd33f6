/*
 * Drives the upgrade screen for either the active weapon or the active helmet, with the item field
 * choosing which branch each method takes. OnEnable reads the active item from the database, shows
 * its stored stats as the baseline and asks for its model. Start attaches handlers for the part
 * navigator, the stage scroller, model loading and bundle download errors. Picking a part runs
 * OnItemSelected, which chooses a starting stage, button and scroller limit; moving the scroller
 * runs OnStageChange, which picks the button and description. Both then start SetChangedStats,
 * which one frame later rebuilds the attributes as they would be with the chosen stage and sends
 * them through SetStats to the indicators.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using static SniperArena;

public class MenuUpgrade : MonoBehaviour
{
	/// <summary>
	/// Decides which pair of weapon or helmet fields gets loaded; the other pair stays null, so
	/// every branch checks this value first.
	/// </summary>
	public Items item = Items.weapon;
	
	public MenuUpgradeButtons buttons; //display buttons which confirm your upgrade/new pursaches/new deliveries
	public MenuUpgradeStages stages; //scroller which displays upgrades avaible on each part
	public MenuUpgradeStats stats; //indicators of "tactical" part of avaible weapon
	
	public BottomScroll partNavigator; //pannel with change of parts
	
	public GameObject loader; //special wicker-wheel
	
	public MenuWeaponLights lights; //model of your weapon
	
	/// <summary>
	/// Parent under which loaded weapon models are placed and searched by name; it also carries the
	/// MenuWeaponLoaded, MenuArmoryPosCorrection and MenuArmorySizeCorrection components used
	/// below.
	/// </summary>
	public Transform model;
	
	public LoadingBundle loadingbundle;
	public LoadingBundle loadingweaponcamobundle;	// for camo download
	
	public MenuHelmetsLoaded helmetsLoaded; //helmet model

	public MenuWeaponLoaded weaponsLoaded;
	public tk2dTextMesh description;
	
	/// <summary>
	/// camoblock is shown while camo textures download, and modelblock at all other times.
	/// </summary>
	public GameObject camoblock;
	public GameObject modelblock;
	
	
	Weapon weapon; //database weapon storage
	WeaponPart part; //part of your weapon
	WeaponPartStage currentStage; //part stage of currently selected part //precision, for example
	
	Helmet helmet; //database helmet storage
	HelmetPart helmetpart; //part of your helmet
	HelmetPartStage helmetcurrentStage; //stage of currently selected part

	private bool isFirstInit = true;

	/// <summary>
	/// These getters return the part and stage last chosen by OnItemSelected or OnStageChange; they
	/// stay null until a part has been picked.
	/// </summary>
	public WeaponPartStage GetCurrentStage()
	{
		return currentStage;
	}
	
	public HelmetPartStage GetCurrentStageForHelmet()
	{
		return helmetcurrentStage;
	}

	public WeaponPart GetPart()
	{
		return part;
	}
	public HelmetPart GetPartForHelmet()
	{
		return helmetpart;
	}
	
	void OnDisable()
	{

	}
	
	/// <summary>
	/// Runs on every activation, so the active item is read again each time the screen opens;
	/// applyPermament is true here so the indicators take these stored values as their baseline.
	/// </summary>
	void OnEnable()
	{

		if (item == Items.weapon)
			weapon = Weapons.GetActiveWeapon();
		if (item == Items.helmet)
			helmet = Helmets.GetActiveHelmet();
		partNavigator.UnLockScroll();
		if (item == Items.weapon)
		{
            // SetStats always takes five values and five maxima; for weapons these are damage,
            // speed, zoom, stability and amount, plus the type and handling_type used for the
            // headshot lookup.
            SetStats(weapon.attributes.damage, weapon.attributes.speed, weapon.attributes.zoom,
                     weapon.attributes.stability, weapon.attributes.amount,
                     weapon.attributesMax.damage, weapon.attributesMax.speed, weapon.attributesMax.zoom,
                     weapon.attributesMax.stability, weapon.attributesMax.amount, weapon.type, weapon.handling_type, true, false);
            weaponsLoaded.SwitchWeapon(weapon.type, weapon.camo_type);
		}
		if (item == Items.helmet)
		{
			// Helmet armor, seekpower, camouflage, battery and frequency go into the same five
			// indicators, in that order, with 0 passed for the weapon type and handling.
			SetStats(helmet.attributes.armor, helmet.attributes.seekpower, helmet.attributes.camouflage,
			         helmet.attributes.battery, helmet.attributes.frequency,
			         helmet.attributesMax.armor, helmet.attributesMax.seekpower, helmet.attributesMax.camouflage,
			         helmet.attributesMax.battery, helmet.attributesMax.frequency, 0, 0, true, false);
			helmetsLoaded.helmetcontroller.SwitchHelmet(helmet.type, Helmets.GetUpgradeLevel(helmet), helmet.aero_type, helmet.camo_type);
		}
	}
	
	
	/// <summary>
	/// Hides the model and shows the camo block while a camo download runs.
	/// </summary>
	void OnStartCamoDownload()
	{
		
		modelblock.SetActive(false);
		camoblock.SetActive(true);
	}
	
	/// <summary>
	/// Stores the downloaded textures in the weapon's camo tuning bundle, where SetupWeaponCamo and
	/// OnLoadedWeapon look for them. The camo is then applied only to the first child of model
	/// whose name equals weapon.name exactly.
	/// </summary>
	void OnDownloadedCamo(List<Texture2D> objects)
	{
		camoblock.SetActive(false);
		modelblock.SetActive(true);
		Tunings.BundleOptions tb = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo,weapon.type);
		tb.tex2D = objects;

		foreach (Transform f in this.model.transform)
		if (f.name == weapon.name)
		{
			SetupWeaponCamo(f.gameObject);
			lights.SetLightsOne();
			break;
		}
	}
	
	/// <summary>
	/// Finds the first downloaded texture whose name contains the name of the weapon's camo tuning
	/// and puts it on the model's children.
	/// </summary>
	private void SetupWeaponCamo(GameObject wmodel)
	{
		// If no texture name matches, this empty Texture is what gets assigned.
		Texture skin = new Texture();
		Tunings.BundleOptions tb = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo,weapon.type);
        // Two lookups: the inner call finds the camo entry for camo_type to get its tuningType,
        // and the outer call fetches the camouflage for that tuningType.
        Tunings.Tuning camo = Tunings.GetCamouflage(weapon.type, Tunings.GetCamouflage(weapon.type, weapon.camo_type).tuningType);
		foreach (Texture2D f in tb.tex2D)
		{
			if (f.name.Contains(camo.name))
			{
				skin = f;
				break;
			}
		}

		// Only the direct children of wmodel are textured, not deeper descendants.
		foreach (Transform f in wmodel.transform)
        {
            if (f.renderer.material != null)
			    (f.renderer.material).SetTexture("_MainTex",skin);
		}
	}
	
	
	/// <summary>
	/// Handles a finished weapon model load by parenting it under model and then choosing the
	/// lighting.
	/// </summary>
	public void OnLoadedWeapon(int weaponType, GameObject w)
	{
		w.transform.parent = model.transform;
		// With a camo set and textures already downloaded, the camo is applied with the
		// single-light setup. With a camo set but no textures yet, the lights are left as they
		// are. With no camo, the weapon's own light preset is used.
		if(weapon.camo_type!=0)
		{
			Tunings.BundleOptions tb = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo,weapon.type);
			if (tb.tex2D.Count > 0)
			{
				SetupWeaponCamo(w);
				lights.SetLightsOne();
			}
		}
		else
		{
			lights.SetLightsForWeapon(weaponType);
		}

        // Position and size are corrected before the model is activated, so it never appears
        // uncorrected.
        model.gameObject.GetComponent<MenuArmoryPosCorrection>().CorrectPosition(weaponType, w);
        model.gameObject.GetComponent<MenuArmorySizeCorrection>().CorrectSize(weaponType,w);
        w.SetActive(true);
	}
	
	/// <summary>
	/// Both arguments are ignored; it switches again to the active helmet using its stored type,
	/// upgrade level, aero and camo.
	/// </summary>
	public void OnLoadedHelmet(int helmetType, GameObject h)
	{
		helmetsLoaded.helmetcontroller.SwitchHelmet(helmet.type, Helmets.GetUpgradeLevel(helmet), helmet.aero_type, helmet.camo_type);
	}

	/// <summary>
	/// After a bundle download error, Unity's asset cache is cleared and OnEnable runs again, which
	/// requests the active item and its model anew.
	/// </summary>
	private void OnDownloadError()
	{
		Caching.CleanCache();
		OnEnable();		
	}

	void Awake()
	{
	}
	
	/// <summary>
	/// Handlers are attached once here, while OnEnable runs on every activation; the empty
	/// OnDisable leaves them attached.
	/// </summary>
	void Start()
	{
		partNavigator.OnPoseChange += OnItemSelected;
		stages.OnStageChange += OnStageChange;
		if (item == Items.weapon)
			model.gameObject.GetComponent<MenuWeaponLoaded>().OnLoaded += OnLoadedWeapon;
		if (item == Items.helmet)
			helmetsLoaded.OnLoaded += OnLoadedHelmet;
		loadingbundle.OnDownloadError+=OnDownloadError;
	}
	
	/// <summary>
	/// Receives the stage index chosen in the scroller and sets the button from that stage's flags.
	/// Owned, delivered and not active gives install. None of the three gives upgrade. Owned, not
	/// delivered and not active gives delivery. Any other combination, including every active
	/// stage, gives installed.
	/// </summary>
	void OnStageChange(int stge)
	{
		if (item == Items.weapon)
		{
			currentStage = Weapons.GetStageInPart(part,stge);
			if (currentStage.purchasingOptions.owned && currentStage.purchasingOptions.delivered &&!currentStage.purchasingOptions.active)
				buttons.ShowButton(buttons.install);
			else if (!currentStage.purchasingOptions.active && !currentStage.purchasingOptions.owned &&! currentStage.purchasingOptions.delivered)
				buttons.ShowButton(buttons.upgrade);
			else if (!currentStage.purchasingOptions.active && currentStage.purchasingOptions.owned && !currentStage.purchasingOptions.delivered)
				buttons.ShowButton(buttons.delivery);
			else
				buttons.ShowButton(buttons.installed);
			
			// The key is "UPGRADE_TRAC300_", then the part enum's name (format "g"), then "_" and
			// the stage number.
			description.text = Localization.GetTranslationForWord(Localization.GetWord("UPGRADE_TRAC300_"+part.part.ToString("g")+"_"+currentStage.stage));
		}
		if (item == Items.helmet)
		{
			helmetcurrentStage = Helmets.GetStageInPart(helmetpart,stge);
			if (helmetcurrentStage.purchasingOptions.owned && helmetcurrentStage.purchasingOptions.delivered &&!helmetcurrentStage.purchasingOptions.active)
				buttons.ShowButton(buttons.install);
			else if (!helmetcurrentStage.purchasingOptions.active && !helmetcurrentStage.purchasingOptions.owned &&! helmetcurrentStage.purchasingOptions.delivered)
				buttons.ShowButton(buttons.upgrade);
			else if (!helmetcurrentStage.purchasingOptions.active && helmetcurrentStage.purchasingOptions.owned && !helmetcurrentStage.purchasingOptions.delivered)
				buttons.ShowButton(buttons.delivery);
			else
				buttons.ShowButton(buttons.installed);
			
			description.text = Localization.GetTranslationForWord(Localization.GetWord("UPGRADE_HELMET_TYPE_6_"+helmetpart.part.ToString("g")+"_"+helmetcurrentStage.stage));
		}
		// Started by name, so the stats are rebuilt on the next frame after the new stage is
		// stored.
		StartCoroutine("SetChangedStats");
		Sounds.gameMenu.PlaySound("click_button");
	}
	
	/// <summary>
	/// obj is the navigator's selected transform and must carry the button component for the
	/// current item type.
	/// </summary>
	void OnItemSelected(Transform obj)
	{
		if (item == Items.weapon)
		{
			// Shows only the child models whose name contains weapon.name once "(Clone)" and "_1"
			// are removed, and hides every other child.
			foreach (Transform f in model)
			{
				if (f.name.Replace("(Clone)",string.Empty).Replace("_1",string.Empty).Contains(weapon.name))
					f.gameObject.SetActive(true);
				else
					f.gameObject.SetActive(false);
			}
			
			MenuUpdWeaponButton b = obj.GetComponent<MenuUpdWeaponButton>() as MenuUpdWeaponButton;
			part = Weapons.GetPart(weapon,b.weaponPart);
			// The starting stage is chosen by priority: one ready to install, then one awaiting
			// delivery, then one to buy, and last the active one. The button shown matches
			// whichever lookup succeeded.
			currentStage = Weapons.GetStageInPartForInstall(part);
			if (currentStage == null)
			{
				currentStage = Weapons.GetStageInPartForDelivery(part);
				if (currentStage == null)
				{
					currentStage = Weapons.GetStageInPartForBuy(part);
					if (currentStage == null)
					{
						currentStage = Weapons.GetActiveStageInPart(part);
						if (currentStage == null)
							Debug.LogError("I had to find a stage, but it never happened. DB is broken!");
						else
							buttons.ShowButton(buttons.installed);
					}
					else
						buttons.ShowButton(buttons.upgrade);
				}
				else
					buttons.ShowButton(buttons.delivery);
			}
			else
				buttons.ShowButton(buttons.install);
			
			description.text = Localization.GetTranslationForWord(Localization.GetWord("UPGRADE_TRAC300_"+part.part.ToString("g")+"_"+currentStage.stage));
			// Sets how far the scroller may go. If the stage is delivered and active and is not
			// the last stage, one stage beyond is allowed: active stage 2 of 4 gives maxStage 3.
			// In every other case the limit is the stage itself.
			if (currentStage.purchasingOptions.delivered)
				if (currentStage.purchasingOptions.active)
					
				{
					WeaponPartStage tempstage = Weapons.GetLastStageInPart(part);
					if (currentStage.stage != tempstage.stage)
						stages.maxStage = currentStage.stage+1;
					else
						stages.maxStage = currentStage.stage;
				}
				else
					stages.maxStage = currentStage.stage;
			else
				stages.maxStage = currentStage.stage;
			
			// Moves the scroller to the chosen stage.
			stages.SetStage(currentStage.stage, false);
		}
		if (item == Items.helmet)
		{
			MenuHelmetsLoaded h = helmetsLoaded;
			// If the helmet has a bundle model, the loop visits the stored helmets. It stops when
			// no helmet is shown and skips null entries. While the shown helmet's name, without
			// "(Clone)" and "__1", contains helmet.name, the slot for helmet.type is replaced with
			// the bundle model and the helmet is switched again. The name check does not depend on
			// g, so it repeats for each non-null entry.
			if (helmet.bundleOptions.model != null)
				foreach (GameObject g in h.helmetcontroller.HelmetStorage)
				{
					if (h.helmetcontroller.currentHelmet == null)
					{
						break;
					}
					if (g == null)
						continue;
					if (h.helmetcontroller.currentHelmet.name.Replace("(Clone)",string.Empty).Replace("__1",string.Empty).Contains(helmet.name))
					{
						h.helmetcontroller.HelmetStorage[helmet.type] = helmet.bundleOptions.model;
						h.helmetcontroller.SwitchHelmet(helmet.type, Helmets.GetUpgradeLevel(helmet), helmet.aero_type, helmet.camo_type);
					}
				}
			
			MenuUpdHelmetButton b = obj.GetComponent<MenuUpdHelmetButton>() as MenuUpdHelmetButton;
			
			helmetpart = Helmets.GetPart(helmet,b.helmetPart);
			// Each of these four part types plays its own menu sound; other parts play none.
			if (b.helmetPart == HelmetPart.HelmetPartType.armor)
				Sounds.menu.PlaySound("upgrade_helmet");
			if (b.helmetPart == HelmetPart.HelmetPartType.battery)
				Sounds.menu.PlaySound("upgrade_battery");
			if (b.helmetPart == HelmetPart.HelmetPartType.special)
				Sounds.menu.PlaySound("upgrade_vision");
			if (b.helmetPart == HelmetPart.HelmetPartType.secretiveness)
				Sounds.menu.PlaySound("upgrade_foil");
			
			// Uses the same install, delivery, buy, active priority as the weapon branch.
			helmetcurrentStage = Helmets.GetStageInPartForInstall(helmetpart);
			if (helmetcurrentStage == null)
			{
				helmetcurrentStage = Helmets.GetStageInPartForDelivery(helmetpart);
				if (helmetcurrentStage == null)
				{
					helmetcurrentStage = Helmets.GetStageInPartForBuy(helmetpart);
					if (helmetcurrentStage == null)
					{
						helmetcurrentStage = Helmets.GetActiveStageInPart(helmetpart);
						if (helmetcurrentStage == null)
							Debug.LogError("I had to find a stage, but it never happened. DB is broken!");
						else
							buttons.ShowButton(buttons.installed);
					}
					else
						buttons.ShowButton(buttons.upgrade);
				}
				else
					buttons.ShowButton(buttons.delivery);
				
			}
			else
				buttons.ShowButton(buttons.install);
			
			description.text = Localization.GetTranslationForWord(Localization.GetWord("UPGRADE_HELMET_TYPE_6_"+helmetpart.part.ToString("g")+"_"+helmetcurrentStage.stage));
			// Same scroller limit rule as the weapon branch.
			if (helmetcurrentStage.purchasingOptions.delivered)
				if (helmetcurrentStage.purchasingOptions.active)
				{
					HelmetPartStage tempstage = Helmets.GetLastStageInPart(helmetpart);
					if (helmetcurrentStage.stage != tempstage.stage)
						stages.maxStage = helmetcurrentStage.stage+1;
					else
						stages.maxStage = helmetcurrentStage.stage;
				}
				else
					stages.maxStage = helmetcurrentStage.stage;
			else
				stages.maxStage = helmetcurrentStage.stage;
			
			stages.SetStage(helmetcurrentStage.stage, false);
		}
		StartCoroutine("SetChangedStats");
	}
	
	/// <summary>
	/// Waits one frame, then builds a preview of the attributes for the chosen stage.
	/// </summary>
	IEnumerator SetChangedStats()
	{
		yield return 0;
		if (item == Items.weapon)
		{
			WeaponAttributes atr = new WeaponAttributes();
			atr = weapon.baseAttributes;
            // Goes through each part index, one per part type enum value. For each part it adds
            // the attributes of its stages from the first through the active one, so an active
            // stage at index 2 adds stages 0, 1 and 2. A part with no active stage adds nothing.
            for (int i = 0; i < Enum.GetNames(typeof(WeaponPart.WeaponPartType)).Length; i++)
            {
                for (int j = 0; j < weapon.parts[i].stages.Length; j++)
                {
                    if (Weapons.GetActiveStageInPart(weapon.parts[i]) == null)
						break;
                    atr.Add(weapon.parts[i].stages[j].attributes);
                    if (weapon.parts[i].stages[j].purchasingOptions.active)
                        break;
                }
                
            }
			// When the chosen stage is not active, the preview is shifted from the active stage to
			// the chosen one. With no active stage, only the chosen stage's attributes are added.
			// If the chosen stage is higher, allStg[active.stage] up to allStg[chosen.stage - 1]
			// are added, so active 1 and chosen 3 adds allStg[1] and allStg[2]. If it is lower,
			// allStg[chosen.stage] up to allStg[active.stage - 1] are subtracted.
			if (!currentStage.purchasingOptions.active)
			{
				WeaponPartStage activeStage = Weapons.GetActiveStageInPart(part);
				WeaponPartStage[] allStg = Weapons.GetStagesForPart(part);
				if (activeStage == null)
					atr.Add(currentStage.attributes);
				else if ((currentStage.stage) > (activeStage.stage))
				{
					for (int i = (activeStage.stage); i < (currentStage.stage);i++)
					{
						atr.Add(allStg[i].attributes);
					}
				}
				else
				{
					for (int i = (currentStage.stage); i< (activeStage.stage);i++)
					{
						atr.Sub(allStg[i].attributes);
					}
				}
			}
			
			// Camo and handling tunings count only while they have uses left.
			if (weapon.camo_type != 0 && weapon.camo_leftuses > 0)
			{
				Tunings.Tuning camo = Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo,weapon.type, weapon.camo_type);
					atr.ApplyTuning(camo);
			}
			if (weapon.handling_type != 0 && weapon.handling_leftuses > 0)
			{
				Tunings.Tuning camo = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling,weapon.type, weapon.handling_type);
				atr.ApplyTuning(camo);
			}
			// Both flags are false, so the indicators get new current and max values without a
			// baseline change.
			SetStats(atr.damage, atr.speed, atr.zoom, atr.stability, atr.amount, weapon.attributesMax.damage, 
			         weapon.attributesMax.speed, weapon.attributesMax.zoom, weapon.attributesMax.stability, 
                     weapon.attributesMax.amount, weapon.type,weapon.handling_type, false, false);
		}
		if (item == Items.helmet)
		{
			HelmetAttributes atr = new HelmetAttributes();
			atr = helmet.baseAttributes;
            // Uses the same accumulation as the weapon branch, over the helmet part types.
            for (int i = 0; i < Enum.GetNames(typeof(HelmetPart.HelmetPartType)).Length; i++)
            {
                for (int j = 0; j < helmet.parts[i].stages.Length; j++)
                {
                    if (Helmets.GetActiveStageInPart(helmet.parts[i]) == null)
                        break;
                    atr.Add(helmet.parts[i].stages[j].attributes);
                    if (helmet.parts[i].stages[j].purchasingOptions.active)
                        break;
                }
                
            }
			if (!helmetcurrentStage.purchasingOptions.active)
			{
				HelmetPartStage activeStage = Helmets.GetActiveStageInPart(helmetpart);
				HelmetPartStage[] allStg = Helmets.GetStagesForPart(helmetpart);
				if (activeStage == null)
					atr.Add(helmetcurrentStage.attributes);
				else if ((helmetcurrentStage.stage) > (activeStage.stage))
				{
					for (int i = (activeStage.stage); i < (helmetcurrentStage.stage);i++)
					{
						atr.Add(allStg[i].attributes);
					}
				}
				else
				{
					for (int i = (helmetcurrentStage.stage); i< (activeStage.stage);i++)
					{
						atr.Sub(allStg[i].attributes);
					}
				}
			}
			
			// Camo and aero tunings count only while they have uses left.
			if (helmet.camo_type != 0 && helmet.camo_leftuses > 0)
			{
				Tunings.Tuning camo = Tunings.GetTuning(Tunings.TuningGroups.HelmetCamo,helmet.type, helmet.camo_type);
						atr.ApplyTuning(camo);
			}
			if (helmet.aero_type != 0 && helmet.aero_leftuses > 0)
			{
				Tunings.Tuning camo = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero,helmet.type, helmet.aero_type);
						atr.ApplyTuning(camo);
			}
			SetStats(atr.armor, atr.seekpower, atr.camouflage, atr.battery, atr.frequency, helmet.attributesMax.armor, helmet.attributesMax.seekpower, helmet.attributesMax.camouflage, helmet.attributesMax.battery, helmet.attributesMax.frequency, 0, 0,false, false);
		}
	}
	
	/// <summary>
	/// Pushes the stored attributes rather than a preview, with applyEasy true, which sets each
	/// indicator's apply flag.
	/// </summary>
	public void ApplyStats() {
		if (item == Items.weapon)
		{
            SetStats(weapon.attributes.damage, weapon.attributes.speed, weapon.attributes.zoom,
                     weapon.attributes.stability, weapon.attributes.amount, weapon.attributesMax.damage,
                     weapon.attributesMax.speed, weapon.attributesMax.zoom, weapon.attributesMax.stability, 
					weapon.attributesMax.amount, weapon.type, weapon.handling_type, false, true);
		}
		if (item == Items.helmet)
		{
			SetStats(helmet.attributes.armor, helmet.attributes.seekpower, helmet.attributes.camouflage,
			         helmet.attributes.battery, helmet.attributes.frequency, helmet.attributesMax.armor,
			         helmet.attributesMax.seekpower, helmet.attributesMax.camouflage, helmet.attributesMax.battery,
			         helmet.attributesMax.frequency, 0,0, false, true);
		}
	}
	
	/// <summary>
	/// Writes each value and its maximum, converted to float, into the MenuUpgradeStat on the
	/// matching stats object. applyPermament calls ApplyChangesPermanent after the values are set.
	/// applyEasy can only set apply to true and never clears it.
	/// </summary>
	private void SetStats(double damage, double speed, double zoom, double stability, double amount, double max_damage, 
	                      double max_speed, double max_zoom, double max_stability, double max_amount, int weapon_type, int headshoot, bool applyPermament, bool applyEasy)
	{
		stats.damage.GetComponent<MenuUpgradeStat>().current = (float)(damage);
		stats.damage.GetComponent<MenuUpgradeStat>().max_current = (float)(max_damage);
		if (applyPermament) 
			stats.damage.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if (applyEasy) 
			stats.damage.GetComponent<MenuUpgradeStat>().apply = applyEasy;

		// headshoot receives the handling type; the headshot percent of that handling tuning goes
		// only to the damage indicator, and 0 is used when no tuning is found.
		Tunings.Tuning t = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling,weapon_type, headshoot);
        
		if (t != null)
			stats.damage.GetComponent<MenuUpgradeStat>().headshot = t.headshotDamagePercent;
		else
			stats.damage.GetComponent<MenuUpgradeStat>().headshot = 0;

       
		stats.speed.GetComponent<MenuUpgradeStat>().current = (float)(speed);
		stats.speed.GetComponent<MenuUpgradeStat>().max_current = (float)(max_speed);
		if (applyPermament) 
			stats.speed.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if (applyEasy) 
			stats.speed.GetComponent<MenuUpgradeStat>().apply = applyEasy;

		stats.zoom.GetComponent<MenuUpgradeStat>().current = (float)(zoom);
		stats.zoom.GetComponent<MenuUpgradeStat>().max_current = (float)(max_zoom);
		if (applyPermament) 
			stats.zoom.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if (applyEasy) 
			stats.zoom.GetComponent<MenuUpgradeStat>().apply = applyEasy;

		stats.stability.GetComponent<MenuUpgradeStat>().current = (float)(stability);
		stats.stability.GetComponent<MenuUpgradeStat>().max_current = (float)(max_stability);
		if (applyPermament) 
			stats.stability.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if (applyEasy) 
			stats.stability.GetComponent<MenuUpgradeStat>().apply = applyEasy;

		stats.amount.GetComponent<MenuUpgradeStat>().current = (float)(amount);
		stats.amount.GetComponent<MenuUpgradeStat>().max_current = (float)(max_amount);
		if (applyPermament) 
			stats.amount.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if (applyEasy) 
			stats.amount.GetComponent<MenuUpgradeStat>().apply = applyEasy;
	}
	
	/// <summary>
	/// Logs the screen name to GA on every frame while the screen is enabled.
	/// </summary>
	void Update()
	{
		if (item == Items.weapon)
			GA.LogScreen("Upgrade Weapon");
		if (item == Items.helmet)
			GA.LogScreen("Upgrade Helmet");
	}
}
