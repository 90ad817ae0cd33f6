/*
 * Holds the catalogue of weapon and helmet tunings and their texture bundles, parsed from JSON
 * text that arrives split across string arrays. SetTuningData and SetTuningBundleData each clear
 * their list and refill it. Lookups scan the list in order and return the first match or null,
 * logging an error in debug mode when the list is empty. Tuning.IsRequirementsMet checks one
 * tuning against the player's state and the active weapon and helmet. UnloadUnusedTunings destroys
 * bundle textures that no longer match the active gear, then asks Unity to unload unused assets.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public static class Tunings
{
    /// <summary>
    /// Declaration order matters: JSON "tg" integers are cast straight to this enum, and
    /// Tuning.namePrefix is indexed by it.
    /// </summary>
    public enum TuningGroups
    {
        WeaponCamo,
        WeaponHandling,
        HelmetCamo,
        HelmetAero
    }
	
	/// <summary>
	/// Member names follow the "cam" plus two-digit pattern that Tuning.name builds for the
	/// WeaponCamo group.
	/// </summary>
	public enum WeaponCamoTypes
	{
		cam00,
		cam01,
		cam02,
		cam03,
		cam04,
		cam05,
		cam06,
		cam07,
		cam08,
		cam09,
		cam10
	}
	
    public class Tuning
    {
        /// <summary>
        /// One prefix per TuningGroups value in declaration order; the two camo groups share "cam".
        /// </summary>
        public static string[] namePrefix = new string[] { "cam", "handling", "cam", "aero" };
        public string name
        {
            get
            {
                // Example: HelmetAero with tuningType 7 gives "aero07". "D2" pads only to a
                // minimum of two digits, so 123 gives "handling123".
                return namePrefix[(int)tuningGroup] + tuningType.ToString("D2");
            }
        }

        /// <summary>
        /// Read from JSON "wt"; lookups match it against a weapon or helmet type.
        /// </summary>
        public int itemType;
        public int tuningType;
        public TuningGroups tuningGroup;

        public int price;
        public Money.MoneyTypes moneytype;
        public int max_uses;
        public int rankpoints_required;
        /// <summary>
        /// Each modifier value is followed by a flag read from the same JSON key with a "p" suffix,
        /// where any nonzero integer becomes true.
        /// </summary>
        public int dollars;
        public bool dollarsPercent;
        public int crystals;
        public bool crystalsPercent;
        public int rankpoints;
        public bool rankpointsPercent;
        public int experience;
        public bool experiencePercent;
        public double damage;
        public bool damagePercent;
        public double speed;
        public bool speedPercent;
        public double zoom;
        public bool zoomPercent;
        public double stability;
        public bool stabilityPercent;
        public double amount;
        public bool amountPercent;
        public double zoomFovMin;
        public bool zoomFovMinPercent;
        public double zoomFovMax;
        public bool zoomFovMaxPercent;
        public double zoomNoiseRadiusX;
        public bool zoomNoiseRadiusXPercent;
        public double zoomNoiseRadiusY;
        public bool zoomNoiseRadiusYPercent;
        public double zoomNoiseSpeed;
        public bool zoomNoiseSpeedPercent;
        public double zoomNoiseRotateSpeed;
        public bool zoomNoiseRotateSpeedPercent;
        public double shootStun;
        public bool shootStunPercent;
        public double shootStunOutSpeed;
        public bool shootStunOutSpeedPercent;
        public double shootStunInSpeed;
        public bool shootStunInSpeedPercent;
        public double shootPower;
        public bool shootPowerPercent;
        public double shootPowerOutSpeed;
        public bool shootPowerOutSpeedPercent;
        public double shootPowerInSpeed;
        public bool shootPowerInSpeedPercent;
        public double bulletSpeed;
        public bool bulletSpeedPercent;
        public double fireSpeed;
        public bool fireSpeedPercent;
        public double reloadSpeed;
        public bool reloadSpeedPercent;
        public double zoomInSpeed;
        public bool zoomInSpeedPercent;
        public int stamina;
        public int headshotDamagePercent;
        public string special;
        public int maxParamPercent;
        public double armor;
        public double armorTech;
        public double seekpower;
        public double seekpowerTech;
        public double camouflage;
        public double camouflageTech;
        public double battery;
        public double frequency;
        public double frequencyTech;

        /// <summary>
        /// Gate fields used by IsRequirementsMet; zero or false means no requirement.
        /// </summary>
        public bool maxpart_required;
        public int tuning_required;
        public int cup_required;
        public bool veteran_required;

        /// <summary>
        /// Runs its checks in order: veteran status, rank points, cup, then active gear. The first
        /// failure returns false.
        /// </summary>
        public bool IsRequirementsMet()
        {
            if (veteran_required && !SAUser.is_veteran)
            {
                return false;
            }

            if (Rankpoints.Value < rankpoints_required)
                return false;

            // cup_required is 1-based: a value of 3 checks SAUser.cups[2], and 0 skips the check.
            if (cup_required > 0 && SAUser.cups[cup_required - 1] == 0)
            {
                return false;
            }

            // Returns before fetching the active weapon and helmet when neither gear requirement
            // is set.
            if (!maxpart_required && tuning_required == 0)
                return true;

            Weapon weapon = Weapons.GetActiveWeapon();
            Helmet armor = Helmets.GetActiveHelmet();

            // Only the item that matches the group is checked: weapon groups need a maxed-out
            // active weapon, helmet groups a maxed-out active helmet.
            if (maxpart_required)
            {
                switch (tuningGroup)
                {
                    case TuningGroups.WeaponCamo:
                    case TuningGroups.WeaponHandling:
                        if (!weapon.IsMaxedOut())
                            return false;
                        break;
                    case TuningGroups.HelmetCamo:
                    case TuningGroups.HelmetAero:
                        if (!armor.IsMaxedOut())
                            return false;
                        break;
                }
            }

            // The active item must carry tuning type tuning_required - 1 or tuning_required, with
            // uses left. Example with tuning_required 4: camo_type 3 or 4 passes, 2 or 5 fails,
            // and camo_leftuses 0 fails either way.
            if (tuning_required != 0)
            {
                switch (tuningGroup)
                {
                    case TuningGroups.WeaponCamo:
                        if ((weapon.camo_type != tuning_required - 1 && weapon.camo_type != tuning_required) || (weapon.camo_leftuses <= 0))
                            return false;
                        break;
                    case TuningGroups.WeaponHandling:
                        if ((weapon.handling_type != tuning_required - 1 && weapon.handling_type != tuning_required) || (weapon.handling_leftuses <= 0))
                            return false;
                        break;
                    case TuningGroups.HelmetCamo:
                        if ((armor.camo_type != tuning_required - 1 && armor.camo_type != tuning_required) || (armor.camo_leftuses <= 0))
                            return false;
                        break;
                    case TuningGroups.HelmetAero:
                        if ((armor.aero_type != tuning_required - 1 && armor.aero_type != tuning_required) || (armor.aero_leftuses <= 0))
                            return false;
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike name, this builds an unpadded key: HelmetCamo with type 5 gives "HELMET_CAMO_5".
        /// That key goes through Localization.GetWord and then GetTranslationForWord. A group
        /// outside the four cases leaves the prefix empty.
        /// </summary>
        public string DefaultName
        {
            get
            {
                string prefix = string.Empty;
                switch (tuningGroup)
                {
                    case TuningGroups.WeaponCamo:
                        prefix = "CAMO_";
                        break;
                    case TuningGroups.WeaponHandling:
                        prefix = "WEAPON_TUNING_";
                        break;
                    case TuningGroups.HelmetCamo:
                        prefix = "HELMET_CAMO_";
                        break;
                    case TuningGroups.HelmetAero:
                        prefix = "MASK_PAINT_";
                        break;
                }
                return Localization.GetTranslationForWord(Localization.GetWord(prefix + tuningType.ToString()));
            }
        }
    }

    /// <summary>
    /// tex2D starts empty. UnloadUnusedTunings empties it again, and version is overwritten from
    /// JSON "v" by SetTuningBundleData.
    /// </summary>
    public class BundleOptions
    {
        public int version = 1;
        public List<Texture2D> tex2D = new List<Texture2D>();
    }

    public class TuningBundle
    {
        public int itemType;
        public int tuningType;
        public TuningGroups tuningGroup;
        public BundleOptions bundleOptions;
    }
    /// <summary>
    /// SetTuningData and SetTuningBundleData clear these lists before refilling them, so list order
    /// follows JSON order and decides which entry a lookup finds first.
    /// </summary>
    public static List<Tuning> tunings = new List<Tuning>();
    public static List<TuningBundle> tuningsbundle = new List<TuningBundle>();

    /// <summary>
    /// Walks every bundle that has loaded textures. A bundle is unloaded when the active helmet or
    /// weapon has no uses left for its group, or carries a different tuning type. Only the group's
    /// type and remaining uses are compared, and WeaponHandling bundles match no case, so theirs
    /// are never destroyed here.
    /// </summary>
    public static void UnloadUnusedTunings()
    {
        Weapon weapon = Weapons.GetActiveWeapon();
        Helmet armor = Helmets.GetActiveHelmet();
        foreach (TuningBundle bundle in tuningsbundle)
        {
            // Also skips bundles emptied by an earlier call, because the loop below clears the
            // list.
            if (bundle.bundleOptions.tex2D.Count == 0)
                continue;
            bool unload = false;
            switch (bundle.tuningGroup)
            {
                case TuningGroups.HelmetAero:
                    if (armor.aero_leftuses == 0 || armor.aero_type != bundle.tuningType)
                        unload = true;
                    break;
                case TuningGroups.HelmetCamo:
                    if (armor.camo_leftuses == 0 || armor.camo_type != bundle.tuningType)
                        unload = true;
                    break;
                case TuningGroups.WeaponCamo:
                    if (weapon.camo_leftuses == 0 || weapon.camo_type != bundle.tuningType)
                        unload = true;
                    break;
            }
            if (unload)
            {
                for (int i = 0; i < bundle.bundleOptions.tex2D.Count; i++)
                {
                    // The true argument lets DestroyImmediate destroy the texture asset itself,
                    // not just a scene reference.
                    Object.DestroyImmediate(bundle.bundleOptions.tex2D[i], true);
                }
                bundle.bundleOptions.tex2D.Clear();
            }
        }
        Debug.Log("UnloadUnusedTunings");
        // Runs once after the loop, even when nothing was destroyed.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Same search as GetTuning(WeaponCamo, weapontype, camotype).
    /// </summary>
    public static Tuning GetCamouflage(int weapontype, int camotype)
    {
        if (tunings.Count == 0)
        {
            if (SniperArena.APP_DEBUGMODE)
                Debug.LogError("Weapon Camouflages empty");
            return null;
        }
        foreach (Tuning tuning in tunings)
        {
            if (tuning.tuningGroup == TuningGroups.WeaponCamo && tuning.tuningType == camotype && tuning.itemType == weapontype)
            {
                return tuning;
            }
        }
        return null;
    }
    public static Tuning GetTuning(TuningGroups tuningGroup, int itemType, int tuningType)
    {
        if (tunings.Count == 0)
        {
            if (SniperArena.APP_DEBUGMODE)
                Debug.LogError("Weapon Camouflages empty");
            return null;
        }
        foreach (Tuning tuning in tunings)
        {
            if (tuning.tuningGroup == tuningGroup && tuning.tuningType == tuningType && tuning.itemType == itemType)
            {
                return tuning;
            }
        }
        return null;
    }
    /// <summary>
    /// Ignores itemType. When several items share a group and tuning type, the entry earliest in
    /// JSON order wins.
    /// </summary>
    public static Tuning GetTuning(TuningGroups tuningGroup, int tuningType)
    {
        if (tunings.Count == 0)
        {
            if (SniperArena.APP_DEBUGMODE)
                Debug.LogError("Weapon Camouflages empty");
            return null;
        }
        foreach (Tuning tuning in tunings)
        {
            if (tuning.tuningGroup == tuningGroup && tuning.tuningType == tuningType)
            {
                return tuning;
            }
        }
        return null;
    }

    /// <summary>
    /// Ignores tuningType and returns the first bundle for the group and item.
    /// </summary>
    public static BundleOptions GetTuningBundle(TuningGroups tuningGroup, int itemtype)
    {
        if (tuningsbundle.Count == 0)
        {
            if (SniperArena.APP_DEBUGMODE)
                Debug.LogError("Tuning Bundles empty");
            return null;
        }
        foreach (TuningBundle bundle in tuningsbundle)
        {
            if (bundle.tuningGroup == tuningGroup && bundle.itemType == itemtype)
            {
                return bundle.bundleOptions;
            }
        }
        return null;
    }

    public static BundleOptions GetTuningBundle(TuningGroups tuningGroup, int itemtype, int tuningType)
    {
        if (tuningsbundle.Count == 0)
        {
            if (SniperArena.APP_DEBUGMODE)
                Debug.LogError("Tuning Bundles empty");
            return null;
        }
        foreach (TuningBundle bundle in tuningsbundle)
        {
            if (bundle.tuningGroup == tuningGroup && bundle.itemType == itemtype && bundle.tuningType == tuningType)
            {
                return bundle.bundleOptions;
            }
        }
        return null;
    }


	/// <summary>
	/// Joins the chunks in order into one JSON text. tunings is cleared first, so an exception
	/// while parsing or reading leaves it empty or partly filled.
	/// </summary>
	public static void SetTuningData(string[] jsondata)
	{
		string jsonstrings = string.Empty;
		tunings.Clear();
		
		for(int i = 0; i < jsondata.Length; i++)
		{
			jsonstrings += jsondata[i];
		}
		
		// Only drops this method's reference; the caller's array is unaffected.
		jsondata = null;
		
		JSONNode n = JSON.Parse(jsonstrings);
		// Every entry sits under "weaponcamouflages", helmet tunings included; the group comes
		// from each entry's "tg". The count is read once into j.
		for(int i = 0, j =  n["weaponcamouflages"].Count; i < j; i++)
		{
			Tuning tuning = new Tuning();
			
			// The cast does not validate. A "tg" outside 0 to 3 matches no switch case, and
			// reading name then throws IndexOutOfRangeException.
			tuning.tuningGroup = (TuningGroups)n["weaponcamouflages"][i]["tg"].AsInt;
			tuning.itemType = n["weaponcamouflages"][i]["wt"].AsInt;
			tuning.tuningType = n["weaponcamouflages"][i]["ct"].AsInt;
			tuning.price = n["weaponcamouflages"][i]["pr"].AsInt;
			// Enum.Parse accepts a MoneyTypes name or a numeric string. Anything else throws
			// ArgumentException, which stops the load and leaves the remaining entries out.
			tuning.moneytype = (Money.MoneyTypes)System.Enum.Parse(typeof(Money.MoneyTypes),n["weaponcamouflages"][i]["mt"].Value); 
			tuning.max_uses = n["weaponcamouflages"][i]["mu"].AsInt;
			tuning.rankpoints_required = n["weaponcamouflages"][i]["rr"].AsInt;
			tuning.cup_required = n["weaponcamouflages"][i]["cr"].AsInt;
			tuning.dollars = n["weaponcamouflages"][i]["ds"].AsInt;
			// The same nonzero-means-true conversion is used for every flag that follows.
			tuning.dollarsPercent = n["weaponcamouflages"][i]["dsp"].AsInt != 0 ? true : false;
			tuning.crystals = n["weaponcamouflages"][i]["cs"].AsInt;
			tuning.crystalsPercent = n["weaponcamouflages"][i]["csp"].AsInt != 0 ? true : false;
			tuning.rankpoints = n["weaponcamouflages"][i]["rp"].AsInt;
			tuning.rankpointsPercent = n["weaponcamouflages"][i]["rpp"].AsInt != 0 ? true : false;
			tuning.experience = n["weaponcamouflages"][i]["ee"].AsInt;
			tuning.experiencePercent = n["weaponcamouflages"][i]["eep"].AsInt != 0 ? true : false;
			tuning.damage = n["weaponcamouflages"][i]["de"].AsDouble;
			tuning.damagePercent = n["weaponcamouflages"][i]["dep"].AsInt != 0 ? true : false;
			tuning.speed = n["weaponcamouflages"][i]["sd"].AsDouble;
			tuning.speedPercent = n["weaponcamouflages"][i]["sdp"].AsInt != 0 ? true : false;
			tuning.zoom = n["weaponcamouflages"][i]["zm"].AsDouble;
			tuning.zoomPercent = n["weaponcamouflages"][i]["zmp"].AsInt != 0 ? true : false;
			tuning.stability = n["weaponcamouflages"][i]["sy"].AsDouble;
			tuning.stabilityPercent = n["weaponcamouflages"][i]["syp"].AsInt != 0 ? true : false;
			tuning.amount = n["weaponcamouflages"][i]["at"].AsDouble;
			tuning.amountPercent = n["weaponcamouflages"][i]["atp"].AsInt != 0 ? true : false;
			tuning.zoomFovMin = n["weaponcamouflages"][i]["zfmi"].AsDouble;
			tuning.zoomFovMinPercent = n["weaponcamouflages"][i]["zfmip"].AsInt != 0 ? true : false;
			tuning.zoomFovMax = n["weaponcamouflages"][i]["zfma"].AsDouble;
			tuning.zoomFovMaxPercent = n["weaponcamouflages"][i]["zfmap"].AsInt != 0 ? true : false;
			tuning.zoomNoiseRadiusX = n["weaponcamouflages"][i]["znrx"].AsDouble;
			tuning.zoomNoiseRadiusXPercent = n["weaponcamouflages"][i]["znrxp"].AsInt != 0 ? true : false;
			tuning.zoomNoiseRadiusY = n["weaponcamouflages"][i]["znry"].AsDouble;
			tuning.zoomNoiseRadiusYPercent = n["weaponcamouflages"][i]["znryp"].AsInt != 0 ? true : false;
			tuning.zoomNoiseSpeed = n["weaponcamouflages"][i]["zns"].AsDouble;
			tuning.zoomNoiseSpeedPercent = n["weaponcamouflages"][i]["znsp"].AsInt != 0 ? true : false;
			tuning.zoomNoiseRotateSpeed = n["weaponcamouflages"][i]["znrs"].AsDouble;
			tuning.zoomNoiseRotateSpeedPercent = n["weaponcamouflages"][i]["znrsp"].AsInt != 0 ? true : false;
			tuning.shootStun = n["weaponcamouflages"][i]["ss"].AsDouble;
			tuning.shootStunPercent = n["weaponcamouflages"][i]["ssp"].AsInt != 0 ? true : false;
			tuning.shootStunOutSpeed = n["weaponcamouflages"][i]["ssos"].AsDouble;
			tuning.shootStunOutSpeedPercent = n["weaponcamouflages"][i]["ssosp"].AsInt != 0 ? true : false;
			tuning.shootStunInSpeed = n["weaponcamouflages"][i]["ssis"].AsDouble;
			tuning.shootStunInSpeedPercent = n["weaponcamouflages"][i]["ssisp"].AsInt != 0 ? true : false;
			tuning.shootPower = n["weaponcamouflages"][i]["sp"].AsDouble;
			tuning.shootPowerPercent = n["weaponcamouflages"][i]["spp"].AsInt != 0 ? true : false;
			tuning.shootPowerOutSpeed = n["weaponcamouflages"][i]["spos"].AsDouble;
			tuning.shootPowerOutSpeedPercent = n["weaponcamouflages"][i]["sposp"].AsInt != 0 ? true : false;
			tuning.shootPowerInSpeed = n["weaponcamouflages"][i]["spis"].AsDouble;
			tuning.shootPowerInSpeedPercent = n["weaponcamouflages"][i]["spisp"].AsInt != 0 ? true : false;
			tuning.bulletSpeed = n["weaponcamouflages"][i]["bs"].AsDouble;
			tuning.bulletSpeedPercent = n["weaponcamouflages"][i]["bsp"].AsInt != 0 ? true : false;
			tuning.fireSpeed = n["weaponcamouflages"][i]["fs"].AsDouble;
			tuning.fireSpeedPercent = n["weaponcamouflages"][i]["fsp"].AsInt != 0 ? true : false;
			tuning.reloadSpeed = n["weaponcamouflages"][i]["rs"].AsDouble;
			tuning.reloadSpeedPercent = n["weaponcamouflages"][i]["rsp"].AsInt != 0 ? true : false;
			tuning.zoomInSpeed = n["weaponcamouflages"][i]["zis"].AsDouble;
			tuning.zoomInSpeedPercent = n["weaponcamouflages"][i]["zisp"].AsInt != 0 ? true : false;
			tuning.stamina = n["weaponcamouflages"][i]["stm"].AsInt;
			tuning.headshotDamagePercent = n["weaponcamouflages"][i]["hsdp"].AsInt;
			tuning.special = (string)n["weaponcamouflages"][i]["cse"];
			tuning.maxParamPercent = n["weaponcamouflages"][i]["mpp"].AsInt;
			tuning.armor = n["weaponcamouflages"][i]["am"].AsDouble;
			tuning.armorTech = n["weaponcamouflages"][i]["amt"].AsDouble;
			tuning.seekpower = n["weaponcamouflages"][i]["spw"].AsDouble;
			tuning.seekpowerTech = n["weaponcamouflages"][i]["spwt"].AsDouble;
			tuning.camouflage = n["weaponcamouflages"][i]["cm"].AsDouble;
			tuning.camouflageTech = n["weaponcamouflages"][i]["cmt"].AsDouble;
			tuning.battery = n["weaponcamouflages"][i]["bt"].AsDouble;
			tuning.frequency = n["weaponcamouflages"][i]["fq"].AsDouble;
			tuning.frequencyTech = n["weaponcamouflages"][i]["fqt"].AsDouble;

		    // Gate fields for IsRequirementsMet; cup_required was read earlier from "cr".
		    tuning.maxpart_required = n["weaponcamouflages"][i]["mpr"].AsInt != 0 ? true : false;
		    tuning.tuning_required = n["weaponcamouflages"][i]["tur"].AsInt;
		    tuning.veteran_required = n["weaponcamouflages"][i]["vr"].AsInt != 0 ? true : false;

            tunings.Add(tuning);
		}
	}
	
	/// <summary>
	/// Uses the same join-and-parse steps as SetTuningData. Each entry gets a new BundleOptions
	/// with an empty tex2D, and textures held by the replaced bundles are not destroyed here.
	/// </summary>
	public static void SetTuningBundleData(string[] jsondata)
	{
		string jsonstrings = string.Empty;
		tuningsbundle.Clear();
		
		for(int i = 0; i < jsondata.Length; i++)
		{
			jsonstrings += jsondata[i];
		}
		
		jsondata = null;
		
		JSONNode n = JSON.Parse(jsonstrings);
		for(int i = 0, j =  n["weaponcamouflagesbundle"].Count; i < j; i++)
		{
			TuningBundle bundle = new TuningBundle();

			bundle.itemType = n["weaponcamouflagesbundle"][i]["wt"].AsInt;
			bundle.tuningGroup = (TuningGroups)n["weaponcamouflagesbundle"][i]["tg"].AsInt;
			// Bundles read their type from "tt", while tunings use "ct".
			bundle.tuningType = n["weaponcamouflagesbundle"][i]["tt"].AsInt;
			bundle.bundleOptions = new BundleOptions();
            bundle.bundleOptions.version = n["weaponcamouflagesbundle"][i]["v"].AsInt;

            tuningsbundle.Add(bundle);
					
		}
	}
}
