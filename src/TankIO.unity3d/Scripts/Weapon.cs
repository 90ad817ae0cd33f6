/*
 * Models a weapon built from upgradeable parts, with camo and handling tunings.
 * RecaculateAttributes adds to the base attributes each part's stages up to the installed one,
 * applies any tuning that still has uses, then clamps negative fields of the full result at zero.
 * CaculateMaxAttributes adds every stage, IsMaxedOut compares installed stage numbers with
 * parts_stages_sum, and rankpointsBonus builds a localized bonus line. The attribute loops index
 * parts over all nine WeaponPartType values, so parts needs at least nine entries.
 */
using System;
using System.Linq;
using UnityEngine;

public class Weapon : BattleItem<WeaponPart, WeaponPart.WeaponPartType, WeaponPartStage>
{
    public int type;         // weapon type from ServerData.Weapons
    public string name;      // weapon's db name from ServerData.Weapons
    public WeaponAttributes attributes;         // calculated attributes
    public WeaponAttributes baseAttributes;     // start attributes
    public WeaponAttributes attributesWithoutCamo;     // attributes without camo(handling)
    public WeaponAttributes attributesWithoutHandling; // attributes without handling
    public WeaponAttributes attributesMax;      // max attributes

    public WeaponBundleOptions bundleOptions;     // bundle state

    // Tunings
    public int camo_type;
    /// <summary>
    /// The camo tuning is applied in RecaculateAttributes only while this is above zero, and
    /// handling_leftuses gates handling_type in the same way.
    /// </summary>
    public int camo_leftuses;
    public int handling_type;
    public int handling_leftuses;
    /// <summary>
    /// Target for IsMaxedOut and the only input to the Mk./Mod. label.
    /// </summary>
    public int parts_stages_sum;
    // defs
    public int def_camo;            // default camo (defense camo)
    public int def_camo_battles;    // default camo battles amount (left battle uses)
    public int def_handling;        // default handling (defense handling)
    public int def_handling_battles;// default handling battles amount (left battle uses)
    /// <summary>
    /// When positive, rankpointsBonus shows it in seconds next to the special-part label.
    /// </summary>
    public int ir_bonus;
    public int stamina_bonus;
    public int weapon_required; 
    public int mod_required;
    /// <summary>
    /// rankpointsBonus shows this value minus 100, so 125 prints as +25%.
    /// </summary>
    public int dollars_mod;
    
    /// <summary>
    /// Texture that SetMaterialNoCamo puts on a tagged part and on its children.
    /// </summary>
    public Texture noCamoTexture;
    
    public Weapon() {
    }
    
    public string CamoName {
        get
        {
            return "cam" + camo_type.ToString("D2");
        }
    }
    
    /// <summary>
    /// Pads handling_type to at least two digits, so 3 gives handle03.
    /// </summary>
    public string HandlingName {
        get
        {
            return "handle" + handling_type.ToString("D2");
        }
    }

    public string DefCamoName {
        get
        {
            return "cam" + def_camo.ToString("D2");
        }
    }
    
    public string DefHandlingName {
        get
        {
            return "handle" + def_handling.ToString("D2");
        }
    }
    
    /// <summary>
    /// Starts from a fixed markup prefix and appends one entry for each positive bonus, each
    /// translated through Localization. Type 13 first adds a localized label and a newline, and
    /// type 16 inserts a line break before the stamina and dollar entries. With no bonuses the
    /// result is the prefix alone.
    /// </summary>
    public string rankpointsBonus() {
        string ret = "^CFFB400FF";
        if(type == 13)
            ret += "   +" + Localization.GetTranslationForWord(Localization.GetWord("SMART_RIFLE")) + "\n";
        if(ir_bonus > 0)
            ret += "   +" + ir_bonus + " " +  Localization.GetTranslationForWord(Localization.GetWord("TIME_SEC"))+ " " + Localization.GetTranslationForWord(Localization.GetWord("HELMET_PARTS_SPECIAL"));
        if(rankpoints_bonus > 0)
            ret += "   +" + rankpoints_bonus + "% " + Localization.GetTranslationForWord(Localization.GetWord("RANKPOINTS_LABEL"));
        if(type == 16)
            ret += "\n";
        if(stamina_bonus > 0)
            ret += "   +" + stamina_bonus + " " + Localization.GetTranslationForWord(Localization.GetWord("MENU_STAMINA_LABEL"));
        if(dollars_mod > 0)
            ret += "   +" + (dollars_mod - 100) + "% " + Localization.GetTranslationForWord(Localization.GetWord("DOLLARS"));
        return ret;
    }
    
