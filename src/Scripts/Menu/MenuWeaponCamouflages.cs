/*
 * Drives the weapon camouflage screen. Selecting a camo button in the bottom scroll looks up that
 * camo's tuning for the active weapon, writes its name and battle count, rebuilds a row of bonus
 * chips, picks which action button to show, switches the displayed model and previews the
 * resulting stats. Stats reach five MenuUpgradeStat widgets through SetStats, either as the
 * weapon's installed attributes or as a preview built from the attributes without camo. Camo
 * textures arrive through download callbacks that swap between a loading block and the model and
 * then paint the weapon's direct child parts. Update runs a slide-out, swap and slide-in animation
 * on the model, driven by animStatus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuWeaponCamouflages : MenuCamouflages
{
	public tk2dTextMesh namecamo;

	public MenuUpgradeStats stats;

	public LoadingBundle weaponLoadingBundle;

	public LoadingBundle camoweaponLoadingBundle;

	public GameObject loader;

	public MenuWeaponLights lights;

	/// <summary>
	/// Multiplied by Time.deltaTime to give the SmoothDamp smooth time in Update, so a larger value
	/// makes the slide slower.
	/// </summary>
	public float switchSpeed = 3f;

	public Transform model;

	public Menu3DElementInputRotate inputRotate;

	public MenuWeaponLoaded menuWeaponLoaded;

	public GameObject modelBlock;

	public GameObject camoBlock;

	public Transform infoBlock;

	public GameObject paintStatPrefab;

	/// <summary>
	/// The last transform passed to OnBottomItemSelect, kept so that OnDownloadError can replay
	/// that selection.
	/// </summary>
	private Transform lastselectedtransform;

	/// <summary>
	/// Update moves this from hiding to showing once the model reaches the right edge, then from
	/// showing to idle once the model is back at x 0. In idle, Update does nothing.
	/// </summary>
	public MenuWeaponCamouflages.AnimStatus animStatus;

	/// <summary>
	/// A single-slot array holding the SmoothDamp velocity. It is passed by ref and shared by the
	/// hiding and showing phases, so the speed carries over from frame to frame.
	/// </summary>
	private float[] velo = new float[1];

	/// <summary>
	/// Textures of the selected camo bundle. OnDownloadedCamo fills them and SetupCamo reads them,
	/// and their count decides whether OnDownloadedWeapon paints anything.
	/// </summary>
	private Tunings.BundleOptions selectedcamobundle;

	/// <summary>
	/// Unity runs OnEnable before Start, so activeWeapon has already been fetched here when item is
	/// weapon. A camo_type of 0 counts as no camo installed and scrolls to element 1 instead. The
	/// OnPoseChange subscription routes each pose change of the bottom scroll into
	/// OnBottomItemSelect.
	/// </summary>
	private void Start()
	{
		this.bottomNavigator.OnPoseChange += new BottomScroll.OnPoseChangeDelegate(this.OnBottomItemSelect);
		if (this.item == SniperArena.Items.weapon)
		{
			if (this.activeWeapon.camo_type != 0)
			{
				this.bottomNavigator.GoToCamoElement(this.activeWeapon.camo_type);
			}
			else
			{
				this.bottomNavigator.GoToCamoElement(1);
			}
		}
		if (this.item == SniperArena.Items.weapon)
		{
			this.SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, true, false);
		}
		this.weaponLoadingBundle.OnDownloadError += new LoadingBundle.OnDownloadDgt(this.OnDownloadError);
	}

	/// <summary>
	/// Clears Unity's asset bundle cache, then replays the last selection. That replay runs
	/// StopDownload and SwitchWeapon again for the same camo.
	/// </summary>
	private void OnDownloadError()
	{
		Caching.CleanCache();
		this.OnBottomItemSelect(this.lastselectedtransform);
	}

	/// <summary>
	/// Runs on every enable. It refetches the active weapon, recalculates its attributes, shows
	/// them as permanent values and loads its model with the installed camo. It then scrolls to
	/// that camo and refreshes the lock icons, in that order. With a camo installed, the installed
	/// button shows the remaining battles.
	/// </summary>
	private void OnEnable()
	{
		this.bottomNavigator.UnLockScroll();
		if (this.item == SniperArena.Items.weapon)
		{
			this.activeWeapon = Weapons.GetActiveWeapon();
			this.activeWeapon.RecaculateAttributes();
			if (this.item == SniperArena.Items.weapon)
			{
				this.SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, true, false);
			}
			this.menuWeaponLoaded.SwitchWeapon(this.activeWeapon.type, this.activeWeapon.camo_type);
			if (this.activeWeapon.camo_type != 0)
			{
				this.bottomNavigator.GoToCamoElement(this.activeWeapon.camo_type);
			}
			else
			{
				this.bottomNavigator.GoToCamoElement(1);
			}
			this.LockBottomButtons();
			if (this.activeWeapon.camo_type != 0)
			{
				this.buttons.SetButtonText(this.buttons.installed, string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), this.activeWeapon.camo_leftuses));
			}
		}
	}

	/// <summary>
	/// For each bottom element, finds the first child named Icon and shows that child's first child
	/// when the camo's requirements are unmet and the server grants no reward for it. Any nonzero
	/// reward hides it even when requirements are unmet. A missing tuning only logs an error and
	/// leaves the icon as it was.
	/// </summary>
	public override void LockBottomButtons()
	{
		foreach (Transform current in this.bottomNavigator.elements)
		{
			int camotype = current.GetComponent<MenuWeaponCamoBtn>().camotype;
			foreach (Transform child in current)
			{
				if (child.name == "Icon")
				{
					Tunings.Tuning tuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo, this.activeWeapon.type, camotype);
					if (tuning != null)
					{
						if (!tuning.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.WeaponCamo, tuning.tuningType) == 0)
						{
							child.GetChild(0).gameObject.SetActive(true);
						}
						else
						{
							child.GetChild(0).gameObject.SetActive(false);
						}
					}
					else
					{
						Debug.LogError("Camo not found");
					}
					break;
				}
			}
		}
	}

	private void OnDisable()
	{
		Tunings.UnloadUnusedTunings();
	}

	/// <summary>
	/// Callback once a weapon model has loaded. It paints the model only if camo textures are
	/// already held; otherwise painting is left to OnDownloadedCamo.
	/// </summary>
	private void OnDownloadedWeapon(int weaponType, GameObject weapon)
	{
		if (this.selectedcamobundle.tex2D.Count != 0)
		{
			this.SetupCamo(weapon);
		}
	}

	/// <summary>
	/// Hides the model and shows the camo loading block until OnDownloadedCamo reverses the swap.
	/// </summary>
	private void OnStartCamoDownload()
	{
		this.modelBlock.SetActive(false);
		this.camoBlock.SetActive(true);
	}

	/// <summary>
	/// Stores the downloaded textures, then paints only the model child whose name equals the
	/// active weapon name exactly. The first match ends the search.
	/// </summary>
	private void OnDownloadedCamo(List<Texture2D> objects)
	{
		this.camoBlock.SetActive(false);
		this.modelBlock.SetActive(true);
		this.selectedcamobundle.tex2D = objects;
		foreach (Transform child in this.model)
		{
			if (child.name == this.activeWeapon.name)
			{
				this.SetupCamo(child.gameObject);
				break;
			}
		}
	}

	/// <summary>
	/// Picks the first texture whose name contains the selected camo's name. It sets that texture
	/// as _MainTex on the material of each direct child of weapon; deeper descendants are not
	/// visited. In Unity, reading renderer.material gives each part its own material instance, so
	/// the shared material is not changed.
	/// </summary>
	private void SetupCamo(GameObject weapon)
	{
		Texture texture = new Texture();
		foreach (Texture2D current in this.selectedcamobundle.tex2D)
		{
			if (current.name.Contains(this.selectedcamo.name))
			{
				texture = current;
				break;
			}
		}
		foreach (Transform part in weapon.transform)
		{
			if (part.renderer.material != null)
			{
				part.renderer.material.SetTexture("_MainTex", texture);
			}
		}
	}

	/// <summary>
	/// Handles a stop on a bottom button. It stores the transform, resolves the camo tuning, writes
	/// the name and battle text, rebuilds the chip row, chooses the action button, reloads the
	/// model with the previewed camo and previews the stats. A null transform, a missing button
	/// component, no active weapon or no matching camo ends the call early.
	/// </summary>
	private void OnBottomItemSelect(Transform t)
	{
		if (t == null)
		{
			return;
		}
		// Stored before the later early returns, so a download error can replay this selection
		// even if it stopped below.
		this.lastselectedtransform = t;
		if (this.item == SniperArena.Items.weapon)
		{
			this.lights.SetLightsOne();
			this.selectedelement = t.GetComponent<MenuWeaponCamoBtn>();
			if (this.selectedelement == null || this.activeWeapon == null)
			{
				return;
			}
			this.selectedcamo = Tunings.GetCamouflage(this.activeWeapon.type, this.selectedelement.camotype);
			if (this.selectedcamo == null)
			{
				return;
			}
			if (SniperArena.APP_DEBUGMODE)
			{
				Debug.Log("Selected camo " + this.selectedcamo.name + " weapon " + this.activeWeapon.name);
			}
			// A positive reward count replaces max_uses in the battles text. For example, max_uses
			// 20 with a reward of 5 shows 5.
			int tuningReward = ServerData.GetTuningReward(this.selectedcamo.tuningGroup, this.selectedcamo.tuningType);
			this.namecamo.text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_" + this.selectedelement.camotype)) + " ";
			// A max_uses above 10000 is shown as unlimited, here and in the installed button text
			// below.
			if (this.selectedcamo.max_uses > 10000)
			{
				this.namecamo.text += Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
			}
			else
			{
				this.namecamo.text += string.Format(Localization.GetTranslationForWord(Localization.GetWord("CAMO_FOR_BATTLES")), (tuningReward <= 0) ? this.selectedcamo.max_uses : tuningReward);
			}
			this.ClearInfoBlock();
			this.SetupInfoBlock(this.selectedcamo);
			// A camo counts as locked only when its requirements are unmet and no reward exists.
			// The required button is then chosen in precedence order: tuning, then veteran, then
			// max part, then the generic one.
			if (!this.selectedcamo.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.WeaponCamo, this.selectedcamo.tuningType) == 0)
			{
				if (this.selectedcamo.tuning_required != 0)
				{
					this.buttons.ShowButton(this.buttons.requiredTuning, null);
				}
				else if (this.selectedcamo.veteran_required)
				{
					this.buttons.ShowButton(this.buttons.requiredVeteran, null);
				}
				else if (this.selectedcamo.maxpart_required)
				{
					this.buttons.ShowButton(this.buttons.requiredMaxPart, null);
				}
				else
				{
					this.buttons.ShowButton(this.buttons.required, null);
				}
			}
			else if (this.activeWeapon.camo_type != this.selectedcamo.tuningType)
			{
				this.buttons.ShowButton(this.buttons.upgrade, (ServerData.GetTuningReward(Tunings.TuningGroups.WeaponCamo, this.selectedcamo.tuningType) == 0) ? null : "FREE");
			}
			else
			{
				string leftuses;
				if (this.selectedcamo.max_uses > 10000)
				{
					leftuses = Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
				}
				else
				{
					leftuses = string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), this.activeWeapon.camo_leftuses);
				}
				this.buttons.ShowButton(this.buttons.installed, leftuses);
			}
			// Any running download is stopped before the model is switched to the previewed camo,
			// so an earlier selection's download does not continue alongside the new one.
			this.menuWeaponLoaded.StopDownload();
			this.menuWeaponLoaded.SwitchWeapon(this.activeWeapon.type, this.selectedcamo.tuningType);
			// Attributes are recalculated before CalculateStats, which reads them when the
			// selected camo is the installed one.
			this.activeWeapon.RecaculateAttributes();
			this.CalculateStats();
		}
	}

	/// <summary>
	/// Shows the installed attributes as permanent when the selected camo is already installed.
	/// Otherwise it builds a preview from attributesWithoutCamo plus the selected camo's bonuses
	/// and shows it without applying it.
	/// </summary>
	private void CalculateStats()
	{
		if (this.item == SniperArena.Items.weapon)
		{
			if (this.activeWeapon.camo_type == this.selectedcamo.tuningType)
			{
				this.SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, true, false);
			}
			else
			{
				WeaponAttributes weaponAttributes = new WeaponAttributes();
				weaponAttributes = this.activeWeapon.attributesWithoutCamo;
				// Each bonus is either flat or a percentage of the current value. For example,
				// base damage 80 with a damage bonus of 10 gives 90 when flat, or 88 with
				// damagePercent.
				weaponAttributes.damage += ((!this.selectedcamo.damagePercent) ? this.selectedcamo.damage : (weaponAttributes.damage * this.selectedcamo.damage / 100.0));
				weaponAttributes.speed += ((!this.selectedcamo.speedPercent) ? this.selectedcamo.speed : (weaponAttributes.speed * this.selectedcamo.speed / 100.0));
				weaponAttributes.zoom += ((!this.selectedcamo.zoomPercent) ? this.selectedcamo.zoom : (weaponAttributes.zoom * this.selectedcamo.zoom / 100.0));
				weaponAttributes.stability += ((!this.selectedcamo.stabilityPercent) ? this.selectedcamo.stability : (weaponAttributes.stability * this.selectedcamo.stability / 100.0));
				weaponAttributes.amount += ((!this.selectedcamo.amountPercent) ? this.selectedcamo.amount : (weaponAttributes.amount * this.selectedcamo.amount / 100.0));
				// maxParamPercent raises the five shown stats and bulletSpeed and lowers fireSpeed
				// and reloadSpeed. With 5, damage 88 becomes 92.4 and fireSpeed is multiplied by
				// 0.95. Only damage, speed, zoom, stability and amount reach SetStats.
				if (this.selectedcamo.maxParamPercent > 0)
				{
					weaponAttributes.damage *= 1.0 + (double)this.selectedcamo.maxParamPercent / 100.0;
					weaponAttributes.speed *= 1.0 + (double)this.selectedcamo.maxParamPercent / 100.0;
					weaponAttributes.stability *= 1.0 + (double)this.selectedcamo.maxParamPercent / 100.0;
					weaponAttributes.zoom *= 1.0 + (double)this.selectedcamo.maxParamPercent / 100.0;
					weaponAttributes.amount *= 1.0 + (double)this.selectedcamo.maxParamPercent / 100.0;
					weaponAttributes.fireSpeed *= 1.0 - (double)this.selectedcamo.maxParamPercent / 100.0;
					weaponAttributes.reloadSpeed *= 1.0 - (double)this.selectedcamo.maxParamPercent / 100.0;
					weaponAttributes.bulletSpeed *= 1.0 + (double)this.selectedcamo.maxParamPercent / 100.0;
				}
				this.SetStats(weaponAttributes.damage, weaponAttributes.speed, weaponAttributes.zoom, weaponAttributes.stability, weaponAttributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, false, false);
			}
		}
	}

	/// <summary>
	/// Recalculates attributes for the current weapon, then shows activeWeapon's attributes with
	/// applyEasy. That sets each widget's apply flag instead of calling ApplyChangesPermanent.
	/// </summary>
	public override void ApplyStats()
	{
		if (this.item == SniperArena.Items.weapon)
		{
			Weapons.RecaculateAttributes(this.GetCurrentWeapon());
			this.SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, false, true);
		}
	}

	/// <summary>
	/// In Unity, Destroy takes effect at the end of the frame, so old chips are still children
	/// while SetupInfoBlock adds new ones. The new row's width counts only the new chips.
	/// </summary>
	private void ClearInfoBlock()
	{
		foreach (Transform child in this.infoBlock)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Adds one chip for each nonzero bonus, in a fixed order. Each chip is placed at the running
	/// width, which then grows by the icon width, the 40.54-unit icon gap, the estimated text width
	/// and 35 spacing. A positive value gets one colour code and a plus sign; zero or negative gets
	/// the other code. Percent flags append a %.
	/// </summary>
	private void SetupInfoBlock(Tunings.Tuning camo)
	{
		float spacing = 35f;
		float iconGap = 40.54193f;
		float width = 0f;
		if (camo.dollars != 0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("MenuCash");
			string valuePrefix = (camo.dollars <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("DOLLARS")) + " " + valuePrefix + camo.dollars.ToString() + ((!camo.dollarsPercent) ? string.Empty : "%");
			// maxChars is set to the exact text length, so the mesh holds the whole string when
			// Commit rebuilds it.
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.crystals != 0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("MenuDiamond");
			string valuePrefix = (camo.crystals <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("CRYSTALS")) + " " + valuePrefix + camo.crystals.ToString() + ((!camo.crystalsPercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.rankpoints != 0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("rankpoints_icon2");
			// Rank points, experience and stamina share this orange tint on their icons; the other
			// chips keep the prefab's colour.
			stat.icon.color = new Color(1f, 0.7019f, 0f, 1f);
			string valuePrefix = (camo.rankpoints <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("RANKPOINTS_LABEL")) + " " + valuePrefix + camo.rankpoints.ToString() + ((!camo.rankpointsPercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.experience != 0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("xp_icon");
			stat.icon.color = new Color(1f, 0.7019f, 0f, 1f);
			string valuePrefix = (camo.experience <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("XP_LABEL")) + " " + valuePrefix + camo.experience.ToString() + ((!camo.experiencePercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.stamina != 0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("staminaicon");
			stat.icon.color = new Color(1f, 0.7019f, 0f, 1f);
			string valuePrefix = (camo.stamina <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			// Stamina has no percent flag, so its value is always shown as a plain number.
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("MENU_STAMINA_LABEL")) + " " + valuePrefix + camo.stamina.ToString();
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.headshotDamagePercent != 0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			// The headshot chip hides its icon and shows only the label, with no number.
			stat.icon.gameObject.SetActive(false);
			string valuePrefix = (camo.headshotDamagePercent < 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_1SHOTKILL"));
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.maxParamPercent != 0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.gameObject.SetActive(false);
			string valuePrefix = (camo.maxParamPercent < 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			// maxParamPercent is always shown with a % sign.
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("ALL_PARAMETERS_LABEL")) + " " + valuePrefix + camo.maxParamPercent + "%";
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.damage != 0.0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconSpread");
			string valuePrefix = (camo.damage <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_DAMAGE")) + " " + valuePrefix + camo.damage.ToString() + ((!camo.damagePercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.speed != 0.0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconSpeed");
			string valuePrefix = (camo.speed <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_SPEED")) + " " + valuePrefix + camo.speed.ToString() + ((!camo.speedPercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.zoom != 0.0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconZoom");
			string valuePrefix = (camo.zoom <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_ZOOM")) + " " + valuePrefix + camo.zoom.ToString() + ((!camo.zoomPercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.stability != 0.0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconStability");
			string valuePrefix = (camo.stability <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_STABILITY")) + " " + valuePrefix + camo.stability.ToString() + ((!camo.stabilityPercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		if (camo.amount != 0.0)
		{
			GameObject statObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			statObject.transform.parent = this.infoBlock.transform;
			statObject.transform.localPosition = new Vector3(width, 0f, 0f);
			MenuPaintStat stat = statObject.GetComponent<MenuPaintStat>();
			stat.icon.SetSprite("IconAmount");
			string valuePrefix = (camo.amount <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			stat.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_AMOUNT")) + " " + valuePrefix + camo.amount.ToString() + ((!camo.amountPercent) ? string.Empty : "%");
			stat.textMesh.maxChars = stat.textMesh.text.Length;
			stat.textMesh.Commit();
			width += stat.icon.GetBounds().size.x + iconGap + stat.textMesh.GetEstimatedMeshBoundsForString(stat.textMesh.text).size.x + spacing;
		}
		Transform infoBlockTransform = this.infoBlock;
		Vector3 localPosition = this.infoBlock.localPosition;
		// Centres the row around the block's origin, shifted right by 33. For example, a width of
		// 300 gives x = -150 + 33 = -117.
		float x = width / 2f * -1f + 33f;
		Vector3 localPosition2 = this.infoBlock.localPosition;
		float y = localPosition2.y;
		Vector3 localPosition3 = this.infoBlock.localPosition;
		infoBlockTransform.localPosition = new Vector3(x, y, localPosition3.z);
	}

	private void Update()
	{
		GA.LogScreen("Weapon Camouflage");
		if (this.animStatus == MenuWeaponCamouflages.AnimStatus.hiding)
		{
			Transform modelTransform = this.model.transform;
			Vector3 localPosition = this.model.transform.localPosition;
			// Eases x toward 150 using the shared velocity, with a smooth time of switchSpeed
			// times the frame time.
			localPosition.x = Mathf.SmoothDamp(localPosition.x, 150f, ref this.velo[0], this.switchSpeed * Time.deltaTime);
			Transform transform2 = this.model.transform;
			Vector3 localPosition2 = this.model.transform.localPosition;
			float y = localPosition2.y;
			Vector3 localPosition3 = this.model.transform.localPosition;
			modelTransform.localPosition = new Vector3(localPosition.x, y, localPosition3.z);
			Vector3 localPosition4 = this.model.transform.localPosition;
			// Reaching 149 counts as arrival, so the phase does not wait out SmoothDamp's slow
			// final approach. The model then jumps to -150 to re-enter from the opposite side.
			if (localPosition4.x >= 149f)
			{
				Transform transform3 = this.model.transform;
				float x = -150f;
				Vector3 localPosition5 = this.model.transform.localPosition;
				float y2 = localPosition5.y;
				Vector3 localPosition6 = this.model.transform.localPosition;
				transform3.localPosition = new Vector3(x, y2, localPosition6.z);
				if (this.item == SniperArena.Items.weapon)
				{
					string name = this.activeWeapon.name;
					foreach (Transform transform4 in this.model)
					{
						// Removing (Clone) lets instantiated copies match. Only children whose
						// names contain the active weapon name stay active.
						if (!transform4.name.Replace("(Clone)", string.Empty).Contains(name))
						{
							transform4.gameObject.SetActive(false);
						}
						else
						{
							transform4.gameObject.SetActive(true);
						}
					}
				}
				this.animStatus = MenuWeaponCamouflages.AnimStatus.showing;
			}
		}
		// Not an else: in the frame that switches to showing, the model also takes its first step
		// back toward 0.
		if (this.animStatus == MenuWeaponCamouflages.AnimStatus.showing)
		{
			Transform transform5 = this.model.transform;
			Vector3 localPosition7 = this.model.transform.localPosition;
			transform5.localPosition = new Vector3(Mathf.SmoothDamp(localPosition7.x, 0f, ref this.velo[0], this.switchSpeed * Time.deltaTime), this.model.transform.localPosition.y, this.model.transform.localPosition.z);
			// Within 1 unit of 0 the model snaps to exactly 0 and the animation ends.
			if (this.model.transform.localPosition.x >= -1f)
			{
				this.model.transform.localPosition = new Vector3(0f, this.model.transform.localPosition.y, this.model.transform.localPosition.z);
				this.animStatus = MenuWeaponCamouflages.AnimStatus.idle;
			}
		}
	}

	/// <summary>
	/// Hides the base SetStats. For each of the five widgets it sets the current value first, then
	/// calls ApplyChangesPermanent when applyPermament is true. It sets apply only when applyEasy
	/// is true, so a false never clears that flag. The headshoot parameter receives the handling
	/// type; the damage widget's headshot value comes from that WeaponHandling tuning, or 0 when
	/// none exists.
	/// </summary>
	private new void SetStats(double damage, double speed, double zoom, double stability, double amount, int weapon_type, int headshoot, bool applyPermament, bool applyEasy)
	{
		this.stats.damage.GetComponent<MenuUpgradeStat>().current = (float)damage;
		if (applyPermament)
		{
			this.stats.damage.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		}
		if (applyEasy)
		{
			this.stats.damage.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		}
		Tunings.Tuning tuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, weapon_type, headshoot);
		if (tuning != null)
		{
			this.stats.damage.GetComponent<MenuUpgradeStat>().headshot = tuning.headshotDamagePercent;
		}
		else
		{
			this.stats.damage.GetComponent<MenuUpgradeStat>().headshot = 0;
		}
		this.stats.speed.GetComponent<MenuUpgradeStat>().current = (float)speed;
		if (applyPermament)
		{
			this.stats.speed.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		}
		if (applyEasy)
		{
			this.stats.speed.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		}
		this.stats.zoom.GetComponent<MenuUpgradeStat>().current = (float)zoom;
		if (applyPermament)
		{
			this.stats.zoom.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		}
		if (applyEasy)
		{
			this.stats.zoom.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		}
		this.stats.stability.GetComponent<MenuUpgradeStat>().current = (float)stability;
		if (applyPermament)
		{
			this.stats.stability.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		}
		if (applyEasy)
		{
			this.stats.stability.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		}
		this.stats.amount.GetComponent<MenuUpgradeStat>().current = (float)amount;
		if (applyPermament)
		{
			this.stats.amount.GetComponent<MenuUpgradeStat>().ApplyChangesPermanent();
		}
		if (applyEasy)
		{
			this.stats.amount.GetComponent<MenuUpgradeStat>().apply = applyEasy;
		}
	}

	public enum AnimStatus
	{
		idle,
		hiding,
		showing
	}
}
