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

	public float switchSpeed = 3f;

	public Transform model;

	public Menu3DElementInputRotate inputRotate;

	public MenuWeaponLoaded menuWeaponLoaded;

	public GameObject modelBlock;

	public GameObject camoBlock;

	public Transform infoBlock;

	public GameObject paintStatPrefab;

	private Transform lastselectedtransform;

	public MenuWeaponCamouflages.AnimStatus animStatus;

	private float[] velo = new float[1];

	private Tunings.BundleOptions selectedcamobundle;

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

	private void OnDownloadError()
	{
		Caching.CleanCache();
		this.OnBottomItemSelect(this.lastselectedtransform);
	}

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

	public override void LockBottomButtons()
	{
		foreach (Transform current in this.bottomNavigator.elements)
		{
			int camotype = current.GetComponent<MenuWeaponCamoBtn>().camotype;
			foreach (Transform transform in current)
			{
				if (transform.name == "Icon")
				{
					Tunings.Tuning tuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo, this.activeWeapon.type, camotype);
					if (tuning != null)
					{
						if (!tuning.IsRequirementsMet() && ServerData.GetTuningReward(Tunings.TuningGroups.WeaponCamo, tuning.tuningType) == 0)
						{
							transform.GetChild(0).gameObject.SetActive(true);
						}
						else
						{
							transform.GetChild(0).gameObject.SetActive(false);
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

	private void OnDownloadedWeapon(int weaponType, GameObject weapon)
	{
		if (this.selectedcamobundle.tex2D.Count != 0)
		{
			this.SetupCamo(weapon);
		}
	}

	private void OnStartCamoDownload()
	{
		this.modelBlock.SetActive(false);
		this.camoBlock.SetActive(true);
	}

	private void OnDownloadedCamo(List<Texture2D> objects)
	{
		this.camoBlock.SetActive(false);
		this.modelBlock.SetActive(true);
		this.selectedcamobundle.tex2D = objects;
		foreach (Transform transform in this.model)
		{
			if (transform.name == this.activeWeapon.name)
			{
				this.SetupCamo(transform.gameObject);
				break;
			}
		}
	}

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
		foreach (Transform transform in weapon.transform)
		{
			if (transform.renderer.material != null)
			{
				transform.renderer.material.SetTexture("_MainTex", texture);
			}
		}
	}

	private void OnBottomItemSelect(Transform t)
	{
		if (t == null)
		{
			return;
		}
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
			int tuningReward = ServerData.GetTuningReward(this.selectedcamo.tuningGroup, this.selectedcamo.tuningType);
			this.namecamo.text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_" + this.selectedelement.camotype)) + " ";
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
			this.menuWeaponLoaded.StopDownload();
			this.menuWeaponLoaded.SwitchWeapon(this.activeWeapon.type, this.selectedcamo.tuningType);
			this.activeWeapon.RecaculateAttributes();
			this.CalculateStats();
		}
	}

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
				weaponAttributes.damage += ((!this.selectedcamo.damagePercent) ? this.selectedcamo.damage : (weaponAttributes.damage * this.selectedcamo.damage / 100.0));
				weaponAttributes.speed += ((!this.selectedcamo.speedPercent) ? this.selectedcamo.speed : (weaponAttributes.speed * this.selectedcamo.speed / 100.0));
				weaponAttributes.zoom += ((!this.selectedcamo.zoomPercent) ? this.selectedcamo.zoom : (weaponAttributes.zoom * this.selectedcamo.zoom / 100.0));
				weaponAttributes.stability += ((!this.selectedcamo.stabilityPercent) ? this.selectedcamo.stability : (weaponAttributes.stability * this.selectedcamo.stability / 100.0));
				weaponAttributes.amount += ((!this.selectedcamo.amountPercent) ? this.selectedcamo.amount : (weaponAttributes.amount * this.selectedcamo.amount / 100.0));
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

	public override void ApplyStats()
	{
		if (this.item == SniperArena.Items.weapon)
		{
			Weapons.RecaculateAttributes(this.GetCurrentWeapon());
			this.SetStats(this.activeWeapon.attributes.damage, this.activeWeapon.attributes.speed, this.activeWeapon.attributes.zoom, this.activeWeapon.attributes.stability, this.activeWeapon.attributes.amount, this.activeWeapon.type, this.activeWeapon.handling_type, false, true);
		}
	}

	private void ClearInfoBlock()
	{
		foreach (Transform transform in this.infoBlock)
		{
			UnityEngine.Object.Destroy(transform.gameObject);
		}
	}

	private void SetupInfoBlock(Tunings.Tuning camo)
	{
		float num = 35f;
		float num2 = 40.54193f;
		float num3 = 0f;
		if (camo.dollars != 0)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject.transform.parent = this.infoBlock.transform;
			gameObject.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component = gameObject.GetComponent<MenuPaintStat>();
			component.icon.SetSprite("MenuCash");
			string text = (camo.dollars <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("DOLLARS")) + " " + text + camo.dollars.ToString() + ((!camo.dollarsPercent) ? string.Empty : "%");
			component.textMesh.maxChars = component.textMesh.text.Length;
			component.textMesh.Commit();
			num3 += component.icon.GetBounds().size.x + num2 + component.textMesh.GetEstimatedMeshBoundsForString(component.textMesh.text).size.x + num;
		}
		if (camo.crystals != 0)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject2.transform.parent = this.infoBlock.transform;
			gameObject2.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component2 = gameObject2.GetComponent<MenuPaintStat>();
			component2.icon.SetSprite("MenuDiamond");
			string text2 = (camo.crystals <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component2.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("CRYSTALS")) + " " + text2 + camo.crystals.ToString() + ((!camo.crystalsPercent) ? string.Empty : "%");
			component2.textMesh.maxChars = component2.textMesh.text.Length;
			component2.textMesh.Commit();
			num3 += component2.icon.GetBounds().size.x + num2 + component2.textMesh.GetEstimatedMeshBoundsForString(component2.textMesh.text).size.x + num;
		}
		if (camo.rankpoints != 0)
		{
			GameObject gameObject3 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject3.transform.parent = this.infoBlock.transform;
			gameObject3.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component3 = gameObject3.GetComponent<MenuPaintStat>();
			component3.icon.SetSprite("rankpoints_icon2");
			component3.icon.color = new Color(1f, 0.7019f, 0f, 1f);
			string text3 = (camo.rankpoints <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component3.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("RANKPOINTS_LABEL")) + " " + text3 + camo.rankpoints.ToString() + ((!camo.rankpointsPercent) ? string.Empty : "%");
			component3.textMesh.maxChars = component3.textMesh.text.Length;
			component3.textMesh.Commit();
			num3 += component3.icon.GetBounds().size.x + num2 + component3.textMesh.GetEstimatedMeshBoundsForString(component3.textMesh.text).size.x + num;
		}
		if (camo.experience != 0)
		{
			GameObject gameObject4 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject4.transform.parent = this.infoBlock.transform;
			gameObject4.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component4 = gameObject4.GetComponent<MenuPaintStat>();
			component4.icon.SetSprite("xp_icon");
			component4.icon.color = new Color(1f, 0.7019f, 0f, 1f);
			string text4 = (camo.experience <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component4.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("XP_LABEL")) + " " + text4 + camo.experience.ToString() + ((!camo.experiencePercent) ? string.Empty : "%");
			component4.textMesh.maxChars = component4.textMesh.text.Length;
			component4.textMesh.Commit();
			num3 += component4.icon.GetBounds().size.x + num2 + component4.textMesh.GetEstimatedMeshBoundsForString(component4.textMesh.text).size.x + num;
		}
		if (camo.stamina != 0)
		{
			GameObject gameObject5 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject5.transform.parent = this.infoBlock.transform;
			gameObject5.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component5 = gameObject5.GetComponent<MenuPaintStat>();
			component5.icon.SetSprite("staminaicon");
			component5.icon.color = new Color(1f, 0.7019f, 0f, 1f);
			string text5 = (camo.stamina <= 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component5.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("MENU_STAMINA_LABEL")) + " " + text5 + camo.stamina.ToString();
			component5.textMesh.maxChars = component5.textMesh.text.Length;
			component5.textMesh.Commit();
			num3 += component5.icon.GetBounds().size.x + num2 + component5.textMesh.GetEstimatedMeshBoundsForString(component5.textMesh.text).size.x + num;
		}
		if (camo.headshotDamagePercent != 0)
		{
			GameObject gameObject6 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject6.transform.parent = this.infoBlock.transform;
			gameObject6.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component6 = gameObject6.GetComponent<MenuPaintStat>();
			component6.icon.gameObject.SetActive(false);
			string text6 = (camo.headshotDamagePercent < 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component6.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TUNING_1SHOTKILL"));
			component6.textMesh.maxChars = component6.textMesh.text.Length;
			component6.textMesh.Commit();
			num3 += component6.icon.GetBounds().size.x + num2 + component6.textMesh.GetEstimatedMeshBoundsForString(component6.textMesh.text).size.x + num;
		}
		if (camo.maxParamPercent != 0)
		{
			GameObject gameObject7 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject7.transform.parent = this.infoBlock.transform;
			gameObject7.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component7 = gameObject7.GetComponent<MenuPaintStat>();
			component7.icon.gameObject.SetActive(false);
			string text7 = (camo.maxParamPercent < 0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component7.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("ALL_PARAMETERS_LABEL")) + " " + text7 + camo.maxParamPercent + "%";
			component7.textMesh.maxChars = component7.textMesh.text.Length;
			component7.textMesh.Commit();
			num3 += component7.icon.GetBounds().size.x + num2 + component7.textMesh.GetEstimatedMeshBoundsForString(component7.textMesh.text).size.x + num;
		}
		if (camo.damage != 0.0)
		{
			GameObject gameObject8 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject8.transform.parent = this.infoBlock.transform;
			gameObject8.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component8 = gameObject8.GetComponent<MenuPaintStat>();
			component8.icon.SetSprite("IconSpread");
			string text8 = (camo.damage <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component8.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_DAMAGE")) + " " + text8 + camo.damage.ToString() + ((!camo.damagePercent) ? string.Empty : "%");
			component8.textMesh.maxChars = component8.textMesh.text.Length;
			component8.textMesh.Commit();
			num3 += component8.icon.GetBounds().size.x + num2 + component8.textMesh.GetEstimatedMeshBoundsForString(component8.textMesh.text).size.x + num;
		}
		if (camo.speed != 0.0)
		{
			GameObject gameObject9 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject9.transform.parent = this.infoBlock.transform;
			gameObject9.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component9 = gameObject9.GetComponent<MenuPaintStat>();
			component9.icon.SetSprite("IconSpeed");
			string text9 = (camo.speed <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component9.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_SPEED")) + " " + text9 + camo.speed.ToString() + ((!camo.speedPercent) ? string.Empty : "%");
			component9.textMesh.maxChars = component9.textMesh.text.Length;
			component9.textMesh.Commit();
			num3 += component9.icon.GetBounds().size.x + num2 + component9.textMesh.GetEstimatedMeshBoundsForString(component9.textMesh.text).size.x + num;
		}
		if (camo.zoom != 0.0)
		{
			GameObject gameObject10 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject10.transform.parent = this.infoBlock.transform;
			gameObject10.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component10 = gameObject10.GetComponent<MenuPaintStat>();
			component10.icon.SetSprite("IconZoom");
			string text10 = (camo.zoom <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component10.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_ZOOM")) + " " + text10 + camo.zoom.ToString() + ((!camo.zoomPercent) ? string.Empty : "%");
			component10.textMesh.maxChars = component10.textMesh.text.Length;
			component10.textMesh.Commit();
			num3 += component10.icon.GetBounds().size.x + num2 + component10.textMesh.GetEstimatedMeshBoundsForString(component10.textMesh.text).size.x + num;
		}
		if (camo.stability != 0.0)
		{
			GameObject gameObject11 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject11.transform.parent = this.infoBlock.transform;
			gameObject11.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component11 = gameObject11.GetComponent<MenuPaintStat>();
			component11.icon.SetSprite("IconStability");
			string text11 = (camo.stability <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component11.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_STABILITY")) + " " + text11 + camo.stability.ToString() + ((!camo.stabilityPercent) ? string.Empty : "%");
			component11.textMesh.maxChars = component11.textMesh.text.Length;
			component11.textMesh.Commit();
			num3 += component11.icon.GetBounds().size.x + num2 + component11.textMesh.GetEstimatedMeshBoundsForString(component11.textMesh.text).size.x + num;
		}
		if (camo.amount != 0.0)
		{
			GameObject gameObject12 = UnityEngine.Object.Instantiate(this.paintStatPrefab) as GameObject;
			gameObject12.transform.parent = this.infoBlock.transform;
			gameObject12.transform.localPosition = new Vector3(num3, 0f, 0f);
			MenuPaintStat component12 = gameObject12.GetComponent<MenuPaintStat>();
			component12.icon.SetSprite("IconAmount");
			string text12 = (camo.amount <= 0.0) ? "^Cbc0b0bFF" : "^C82bc0bFF+";
			component12.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord("WEAPON_AMOUNT")) + " " + text12 + camo.amount.ToString() + ((!camo.amountPercent) ? string.Empty : "%");
			component12.textMesh.maxChars = component12.textMesh.text.Length;
			component12.textMesh.Commit();
			num3 += component12.icon.GetBounds().size.x + num2 + component12.textMesh.GetEstimatedMeshBoundsForString(component12.textMesh.text).size.x + num;
		}
		Transform transform = this.infoBlock;
		Vector3 localPosition = this.infoBlock.localPosition;
		float x = num3 / 2f * -1f + 33f;
		Vector3 localPosition2 = this.infoBlock.localPosition;
		float y = localPosition2.y;
		Vector3 localPosition3 = this.infoBlock.localPosition;
		transform.localPosition = new Vector3(x, y, localPosition3.z);
	}

	private void Update()
	{
		GA.LogScreen("Weapon Camouflage");
		if (this.animStatus == MenuWeaponCamouflages.AnimStatus.hiding)
		{
			Transform transform = this.model.transform;
			Vector3 localPosition = this.model.transform.localPosition;
			localPosition.x = Mathf.SmoothDamp(localPosition.x, 150f, ref this.velo[0], this.switchSpeed * Time.deltaTime);
			Transform transform2 = this.model.transform;
			Vector3 localPosition2 = this.model.transform.localPosition;
			float y = localPosition2.y;
			Vector3 localPosition3 = this.model.transform.localPosition;
			transform.localPosition = new Vector3(localPosition.x, y, localPosition3.z);
			Vector3 localPosition4 = this.model.transform.localPosition;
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
		if (this.animStatus == MenuWeaponCamouflages.AnimStatus.showing)
		{
			Transform transform5 = this.model.transform;
			Vector3 localPosition7 = this.model.transform.localPosition;
			transform5.localPosition = new Vector3(Mathf.SmoothDamp(localPosition7.x, 0f, ref this.velo[0], this.switchSpeed * Time.deltaTime), this.model.transform.localPosition.y, this.model.transform.localPosition.z);
			if (this.model.transform.localPosition.x >= -1f)
			{
				this.model.transform.localPosition = new Vector3(0f, this.model.transform.localPosition.y, this.model.transform.localPosition.z);
				this.animStatus = MenuWeaponCamouflages.AnimStatus.idle;
			}
		}
	}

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