    /// <summary>
    /// Adds the stage number of each active stage and skips null parts or stages, so stage 4
    /// installed counts 4.
    /// </summary>
    private int totalStage()
    {
        int total = 0;
        foreach (WeaponPart part in parts)
        {
            if (part != null && part.stages != null) 
            {
                foreach (WeaponPartStage s in part.stages)
                {
                    if(s != null)
                    {
                        if (s.purchasingOptions.active) {
                            total += s.stage; 
                        }
                    }
                }
            }
        }
        return total;
    }

    /// <summary>
    /// True only when the installed stage numbers add up exactly to parts_stages_sum.
    /// </summary>
    public bool IsMaxedOut () {
        return (totalStage() == parts_stages_sum);
    }

    /// <summary>
    /// The label comes from parts_stages_sum alone. A sum of 12 gives Mk.3 Mod.2, 10 gives Mk.2
    /// Mod.5 because an exact multiple shows Mod.5, and 0 gives Mk.1 Mod.0.
    /// </summary>
    public string GetLocalizedNameMaxParam () {
        // WARNING: We dont have a server param where the total amount of parts would be specified,
        // that's why we have to hardcode it. 5 is an amount of stages per part.
        int totalStageAmount = 5;
        int totalSum = parts_stages_sum;

        int mkNumber = 0;
        int modNumber = 0;
        if(totalSum == 0)
        {
            mkNumber = 1;
            modNumber = 0;
        } else {
            modNumber = totalSum % totalStageAmount;
            mkNumber = totalSum / totalStageAmount;
            if(modNumber==0)
            {
                modNumber = totalStageAmount;
            }else
            {
                mkNumber++;
            }
        }

        return "Mk." + mkNumber + " Mod." + modNumber; 
    }

    protected override string NamePrefix {
        get {
            return "ARMORY_";
        }
    }

    /// <summary>
    /// Looks up the word for ARMORY_ plus the db name, then translates it.
    /// </summary>
    public override string DefaultName {
        get {
            return Localization.GetTranslationForWord(Localization.GetWord(NamePrefix + name));
        }
    }

    /// <summary>
    /// These overrides supply the weapon-specific localization keys for the delivery texts and part
    /// names.
    /// </summary>
    protected override string DeliveryKey {
        get {
            return "UPGRADE_WEAPON_DELIVERED_TEXT_1";
        }
    }

    protected override string DeliveryKey1 {
        get {
            return "UPGRADE_WEAPON_DELIVERED_TEXT_2";
        }
    }

    protected override string DeliveryKey2 {
        get {
            return "UPGRADE_WEAPON_DELIVERED_TEXT_3";
        }
    }

    protected override string PartKey {
        get {
            return "WEAPON_PARTS_";
        }
    }

    /// <summary>
    /// Returns the first part whose type matches, and otherwise falls back to parts[0] rather than
    /// null.
    /// </summary>
    public WeaponPart GetPart(WeaponPart.WeaponPartType part) 
    {
        foreach (WeaponPart p in parts)
        {
            if (p.part == part) return p;   
        }

        return parts[0];
    }

    /// <summary>
    /// Adds every stage of every part to the base, which gives the stats with all stages installed.
    /// </summary>
    public void CaculateMaxAttributes()
    {
        attributesMax = baseAttributes;
        for (int iii = 0; iii < Enum.GetNames(typeof(WeaponPart.WeaponPartType)).Length; iii++) 
        {
            for (int jjj = 0; jjj < parts[iii].stages.Length; jjj++)
            {
                attributesMax.Add(parts[iii].stages[jjj].attributes);
            }
        }
    }

