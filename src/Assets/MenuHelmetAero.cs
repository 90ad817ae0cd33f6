/*
 * Drives a menu screen for choosing and previewing a helmet's aero tuning. Each time the screen is
 * enabled it reloads the active helmet from Helmets, points the bottom scroll at the installed
 * tuning, marks locked entries and asks the helmet controller to show the current model. Selecting
 * an entry in the scroll runs OnBottomItemSelect, which fetches that tuning, writes its name and
 * battle count, builds a row of bonus labels, picks the action button, switches the preview model
 * and refreshes the stat bars. Stats go through SetStats, whose five displays take the helmet's
 * armor, seekpower, camouflage, battery and frequency in that order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Keeps the selected scroll entry and tuning between selections, so the action button and preview
/// always refer to the last entry picked.
/// </summary>
public class MenuHelmetAero : MonoBehaviour
{
	public SniperArena.Items item;
	/// <summary>
	/// Scroll entry picked last, whose camotype chooses the tuning in OnBottomItemSelect.
	/// </summary>
	protected MenuWeaponCamoBtn selectedelement;
	/// <summary>
	/// Tuning being previewed; OnEnable fills it only while it is null, so a selection survives
	/// disabling and re-enabling the screen.
	/// </summary>
	protected Tunings.Tuning selectedcamo;
	public BottomScroll bottomNavigator;
	/// <summary>
	/// Refreshed from Helmets.GetActiveHelmet on every OnEnable; most methods here read it without
	/// a null check.
	/// </summary>
	protected Helmet activeHelmet;
	public MenuAeroButtons buttons;
	public tk2dTextMesh namecamo;
	public MenuUpgradeStats stats;	
	public GameObject loader;
	public MenuWeaponLights lights;
	public Transform model;
	public Menu3DElementInputRotate inputRotate;
	/// <summary>
	/// Assigned in OnEnable from the active helmet's type and installed aero type.
	/// </summary>
	private Tunings.BundleOptions selectedcamobundle;
	public MenuHelmetsLoaded menuHelmetLoaded;
	/// <summary>
	/// Set to hiding by OnEnable when the helmet controller is not showing the active helmet.
	/// </summary>
	public enum AnimStatus
	{
		idle,
		hiding,
		showing		
	}
	public AnimStatus animStatus = AnimStatus.idle;
	public GameObject modelBlock;
	public GameObject camoBlock;
	public Transform infoBlock;
	public GameObject paintStatPrefab;
	
	/// <summary>
	/// Scroll entry from the last OnBottomItemSelect call, kept so OnDownloadError can repeat that
	/// selection.
	/// </summary>
	private Transform lastselectedtransform;
	public Helmet GetCurrentHelmet()
	{
		return this.activeHelmet;
	}
	public Tunings.Tuning GetCurrentCamo()
	{
		return this.selectedcamo;
	}
	
	/// <summary>
	/// Unity calls OnEnable before the first Start, so activeHelmet is already set here. The
	/// pose-change handler is subscribed once, and the scroll moves to the installed aero type, or
	/// to element 1 when the type is 0.
	/// </summary>
	private void  Start()
	{
		this.bottomNavigator.OnPoseChange += new BottomScroll.OnPoseChangeDelegate(this.OnBottomItemSelect);
		if(activeHelmet.aero_type != 0)
		{
			bottomNavigator.GoToCamoElement(this.activeHelmet.aero_type);
		}
		else
		{
			bottomNavigator.GoToCamoElement(1);
		}
		// Passing applyPermament true commits these values as the baseline the stat bars compare
		// against.
		this.SetStats(this.activeHelmet.attributes.armor,this.activeHelmet.attributes.seekpower,this.activeHelmet.attributes.camouflage,this.activeHelmet.attributes.battery,this.activeHelmet.attributes.frequency,true,false);		
	}
	public float switchSpeed = 3.0f;
	private float[] velo = new float[1];
	
	private void OnDownloaded(List<GameObject> objects)
	{		
	}
	
	/// <summary>
	/// Clears Unity's asset cache and repeats the last selection, which stops and restarts the
	/// model switch in the helmet controller.
	/// </summary>
	private void OnDownloadError() 
	{
		Caching.CleanCache ();
		this.OnBottomItemSelect(this.lastselectedtransform);
	}
	
	/// <summary>
	/// Runs on every activation of the screen: it resets the scroll, reloads the active helmet,
	/// fetches its installed tuning and bundle, shows its stats, moves the scroll and loads the
	/// model. The steps need activeHelmet, so the GetActiveHelmet call has to come first.
	/// </summary>
	private void OnEnable()
	{	
		this.bottomNavigator.Init();
		this.bottomNavigator.UnLockScroll();
		this.activeHelmet = Helmets.GetActiveHelmet();
		this.selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.HelmetAero, this.activeHelmet.type, this.activeHelmet.aero_type);
		// Keeps an earlier selection; on first use the installed tuning becomes the selection.
		if(this.selectedcamo == null)
		{
            this.selectedcamo = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, this.activeHelmet.type, this.activeHelmet.aero_type);
		}
		
		this.SetStats(this.activeHelmet.attributes.armor,this.activeHelmet.attributes.seekpower,this.activeHelmet.attributes.camouflage,this.activeHelmet.attributes.battery,this.activeHelmet.attributes.frequency,true,false);		
		// Aero type 0 moves the scroll to element 1 instead, the same way Start does.
		if(activeHelmet.aero_type != 0)
		{
			bottomNavigator.GoToCamoElement(this.activeHelmet.aero_type);
		}
		else
		{
			bottomNavigator.GoToCamoElement(1);
		}
		// Loads the helmet with its installed aero and camo types at the current upgrade level.
		this.menuHelmetLoaded.helmetcontroller.SwitchHelmet(this.activeHelmet.type,Helmets.GetUpgradeLevel(this.activeHelmet),this.activeHelmet.aero_type,this.activeHelmet.camo_type);
		// With an aero tuning installed, the installed button shows the remaining uses formatted
		// into the LEFT_BATTLES text.
		if(this.activeHelmet.aero_type != 0)
		{
			this.buttons.SetButtonText(this.buttons.installed,string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")),this.activeHelmet.aero_leftuses));
        }
	
		// Starts true and turns false only when the controller's current helmet name contains the
		// active helmet's name. With no non-null storage entry, or a null current helmet, it stays
		// true.
		bool activeHelmetMissing = true;
		foreach(GameObject go in this.menuHelmetLoaded.helmetcontroller.HelmetStorage)
		{
			if(go == null) continue;
			if(this.menuHelmetLoaded.helmetcontroller.currentHelmet == null) break;
			// Substring check, so any model name containing the helmet name counts as a match.
			if(this.menuHelmetLoaded.helmetcontroller.currentHelmet.name.Contains(this.activeHelmet.name))
			{
				activeHelmetMissing = false;
				break;
			}
		}
		
		if(activeHelmetMissing) animStatus = AnimStatus.hiding;
		// Runs after activeHelmet is reloaded, because the lock state depends on the helmet type.
		this.LockBottomButtons();
	}
	
	/// <summary>
	/// For each scroll row, reads the camotype from the row's MenuWeaponCamoBtn and looks up that
	/// tuning for the active helmet. It then finds the row's first child named "Icon" and turns
	/// that icon's first child on only when the tuning's requirements are unmet and the server
	/// grants no reward for it. This matches the locked case in OnBottomItemSelect.
	/// </summary>
	public void LockBottomButtons()
	{
		foreach(Transform row in this.bottomNavigator.elements)
		{
			// Each row is expected to carry a MenuWeaponCamoBtn; GetComponent returns null
			// otherwise and this line throws.
			int camotype = row.GetComponent<MenuWeaponCamoBtn>().camotype;
			foreach(Transform button in row)
			{
				if(button.name == "Icon")
				{
					Tunings.Tuning more = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero,this.activeHelmet.type,camotype);
					if(more != null)
					{
						button.GetChild(0).gameObject.SetActive(!more.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.HelmetAero, more.tuningType) == 0);
					}
					else
					{
						// A missing tuning is logged only for a helmet type other than 0; for type
						// 0 the icon is left as it is.
						if(this.activeHelmet.type != 0)
						{
							Debug.LogError("Camo not found");
						}
					}
					// Only the first "Icon" child of a row is handled.
					break;
				}
			}
		}		
	}
	
	/// <summary>
	/// Lets Tunings release tuning data no longer in use when the screen closes.
	/// </summary>
	private void OnDisable()
	{
		Tunings.UnloadUnusedTunings();
	}
	
	private void OnStartCamoDownload()
	{
		this.modelBlock.SetActive(false);
		this.camoBlock.SetActive(true);
	}
	
	private void OnDownloadedCamo(List<Texture2D> objects)
	{
	}
	
	/// <summary>
	/// Handler for the scroll's pose change and for download retries. A null transform, a row
	/// without MenuWeaponCamoBtn, a null activeHelmet or a missing tuning ends it early. Any other
	/// selection rewrites the label, info row, action button, preview model and stats.
	/// </summary>
	private void OnBottomItemSelect (Transform t)
	{
		if(t == null)
		{
			return;
		}
		// Stored before any other check so a retry repeats this exact entry.
		this.lastselectedtransform = t;
		if(this.loader != null)
		{
			this.loader.SetActive(false);
		}
		this.lights.SetLightsOne();
		this.selectedelement = t.GetComponent<MenuWeaponCamoBtn>();
		if(this.selectedelement != null && this.activeHelmet != null)
		{
			this.selectedcamo = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, activeHelmet.type, this.selectedelement.camotype);

			// After this return selectedcamo stays null, so GetCurrentCamo returns null until a
			// valid entry is chosen.
			if(this.selectedcamo == null)
			{
				return;
			}
			if(SniperArena.APP_DEBUGMODE)
				Debug.Log("Selected aero "+this.selectedcamo.name + " helmet "+ this.activeHelmet.name);

			// A positive reward from ServerData replaces max_uses as the battle count shown in the
			// label.
			int reward = ServerData.GetTuningReward(this.selectedcamo.tuningGroup,this.selectedcamo.tuningType);
			this.namecamo.text = Localization.GetTranslationForWord(Localization.GetWord("MASK_PAINT_" + this.selectedelement.camotype.ToString()))
			                      
				+ " ";
				// More than 10000 uses counts as unlimited. Example: max_uses 20000 shows the
				// no-limit text, while max_uses 50 with reward 0 formats 50 into CAMO_FOR_BATTLES.
				if(this.selectedcamo.max_uses > 10000)
				{
					this.namecamo.text += Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
				}
				else
				{
					this.namecamo.text += string.Format(Localization.GetTranslationForWord(Localization.GetWord("CAMO_FOR_BATTLES")),
					                                    reward > 0 ? reward : this.selectedcamo.max_uses);
				}
				// The old labels are destroyed before new ones are built so entries from earlier
				// selections do not pile up.
				this.ClearInfoBlock();
				this.SetupInfoBlock(this.selectedcamo);

			// A tuning counts as locked only when its requirements are unmet and the server reward
			// is 0, the same test LockBottomButtons uses for the lock icon. The locked button
			// reason is checked in order: required tuning, then max part, then the generic one.
			if(!this.selectedcamo.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.HelmetAero, this.selectedcamo.tuningType) == 0)
			{
				if(this.selectedcamo.tuning_required != 0)
				{
					this.buttons.ShowButton(this.buttons.requiredTuning,null);
				}
				else
				{
					if(this.selectedcamo.maxpart_required)
					{
                        this.buttons.ShowButton(this.buttons.requiredMaxPart, null);
					}
					else
					{
						this.buttons.ShowButton(this.buttons.required,null);
					}
				}
			}
			else
			{
				// An unlocked tuning that is not installed gets the upgrade button, labelled
				// "FREE" when a server reward exists. The installed one gets the remaining uses,
				// or the no-limit text above 10000 max uses.
				if(this.activeHelmet.aero_type != this.selectedcamo.tuningType)
				{
					this.buttons.ShowButton(this.buttons.upgrade,ServerData.GetTuningReward(Tunings.TuningGroups.HelmetAero, this.selectedcamo.tuningType) == 0 ? null : "FREE");
				}
				else
				{
					string text;
					if(this.selectedcamo.max_uses > 10000)
						{
							text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
						}
						else
						{
							text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")),this.activeHelmet.aero_leftuses);
						}
						this.buttons.ShowButton(this.buttons.installed, text);
				}
			}
				

			// Any pending model download stops before the preview switches. The preview uses the
			// selected aero type but keeps the helmet's installed camo type.
			this.menuHelmetLoaded.helmetcontroller.StopDownload();
			this.menuHelmetLoaded.helmetcontroller.SwitchHelmet(this.activeHelmet.type,Helmets.GetUpgradeLevel(activeHelmet),this.selectedcamo.tuningType,this.activeHelmet.camo_type);
			
			// Attributes are recomputed before CalculateStats reads attributes and
			// attributesWithoutAero.
			this.activeHelmet.RecaculateAttributes();
			this.CalculateStats();
		}
	}
	
	/// <summary>
	/// For the installed tuning it shows the helmet's own attributes as the baseline. For another
	/// tuning it adds the tuning's percentages to the attributes without aero and shows them as a
	/// preview that is not committed.
	/// </summary>
	private void CalculateStats ()
	{
		if(this.activeHelmet.aero_type == this.selectedcamo.tuningType)
		{
			this.SetStats(this.activeHelmet.attributes.armor,this.activeHelmet.attributes.seekpower,this.activeHelmet.attributes.camouflage,this.activeHelmet.attributes.battery,this.activeHelmet.attributes.frequency,true,false);
		}
		else
		{
			HelmetAttributes a = new HelmetAttributes();
			a = this.activeHelmet.attributesWithoutAero;
			// Each value grows by the tuning's percentage for that stat. Example: armor 100 with
			// tuning armor 20 gives 100 + 100*20/100 = 120.
			a.armor = a.armor + a.armor * (double)selectedcamo.armor/100;
			a.seekpower = a.seekpower + a.seekpower * (double)selectedcamo.seekpower/100;
			a.camouflage = a.camouflage + a.camouflage * (double)selectedcamo.camouflage/100;
			a.battery = a.battery + a.battery * (double)selectedcamo.battery/100;
			a.frequency = a.frequency + a.frequency * (double)selectedcamo.frequency/100;

			// A positive maxParamPercent then scales all five values again. Example: 120 with
			// maxParamPercent 10 gives 120 * 1.1 = 132.
			if(this.selectedcamo.maxParamPercent > 0)
			{
				a.armor = a.armor * (1 + (double)this.selectedcamo.maxParamPercent / 100);
				a.seekpower = a.seekpower* (1 + (double)this.selectedcamo.maxParamPercent / 100);
				a.battery = a.battery * (1 + (double)this.selectedcamo.maxParamPercent / 100);
				a.camouflage = a.camouflage * (1 + (double)this.selectedcamo.maxParamPercent / 100);
				a.frequency = a.frequency * (1 + (double)this.selectedcamo.maxParamPercent / 100);
			}

			this.SetStats(a.armor,
			              a.seekpower,
			              a.camouflage,
			              a.battery,
			              a.frequency,false,false);
		}
	}
	
	
	/// <summary>
	/// Recomputes the active helmet through Helmets and shows its attributes with applyEasy true,
	/// which sets each stat bar's apply flag.
	/// </summary>
	public void ApplyStats()
	{
		Helmets.RecaculateAttributes(this.activeHelmet);
		this.SetStats(this.activeHelmet.attributes.armor,this.activeHelmet.attributes.seekpower,this.activeHelmet.attributes.camouflage,this.activeHelmet.attributes.battery,this.activeHelmet.attributes.frequency,false,true);
	}
	
	/// <summary>
	/// Destroys every child of infoBlock. Unity's Destroy takes effect at the end of the frame, so
	/// the old labels still exist while SetupInfoBlock builds the new ones.
	/// </summary>
	void ClearInfoBlock ()
	{
		foreach(Transform t in this.infoBlock)
		{
			Destroy(t.gameObject);
		}
	}
	
	/// <summary>
	/// Builds a horizontal row of labels in infoBlock, one per non-zero bonus or matching special
	/// value, each placed at the running offset. Afterwards the whole row is centred and kept left
	/// of the action buttons.
	/// </summary>
	void SetupInfoBlock (Tunings.Tuning camo)
	{		
		// Fixed gaps added to each label's width: b after the icon and a after the text.
		float a = 35f, b = 40.54193f;
		float offset = 0;
		
		if(camo.dollars != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("MenuCash");
			// Positive values get a prefix that ends in "+"; negative values get another prefix
			// and keep their own minus sign.
			string sg = camo.dollars > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("DOLLARS")) + " " +sg+ camo.dollars.ToString()+ (camo.dollarsPercent ? "%" : string.Empty);
			// maxChars is set to the text length before Commit so the mesh has room for the whole
			// string.
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			// Advances the offset by icon width + b + text width + a. Example: icon 50 and text
			// 100 give 50 + 40.54193 + 100 + 35 = 225.54193.
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.crystals != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("MenuDiamond");
			string sg = camo.crystals > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("CRYSTALS")) + " " +sg+ camo.crystals.ToString()+ (camo.crystalsPercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.rankpoints != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("rankpoints_icon2");
			stat.icon.color = new Color(1f,0.7019f,0f,1f);
			string sg = camo.rankpoints > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("RANKPOINTS_LABEL")) + " " +sg+ camo.rankpoints.ToString()+ (camo.rankpointsPercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.experience != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("xp_icon");
			stat.icon.color = new Color(1f,0.7019f,0f,1f);
			string sg = camo.experience > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("XP_LABEL")) + " " +sg+ camo.experience.ToString()+ (camo.experiencePercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.stamina != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("staminaicon");
			stat.icon.color = new Color(1f,0.7019f,0f,1f);
			string sg = camo.stamina > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			// Unlike the entries above, stamina never gets a "%" suffix.
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("MENU_STAMINA_LABEL")) + " " +sg+ camo.stamina.ToString();
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		// Special labels have their icon hidden and show only localized text, some filled with
		// ServerData values. Each string comparison is separate, but one special value can match
		// only one of them.
		if(camo.special == "BOT_INVIS")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_BOT_INVIS")) ;
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			// The icon is inactive, but its bounds are still added to the offset.
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "HP_REGEN")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("TUNING_HP_REGEN")),ServerData.MASK_HP_REGEN.ToString());
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "NEW_GAME")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_NEW_GAME")) ;
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "RADIOACTIVE")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("TUNING_RADIOACTIVE")),ServerData.MASK_DOT_PERCENT.ToString(),ServerData.MASK_DOT_TIME.ToString());
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "RESPAWN")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_INSTANTRESPAWN")) ;
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "ALL_IN_ONE")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_ALL_IN_ONE")) ;
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "JOKER")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_JOKER")) ;
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "HEAD_DEF")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("TUNING_HEAD_DEF")),ServerData.MASK_HEAD_DEF.ToString());
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "QUEST")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_QUEST")) ;
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.special == "SERIES")
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.headshotDamagePercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_SERIES")) ;
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		// The all-parameters label always ends in "%" and is the same percentage CalculateStats
		// applies to every stat.
		if(camo.maxParamPercent != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string sg = camo.maxParamPercent >= 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("ALL_PARAMETERS_LABEL")) + " " +sg+ camo.maxParamPercent + "%";
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.damage != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconSpread");
			string sg = camo.damage > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_DAMAGE")) + " " +sg+ camo.damage.ToString()+ (camo.damagePercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}			
		if(camo.speed != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconSpeed");
			string sg = camo.speed > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_SPEED")) + " " +sg+ camo.speed.ToString()+ (camo.speedPercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.zoom != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconZoom");
			string sg = camo.zoom > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_ZOOM")) + " " +sg+ camo.zoom.ToString()+ (camo.zoomPercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.stability != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconStability");
			string sg = camo.stability > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_STABILITY")) + " " +sg+ camo.stability.ToString()+ (camo.stabilityPercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.amount != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconAmount");
			string sg = camo.amount > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_AMOUNT")) + " " +sg+ camo.amount.ToString()+(camo.amountPercent ? "%" : string.Empty);
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}
		if(camo.battery != 0)
		{
			GameObject newObj = Instantiate(this.paintStatPrefab) as GameObject;
			newObj.transform.parent = this.infoBlock.transform;
			newObj.transform.localPosition = new Vector3(offset,0,0f);
			MenuPaintStat stat = newObj.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("battery");
			string sg = camo.battery > 0 ? "^C82bc0bFF+" : "^Cbc0b0bFF";
			// Battery is always shown as a percentage, matching how CalculateStats applies it.
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("HELMET_PARTS_SPECIAL")) + " " +sg+ camo.battery.ToString()+"%";
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			offset += stat.icon.GetBounds().size.x + b+ stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + a;
		}

		// Centres the row on its total width and shifts it 33 to the right. Example: offset 225.54
		// gives xoffset -79.77.
		float xoffset = offset / 2 * -1f +33f;
		// Available width, derived from the buttons' x position. Example: buttons at x 500 give
		// (500 - 380) * 2 = 240.
		float maxframe = (this.buttons.transform.localPosition.x - 380)*2;

		// A row wider than that moves left by half the excess plus 30. Example: offset 300 with
		// maxframe 240 gives xoffset -150 + 33 - 60 = -177.
		if(offset > maxframe)
		{
			xoffset -= (offset - maxframe)/2 + 30;
		}

		// xoffset never goes further left than -(buttons x + 50), -550 for buttons at 500.
		if(xoffset < -(this.buttons.transform.localPosition.x + 50))
		{
			xoffset = -(this.buttons.transform.localPosition.x + 50);
		}
		this.infoBlock.localPosition = new Vector3(xoffset,this.infoBlock.localPosition.y,this.infoBlock.localPosition.z);
	}
	
	
	/// <summary>
	/// Reports the screen name to the GA logger on every frame while the screen is active.
	/// </summary>
	void Update()
	{
		GA.LogScreen ("Helmet Aero");
	}
	
	/// <summary>
	/// Writes the five values, cast to float, into the stat bars named damage, speed, zoom,
	/// stability and amount, in that order. applyPermament commits each value as the bar's
	/// baseline. applyEasy only ever sets the apply flag to true; passing false leaves it
	/// unchanged.
	/// </summary>
	void SetStats (double damage,double speed,double zoom,double stability,double amount,bool applyPermament,bool applyEasy)
	{
		this.stats.damage.GetComponent<MenuUpgradeStat>().current = (float)damage;
		if(applyPermament) this.stats.damage.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) this.stats.damage.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		this.stats.speed.GetComponent<MenuUpgradeStat>().current = (float)speed;
		if(applyPermament) this.stats.speed.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) this.stats.speed.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		this.stats.zoom.GetComponent<MenuUpgradeStat>().current = (float)zoom;
		if(applyPermament) this.stats.zoom.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) this.stats.zoom.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		this.stats.stability.GetComponent<MenuUpgradeStat>().current = (float)stability;		
		if(applyPermament) this.stats.stability.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) this.stats.stability.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		this.stats.amount.GetComponent<MenuUpgradeStat>().current = (float)amount;		
		if(applyPermament) this.stats.amount.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		if(applyEasy) this.stats.amount.GetComponent<MenuUpgradeStat>().apply = applyEasy;
	}
	
}
