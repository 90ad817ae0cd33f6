/*
 * Runs an armory menu screen that shows either weapons or helmets, depending on the item field.
 * Picking an entry selects that weapon or helmet and fills in its description, stat bars and
 * action button; the entry comes from the bottom scroller, or from one of two fixed buttons in
 * tutorial mode. If the shown model already matches the pick, it is switched at once. Otherwise
 * Update slides the model out to x=150, jumps it to -150, asks the loader component to switch
 * models, and slides it back to 0 once the switched callback fires. Unity runs OnEnable before
 * Start, so the equipped item is already fetched when Start reads it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuArmory : MonoBehaviour
{
	public SniperArena.Items item;
	
	public MenuArmoryButtons buttons;
	public tk2dTextMesh description;
	public MenuUpgradeStats stats;
	
	public LoadingBundle loadingbundle;
	public BottomScroll bottomNavigator;
	public GameObject loader;
	
	public MenuWeaponLights lights;
	
	public Transform model;
	
	public Menu3DElementInputRotate inputRotate;
	
	public MenuWeaponLoaded menuWeaponLoaded;
	public MenuHelmetsLoaded menuHelmetLoaded;
	
	public LoadingBundle loadingweaponcamobundle;
	public GameObject camoblock;
	public GameObject modelblock;
	
	public GameObject girlRequired;
	public tk2dTextMesh girlRequiredText;
	
	private System.Action<Weapon> m_WeaponSelected;
	/// <summary>
	/// The add accessor removes the handler before adding it, so subscribing the same handler twice
	/// still gives one call per selection.
	/// </summary>
	public event System.Action<Weapon> OnWeaponSelected {
		add { m_WeaponSelected -= value; m_WeaponSelected += value; }
		remove { m_WeaponSelected -= value; }
	}
	
	private System.Action<Helmet> m_HelmetSelected;
	public event System.Action<Helmet> OnHelmetSelected {
		add { m_HelmetSelected -= value; m_HelmetSelected += value; }
		remove { m_HelmetSelected -= value; }
	}
	
	/// <summary>
	/// Update reads this state each frame: hiding moves the model right and off screen, showing
	/// brings it back to centre, and idle leaves it where it is.
	/// </summary>
	public enum AnimStatus
	{
		idle = 0,
		hiding = 1,
		showing = 2
	}
	public AnimStatus animStatus = AnimStatus.idle;
	
	/// <summary>
	/// The smoothing time passed to SmoothDamp is switchSpeed times the frame time. At 60 fps that
	/// is 3 × 0.0167 ≈ 0.05 s, so the slide is quick and its length depends on frame rate.
	/// </summary>
	public float switchSpeed = 3f;
	/// <summary>
	/// A one-element array lets SmoothDamp keep its velocity between frames by ref. The hiding and
	/// showing phases share this value.
	/// </summary>
	private float[] velo = new float[1];
	
	/// <summary>
	/// weapon and helmet hold the item picked in the menu. activeWeapon and activeHelmet hold the
	/// equipped item, refreshed on every OnEnable.
	/// </summary>
	private Weapon weapon;
	private Helmet helmet;
	private Weapon activeWeapon;
	private Helmet activeHelmet;
	
	public Weapon GetCurrentWeapon()
	{
		return weapon;
	}
	
	public Helmet GetCurrentHelmet()
	{
		return helmet;
	}
	
	/// <summary>
	/// When true, the two fixed buttons replace the bottom scroller for selection.
	/// </summary>
	public bool turorial = false;
	public tk2dUIItem buttonWeapon1;
	public tk2dUIItem buttonWeapon2;
	public GameObject selector;
	
	/// <summary>
	/// Stored on each selection so that OnDownloadError can run the same selection again.
	/// </summary>
	private Transform lastselectedtransform;
	
	/// <summary>
	/// Depends on activeWeapon or activeHelmet, which OnEnable has already set. These subscriptions
	/// are made once here, not per enable.
	/// </summary>
	void Start ()
	{
		if(!turorial)
		{
			bottomNavigator.OnPoseChange += OnBottomItemSelect;
			if(item == SniperArena.Items.weapon)
			{
				bottomNavigator.GoToWeaponElement(activeWeapon.type);
			}
			if(item == SniperArena.Items.helmet)
			{
				bottomNavigator.GoToHelmetElement(activeHelmet.type);
			}
		}
		else
		{
			buttonWeapon1.OnClick += buttonWeapon1Click;
			buttonWeapon2.OnClick += buttonWeapon2Click;
			// The simulated click goes through buttonWeapon1Click, so the tutorial starts with the
			// first weapon selected and the selector placed on it.
			buttonWeapon1.SimulateClick();
		}
		
		if(item == SniperArena.Items.weapon)
		{
		  // Shows the equipped weapon's stats and commits them as the permanent baseline
		  // (applyPermament true).
		  SetStats(activeWeapon.baseAttributes.damage, activeWeapon.baseAttributes.speed, activeWeapon.baseAttributes.zoom, activeWeapon.baseAttributes.stability, activeWeapon.baseAttributes.amount,
				   activeWeapon.attributesMax.damage, activeWeapon.attributesMax.speed, activeWeapon.attributesMax.zoom, activeWeapon.attributesMax.stability, activeWeapon.attributesMax.amount,
				   activeWeapon.type, activeWeapon.handling_type, true, false);
		}
		
		if(item == SniperArena.Items.helmet)
		{
			// Helmets pass 0 for both the weapon type and the handling type. SetStats then takes
			// the headshot value from whatever handling tuning exists for (0, 0), or uses 0 if
			// there is none.
			SetStats(activeHelmet.baseAttributes.armor, activeHelmet.baseAttributes.seekpower, activeHelmet.baseAttributes.camouflage, activeHelmet.baseAttributes.battery, activeHelmet.baseAttributes.frequency,
					 activeHelmet.attributesMax.armor, activeHelmet.attributesMax.seekpower, activeHelmet.attributesMax.camouflage, activeHelmet.attributesMax.battery, activeHelmet.attributesMax.frequency,
					 0, 0, true, false);
		}
		
		// Subscribed in Start rather than OnEnable, so the handler stays attached when the menu is
		// disabled and enabled again.
		loadingbundle.OnDownloadError += OnDownloadError;
	}
	
	/// <summary>
	/// Each tutorial button runs the normal selection path and then moves the selector marker onto
	/// itself.
	/// </summary>
	void buttonWeapon1Click() {
		OnBottomItemSelect(buttonWeapon1.transform);
		selector.transform.localPosition = buttonWeapon1.transform.localPosition;
	}
	
	void buttonWeapon2Click() {
		OnBottomItemSelect(buttonWeapon2.transform);
		selector.transform.localPosition = buttonWeapon2.transform.localPosition;
	}
	
	/// <summary>
	/// Clears the asset cache and retries the last selection, which restarts the download. Tutorial
	/// mode only clears the cache.
	/// </summary>
	void OnDownloadError()
	{
		Caching.CleanCache();
		if(!turorial)
		{
			OnBottomItemSelect(lastselectedtransform);
		}
	}
	
	void OnEnable ()
	{
		if(item == SniperArena.Items.weapon)
		{
			// The bundle and camo delegates added here for weapons are removed again in OnDisable.
			menuWeaponLoaded.AddBundleDelegates();
			
			loadingweaponcamobundle.OnDownloadedTex2D += OnDownloadedCamo;
			loadingweaponcamobundle.OnStartDownload += OnStartCamoDownload;
		}
		
		if(!turorial)
		{
			bottomNavigator.UnLockScroll();
		}
		
		if(item == SniperArena.Items.weapon)
		{
			activeWeapon = Weapons.GetActiveWeapon();
		}
		
		if(item == SniperArena.Items.helmet)
		{
			activeHelmet = Helmets.GetActiveHelmet();
		}
		
		if(!turorial)
		{
			if(item == SniperArena.Items.weapon)
			{
				// Scrolls the navigator to the equipped item each time the menu opens.
				bottomNavigator.GoToWeaponElement(activeWeapon.type);
			}
			if(item == SniperArena.Items.helmet)
			{
				bottomNavigator.GoToHelmetElement(activeHelmet.type);
			}
		}
	}
	
	void OnDisable ()
	{
		if(item == SniperArena.Items.weapon)
		{
			menuWeaponLoaded.RemoveBundleDelegates();
			
			loadingweaponcamobundle.OnDownloadedTex2D -= OnDownloadedCamo;
			loadingweaponcamobundle.OnStartDownload -= OnStartCamoDownload;
			// Pending downloads are stopped before unused weapons are unloaded. The main bundle
			// download is only stopped here on the weapon screen.
			if(loadingweaponcamobundle.isLoading())
			{
				loadingweaponcamobundle.StopDownload();
			}
			
			if(loadingbundle.isLoading())
			{
				loadingbundle.StopDownload();
			}
			Weapons.UnloadUnusedWeapons();
		}
		
		if(item == SniperArena.Items.helmet)
		{
			// Stops any pending helmet download and resets the helmet controller, then frees
			// helmets that are no longer used.
			if(menuHelmetLoaded.helmetcontroller.IsLoading())
			{
				menuHelmetLoaded.helmetcontroller.StopDownload();
			}
			menuHelmetLoaded.helmetcontroller.Reset();
			Helmets.UnloadUnusedHelmets();
		}
	}
	
	void OnStartCamoDownload()
	{
		// Hides the model and shows the camo placeholder while the camo textures download.
		// OnDownloadedCamo reverses this.
		modelblock.SetActive(false);
		camoblock.SetActive(true);
	}
	
	void OnDownloadedCamo (List<Texture2D> objects)
	{
		camoblock.SetActive(false);
		modelblock.SetActive(true);
		
		// The downloaded textures are stored on the selected weapon type's camo bundle, which is
		// where SetupWeaponCamo reads them.
		Tunings.BundleOptions bundleoptions = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weapon.type);
		bundleoptions.tex2D = objects;
		
		foreach(Transform child in model.transform)
		{
			// The name must match exactly, so a child whose name ends in "(Clone)" is not found
			// here and gets no camo or lights.
			if(child.name == weapon.name)
			{
				SetupWeaponCamo(child.gameObject);
				lights.SetLightsOne();
				break;
			}
		}
	}
	
	/// <summary>
	/// Takes the camo tuning of the selected weapon's camo_type, looks the camouflage up again by
	/// that tuning's tuningType, and uses the first texture whose name contains the resulting
	/// tuning name. If no texture matches, an empty new Texture is applied instead.
	/// </summary>
	void SetupWeaponCamo (GameObject wmodel)
	{
		Texture texture = new Texture();
			
		Tunings.BundleOptions bundleoptions = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weapon.type);
		Tunings.Tuning camotuing = Tunings.GetCamouflage(weapon.type, Tunings.GetCamouflage(weapon.type, weapon.camo_type).tuningType);
		
		foreach(Texture2D t in bundleoptions.tex2D)
		{
			if(t.name.Contains(camotuing.name))
			{
				texture = t;
				break;
			}
		}
		
		foreach(Transform child in wmodel.transform) {
			// Only direct children of the model are changed. Reading renderer.material gives each
			// renderer its own material instance.
			if(child.renderer.material != null)
			{
				child.renderer.material.SetTexture("_MainTex", texture);
			}
		}
	}
	
	/// <summary>
	/// Re-shows the selected item's stats with the apply flag set instead of committing them
	/// permanently.
	/// </summary>
	public void ApplyStats()
	{
		if(item == SniperArena.Items.weapon)
		  SetStats(weapon.baseAttributes.damage, weapon.baseAttributes.speed, weapon.baseAttributes.zoom, weapon.baseAttributes.stability, weapon.baseAttributes.amount,
				   weapon.attributesMax.damage, weapon.attributesMax.speed, weapon.attributesMax.zoom, weapon.attributesMax.stability, weapon.attributesMax.amount,
				   weapon.type, weapon.handling_type, false, true);
		
		if(item == SniperArena.Items.helmet)
			SetStats(helmet.baseAttributes.armor, helmet.baseAttributes.seekpower, helmet.baseAttributes.camouflage, helmet.baseAttributes.battery, helmet.baseAttributes.frequency,
					 helmet.attributesMax.armor, helmet.attributesMax.seekpower, helmet.attributesMax.camouflage, helmet.attributesMax.battery, helmet.attributesMax.frequency,
					 0, 0, false, true);
	}
	
	/// <summary>
	/// Handles every selection. It cancels pending downloads, loads the chosen weapon or helmet
	/// from the component on t, raises the selection event, updates text, stats and the action
	/// button, and then either switches the model directly or starts the hide animation.
	/// </summary>
	void OnBottomItemSelect (Transform t)
	{
		lastselectedtransform = t;
		loader.SetActive(false);
		if(loadingbundle.isLoading())
		{
			loadingbundle.StopDownload();
		}
		
		MenuLoaderActivateOffset mlao = loader.transform.parent.GetComponent<MenuLoaderActivateOffset>();
		if(mlao != null)
		{
			mlao.OnEnable();
		}
		if(item == SniperArena.Items.weapon)
		{
			if(loadingweaponcamobundle.isLoading())
			{
				loadingweaponcamobundle.StopDownload();
			}
			
			// t must carry a MenuArmoryWeaponButton; its weaponType chooses the weapon.
			weapon = Weapons.GetWeaponViaType(t.GetComponent<MenuArmoryWeaponButton>().weaponType);
			
			if(m_WeaponSelected != null) m_WeaponSelected(weapon);
			
			description.text = weapon.GetLocalizedName();
			
			// The rank-point bonus text is appended after the localized name.
			description.text += weapon.rankpointsBonus();
			
			SetStats(weapon.baseAttributes.damage, weapon.baseAttributes.speed, weapon.baseAttributes.zoom, weapon.baseAttributes.stability, weapon.baseAttributes.amount,
					 weapon.attributesMax.damage, weapon.attributesMax.speed, weapon.attributesMax.zoom, weapon.attributesMax.stability, weapon.attributesMax.amount,
					 weapon.type, weapon.handling_type, false, false);
			
			string wna = string.Empty;
			bool wnamodel = true;
			
			// Block weapon
			
			if(Rankpoints.Value < weapon.rankpoints_required)
			{
				// When the rank is too low, the lock panel replaces the description. Its text is
				// the item name, the unlock text and the upper-cased title for the required rank
				// points.
				girlRequired.SetActive(true);
				description.gameObject.SetActive(false);
				girlRequiredText.text = Localization.GetTranslationForWord(Localization.GetWord("ARMORY_"+weapon.name)) + " " + Localization.GetTranslationForWord(Localization.GetWord("ARMORY_UNBLOCK_TEXT")) + " " + Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(weapon.rankpoints_required))).ToUpper();
			}
			else
			{
				girlRequired.SetActive(false);
				description.gameObject.SetActive(true);
			}
			
			// weapon_required is 1-based, so the required weapon is looked up at
			// weapon_required-1. ww_stage stays 0 when no mod is required.
			int ww_stage = 0;
			if(weapon.mod_required > 0)
			{
				ww_stage = Weapons.GetWeaponViaType(weapon.weapon_required-1).GetTotalStage();
			}
			
			// Only the first matching case picks the button. For example, with 500 rank points
			// required, 300 held, cup_required 2 and cups[1] equal to 0, the mod check is passed
			// and requiredCupRank is shown with 500 and 2.
			if(weapon.purchasingOptions.owned && weapon.purchasingOptions.delivered && !weapon.purchasingOptions.active)
			{
				buttons.ShowButton(buttons.install);
			}
			else
			if(weapon.mod_required > 0 && weapon.mod_required > ww_stage)
			{
				buttons.ShowButton(buttons.requiredMaxPart);
			}
			else
			if(Rankpoints.Value < weapon.rankpoints_required && weapon.cup_required > 0 && SAUser.cups[weapon.cup_required-1] == 0)
			{
				buttons.ShowButton(buttons.requiredCupRank, weapon.rankpoints_required, weapon.cup_required);
			}
			else
			if(Rankpoints.Value < weapon.rankpoints_required)
			{
				buttons.ShowButton(buttons.required, weapon.rankpoints_required);
			}
			else
			if(weapon.cup_required > 0 && SAUser.cups[weapon.cup_required-1] == 0)
			{
				buttons.ShowButton(buttons.requiredCup, 0, weapon.cup_required);
			}
			else
			if(!weapon.purchasingOptions.owned)
			{
				buttons.ShowButton(buttons.upgrade);
			}
			else
			if(!weapon.purchasingOptions.delivered)
			{
				buttons.ShowButton(buttons.delivery);
			}
			else
			{
				buttons.ShowButton(buttons.installed);
			}
			
			wna = weapon.name;
			wnamodel = true;
			
			// Only the first active child is checked, and the loop stops there either way. If its
			// name without "(Clone)" contains the weapon name, the model is already shown and is
			// switched in place, for example to change camo. Otherwise, or if no child is active,
			// the hide animation starts.
			foreach(Transform child in model)
			{
				if(child.gameObject.activeSelf)
				{
					if(child.name.Replace("(Clone)", string.Empty).Contains(wna))
					{
						wnamodel = false;
					}
					break;
				}
			}
			
			if(wnamodel)
			{
				animStatus = AnimStatus.hiding;
			}
			else
			{
				menuWeaponLoaded.StopDownload();
				menuWeaponLoaded.SwitchWeapon(weapon.type, weapon.camo_type);
			}
		}
		
		if(item == SniperArena.Items.helmet)
		{
			// t must carry a MenuArmoryHelmetsButton; its helmetType chooses the helmet.
			helmet = Helmets.GetHelmetViaType(t.GetComponent<MenuArmoryHelmetsButton>().helmetType);
			
			if(m_HelmetSelected != null) m_HelmetSelected(helmet);
			
			description.text = helmet.GetLocalizedName();
			description.Commit();
			
			SetStats(helmet.baseAttributes.armor, helmet.baseAttributes.seekpower, helmet.baseAttributes.camouflage, helmet.baseAttributes.battery, helmet.baseAttributes.frequency,
					 helmet.attributesMax.armor, helmet.attributesMax.seekpower, helmet.attributesMax.camouflage, helmet.attributesMax.battery, helmet.attributesMax.frequency,
					 0, 0, false, false);
			
			bool hmodel = true;
			
			// Block helmet
			
			if(Rankpoints.Value < helmet.rankpoints_required)
			{
				girlRequired.SetActive(true);
				description.gameObject.SetActive(false);
				girlRequiredText.text = Localization.GetTranslationForWord(Localization.GetWord("ARMORY_"+helmet.name)) + " " + Localization.GetTranslationForWord(Localization.GetWord("ARMORY_UNBLOCK_TEXT")) + " " + Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(helmet.rankpoints_required))).ToUpper();
			}
			else
			if(helmet.cup_required > 0 && SAUser.cups[helmet.cup_required-1] == 0)
			{
				girlRequired.SetActive(true);
				description.gameObject.SetActive(false);
				girlRequiredText.text = Localization.GetTranslationForWord(Localization.GetWord("ARMORY_"+helmet.name)) + " " + Localization.GetTranslationForWord(Localization.GetWord("ARMORY_UNBLOCK_CUP_TEXT"+helmet.cup_required));
			}
			else
			{
				girlRequired.SetActive(false);
				description.gameObject.SetActive(true);
			}
			
			if(helmet.purchasingOptions.owned && helmet.purchasingOptions.delivered && !helmet.purchasingOptions.active)
			{
				buttons.ShowButton(buttons.install);
			}
			else
			if(Rankpoints.Value < helmet.rankpoints_required && helmet.cup_required > 0 && SAUser.cups[helmet.cup_required-1] == 0)
			{
				buttons.ShowButton(buttons.requiredCupRank, helmet.rankpoints_required, helmet.cup_required);
			}
			else
			if(Rankpoints.Value < helmet.rankpoints_required)
			{
				buttons.ShowButton(buttons.required, helmet.rankpoints_required);
			}
			else
			if(helmet.cup_required > 0 && SAUser.cups[helmet.cup_required-1] == 0)
			{
				buttons.ShowButton(buttons.requiredCup, 0, helmet.cup_required);
			}
			else
			if(!helmet.purchasingOptions.owned)
			{
				buttons.ShowButton(buttons.upgrade);
			}
			else
			if(!helmet.purchasingOptions.delivered)
			{
				buttons.ShowButton(buttons.delivery);
			}
			else
			{
				buttons.ShowButton(buttons.installed);
			}
			
			hmodel = true;
			
			// The loop variable is only null-checked. The result depends on whether the storage
			// has a non-null entry and whether the current helmet's name contains the selected
			// helmet's name.
			foreach(GameObject g in menuHelmetLoaded.helmetcontroller.HelmetStorage)
			{
				if(g == null) continue;
				
				if(menuHelmetLoaded.helmetcontroller.currentHelmet == null) {
					break;
				}
				
				if(menuHelmetLoaded.helmetcontroller.currentHelmet.name.Contains(helmet.name))
				{
					hmodel = false;
					break;
				}
			}
			
			if(hmodel)
			{
				animStatus = AnimStatus.hiding;
			}
			else
			{
				menuHelmetLoaded.helmetcontroller.StopDownload();
				menuHelmetLoaded.helmetcontroller.SwitchHelmet(helmet.type, Helmets.GetUpgradeLevel(helmet), helmet.aero_type, helmet.camo_type);
			}
		}
	}
	
	/// <summary>
	/// Writes the delivered camo and aero values onto the selected helmet and rebuilds its model
	/// with them.
	/// </summary>
	public void OnHelmetDelivered(int type, int camo_type, int camo_leftuses, int aero_type, int aero_leftuses)
	{
		menuHelmetLoaded.helmetcontroller.StopDownload();
		helmet.camo_type = camo_type;
		helmet.camo_leftuses = camo_leftuses;
		helmet.aero_type = aero_type;
		helmet.aero_leftuses = aero_leftuses;
		menuHelmetLoaded.helmetcontroller.SwitchHelmet(helmet.type, Helmets.GetUpgradeLevel(helmet), helmet.aero_type, helmet.camo_type);
	}
	
	public void OnWeaponDelivered(int type, int camo_type, int camo_leftuses, int handling_type, int handling_leftuses)
	{
		menuWeaponLoaded.StopDownload();
		menuWeaponLoaded.SwitchWeapon(weapon.type, weapon.camo_type);
		// The delivered values are written to the weapon found by type. The last switch then
		// redraws the selected weapon using its camo_type.
		Weapon delivered = Weapons.GetWeaponViaType(type);
		delivered.camo_type = camo_type;
		delivered.camo_leftuses = camo_leftuses;
		delivered.handling_type = handling_type;
		delivered.handling_leftuses = handling_leftuses;
		menuWeaponLoaded.SwitchWeapon(weapon.type, weapon.camo_type);
	}
	
	void Update ()
	{
		// The screen name is logged every frame.
		GA.LogScreen(item == SniperArena.Items.weapon?"Armory Weapons":"Armory Helmets");
		
		if(animStatus == AnimStatus.hiding)
		{
			model.transform.localPosition = new Vector3(Mathf.SmoothDamp(model.transform.localPosition.x, 150f, ref velo[0], switchSpeed*Time.deltaTime), model.transform.localPosition.y, model.transform.localPosition.z);
			
			// SmoothDamp approaches its target but never quite reaches it, so 149 counts as
			// arrived. The jump to -150 makes the next model enter from the left.
			if(model.transform.localPosition.x >= 149f)
			{
				model.transform.localPosition = new Vector3(-150f, model.transform.localPosition.y, model.transform.localPosition.z);
				
				if(item == SniperArena.Items.weapon)
				{
					menuWeaponLoaded.StopDownload();
					// Removing before adding keeps a single OnWeaponSwitched subscription across
					// repeated switches. The state is set to idle before SwitchWeapon, so a
					// callback fired during the switch can still set showing without it being
					// overwritten.
					menuWeaponLoaded.OnWeaponSwitched -= OnWeaponSwitched;
					menuWeaponLoaded.OnWeaponSwitched += OnWeaponSwitched;
					animStatus = AnimStatus.idle;
					menuWeaponLoaded.SwitchWeapon(weapon.type, weapon.camo_type);
					
					// On low-memory devices, unused weapons are unloaded after every switch.
					if(NativePlugin.IsLowMemModel())
					{
						Weapons.UnloadUnusedWeapons();
					}
				}
				
				if(item == SniperArena.Items.helmet)
				{
					menuHelmetLoaded.helmetcontroller.StopDownload();
					menuHelmetLoaded.helmetcontroller.OnHelmetSwitched -= OnHelmetSwitched;
					menuHelmetLoaded.helmetcontroller.OnHelmetSwitched += OnHelmetSwitched;
					animStatus = AnimStatus.idle;
					menuHelmetLoaded.helmetcontroller.SwitchHelmet(helmet.type, Helmets.GetUpgradeLevel(helmet), helmet.aero_type, helmet.camo_type);
					
					if(NativePlugin.IsLowMemModel())
					{
						Helmets.UnloadUnusedHelmets();
					}
				}
			}
		}
		if(animStatus == AnimStatus.showing)
		{
			model.transform.localPosition = new Vector3(Mathf.SmoothDamp(model.transform.localPosition.x, 0f, ref velo[0], switchSpeed*Time.deltaTime), model.transform.localPosition.y, model.transform.localPosition.z);
			
			// The model comes in from -150 toward 0, and -1 counts as arrived; it then snaps to 0
			// and stops.
			if(model.transform.localPosition.x >= -1f)
			{
				model.transform.localPosition = new Vector3(0f, model.transform.localPosition.y, model.transform.localPosition.z);
				animStatus = AnimStatus.idle;
			}
		}
	}
	
	void OnHelmetSwitched()
	{
		animStatus = AnimStatus.showing;
	}
	
	void OnWeaponSwitched()
	{
		animStatus = AnimStatus.showing;
	}
	
	/// <summary>
	/// headshoot is the handling type used to look up the headshot percentage, which only the
	/// damage bar shows. Helmet values reuse the same five bars, with armor on damage. Each bar
	/// gets its current and max values first, so ApplyChangesPermanent sees the new numbers.
	/// applyEasy only ever sets apply to true and never clears it.
	/// </summary>
	void SetStats(double damage, double speed, double zoom, double stability, double amount,
				  double max_damage, double max_speed, double max_zoom, double max_stability, double max_amount,
				  int weapon_type, int headshoot, bool applyPermament, bool applyEasy)
	{
		stats.damage.GetComponent<MenuUpgradeStat>().current = (float)damage;
		stats.damage.GetComponent<MenuUpgradeStat>().max_current = (float)max_damage;
		if(applyPermament) stats.damage.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) stats.damage.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		
		Tunings.Tuning handlingtuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, weapon_type, headshoot);
		if(handlingtuning != null)
		{
			stats.damage.GetComponent<MenuUpgradeStat>().headshot = handlingtuning.headshotDamagePercent;
		}
		else
		{
			stats.damage.GetComponent<MenuUpgradeStat>().headshot = 0;
		}
		
		stats.speed.GetComponent<MenuUpgradeStat>().current = (float)speed;
		stats.speed.GetComponent<MenuUpgradeStat>().max_current = (float)max_speed;
		if(applyPermament) stats.speed.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) stats.speed.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		
		stats.zoom.GetComponent<MenuUpgradeStat>().current = (float)zoom;
		stats.zoom.GetComponent<MenuUpgradeStat>().max_current = (float)max_zoom;
		if(applyPermament) stats.zoom.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) stats.zoom.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		
		stats.stability.GetComponent<MenuUpgradeStat>().current = (float)stability;
		stats.stability.GetComponent<MenuUpgradeStat>().max_current = (float)max_stability;
		if(applyPermament) stats.stability.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) stats.stability.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		
		stats.amount.GetComponent<MenuUpgradeStat>().current = (float)amount;
		stats.amount.GetComponent<MenuUpgradeStat>().max_current = (float)max_amount;
		if(applyPermament) stats.amount.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) stats.amount.GetComponent<MenuUpgradeStat>().apply = applyEasy;
	}
}