    public override void RecaculateAttributes()
    {
        attributes = baseAttributes;

        // computing...
        for (int iii = 0; iii < Enum.GetNames(typeof(WeaponPart.WeaponPartType)).Length; iii++) 
        {
            for (int jjj = 0; jjj < parts[iii].stages.Length; jjj++)
            {
                // A part with no active stage contributes nothing.
                if(parts[iii].GetActiveStageInPart()==null)
                    break;
                // Stages are added from the first up to and including the active one, so with
                // stage 2 active, stages 1 and 2 are added.
                attributes.Add(parts[iii].stages[jjj].attributes);
                if(parts[iii].stages[jjj].purchasingOptions.active)
                    break;
            }
        }

        // Both variants start from the upgrade-only result, before any tuning is applied.
        this.attributesWithoutCamo = this.attributes;
        this.attributesWithoutHandling = this.attributes;

        //Tunings
        var camo = Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo, type, camo_type);
        var handling = Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, type, handling_type);
        // Camo goes into the full result and into the no-handling variant. Handling goes into the
        // full result and into the no-camo variant.
        if (camo_leftuses > 0) {
            attributes.ApplyTuning(camo);
            attributesWithoutHandling.ApplyTuning(camo);
        }
                
        if (handling_leftuses > 0) {
            attributes.ApplyTuning(handling);
            attributesWithoutCamo.ApplyTuning(handling);
        }
		
		// Each listed field of the full result is raised to zero if negative, so a damage of -3
		// after tuning becomes 0. The two variants that leave out a tuning are not clamped.
		if (attributes.damage < 0) {
			attributes.damage = 0;
		}
		if (attributes.speed < 0) {
			attributes.speed = 0;
		}
		if (attributes.stability < 0) {
			attributes.stability = 0;
		}
		if (attributes.zoom < 0) {
			attributes.zoom = 0;
		}
		if (attributes.zoomFovMin < 0) {
			attributes.zoomFovMin = 0;
		}
		if (attributes.zoomFovMax < 0) {
			attributes.zoomFovMax = 0;
		}
		if (attributes.zoomNoiseRadiusX < 0) {
			attributes.zoomNoiseRadiusX = 0;
		}
		if (attributes.zoomNoiseRadiusY < 0) {
			attributes.zoomNoiseRadiusY = 0;
		}
		if (attributes.zoomNoiseSpeed < 0) {
			attributes.zoomNoiseSpeed = 0;
		}
		if (attributes.zoomNoiseRotateSpeed < 0) {
			attributes.zoomNoiseRotateSpeed = 0;
		}
		if (attributes.shootStun < 0) {
			attributes.shootStun = 0;
		}
		if (attributes.shootStunOutSpeed < 0) {
			attributes.shootStunOutSpeed = 0;
		}
		if (attributes.shootStunInSpeed < 0) {
			attributes.shootStunInSpeed = 0;
		}
		if (attributes.shootPower < 0) {
			attributes.shootPower = 0;
		}
		if (attributes.shootPowerOutSpeed < 0) {
			attributes.shootPowerOutSpeed = 0;
		}
		if (attributes.shootPowerInSpeed < 0) {
			attributes.shootPowerInSpeed = 0;
		}
		if (attributes.bulletSpeed < 0) {
			attributes.bulletSpeed = 0;
		}
		if (attributes.fireSpeed < 0) {
			attributes.fireSpeed = 0;
		}
		if (attributes.reloadSpeed < 0) {
			attributes.reloadSpeed = 0;
		}
		if (attributes.zoomInSpeed < 0) {
			attributes.zoomInSpeed = 0;
		}

    }
	
	public void SetMaterialNoCamo(GameObject obj) {
		// Objects without the WeaponPart tag are left untouched.
		if(obj.tag == "WeaponPart") {
			var camo = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, type);
			
			// In Unity, reading renderer.material gives that renderer its own material instance,
			// so only this object's texture changes.
			if (obj.renderer != null && obj.renderer.material != null)
				obj.renderer.material.SetTexture("_MainTex", this.noCamoTexture);
	
			// Applies the same texture to each child renderer that IterateChildren visits.
			GalreNor.Unity.Utils.GameObjectUtil.IterateChildren(obj, 
		                                                       go =>
				{
					if (go.renderer != null && go.renderer.material != null)
						go.renderer.material.SetTexture("_MainTex", this.noCamoTexture);
				}
			, true);
		}
	}
}
