/*
 * Models a helmet built from upgradeable parts and derives its stats, tuning texture names and
 * Mk./Mod. label. RecaculateAttributes adds to the base attributes each part's stages up to the
 * installed one, then applies camo and aero tunings, and also keeps two variants that each leave
 * out one tuning. CaculateMaxAttributes adds every stage instead. Both loops index parts over the
 * HelmetPartType values, so parts needs at least as many entries as that enum has values.
 */
using System;
using System.Linq;




public class Helmet : BattleItem<HelmetPart, HelmetPart.HelmetPartType, HelmetPartStage>
{
    public HelmetAttributes attributes;              // calculated attributes
    public HelmetAttributes baseAttributes;          // start attributes
    public HelmetAttributes attributesWithoutCamo;   // attributes without camo(handling)
	public HelmetAttributes attributesWithoutAero;   // attributes without handling
    public HelmetAttributes attributesMax;           // max attributes

    public BundleOptions bundleOptions;             // bundle state
    public int type;                                // helmet type from ServerData.Helmets
    public string name;                             // helmet's dbname from ServerData.Helmets

    // Tunings
    public int camo_type;
    /// <summary>
    /// The camo tuning is applied in RecaculateAttributes only while this is above zero, and
    /// aero_leftuses gates aero_type in the same way.
    /// </summary>
    public int camo_leftuses;
    public int aero_type;
    public int aero_leftuses;
    /// <summary>
    /// IsMaxedOut compares the summed installed stage numbers against this target, and it is also
    /// the only input to the Mk./Mod. label.
    /// </summary>
    public int parts_stages_sum;
    // defs
    public int def_camo;                            // default camo (defense camo)
    public int def_camo_battles;                    // default camo battles amount (left battle uses)
    public int def_aero;                            // default aero (defense handling)
    public int def_aero_battles;                    // default aero battles amount (left battle uses)
    
    public Helmet() {
    }
    
    /// <summary>
    /// Pads camo_type to at least two digits, so 7 gives cam07 and 12 gives cam12; the other three
    /// name properties follow the same pattern.
    /// </summary>
    public string CamoName {
        get
        {
            return "cam" + camo_type.ToString("D2");
        }
    }
    
    public string AeroName {
        get
        {
            return "aero" + aero_type.ToString("D2");
        }
    }

    public string DefCamoName {
        get
        {
            return "cam" + def_camo.ToString("D2");
        }
    }
    
    public string DefAeroName {
        get
        {
            return "aero" + def_aero.ToString("D2");
        }
    }

    /// <summary>
    /// Adds the stage number of each active stage and skips null parts or stages, so a part with
    /// stage 3 installed counts 3. The helmet is maxed only when the total equals parts_stages_sum
    /// exactly.
    /// </summary>
    public bool IsMaxedOut () {
        int total = 0;
        foreach (HelmetPart part in parts)
        {
            if (part != null && part.stages != null) 
            {
                foreach (HelmetPartStage s in part.stages)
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
        return (total == parts_stages_sum);
    }

    public override string DefaultName {
        get {
            // Looks up the word for ARMORY_ plus the db name, then translates it.
            return Localization.GetTranslationForWord(Localization.GetWord(NamePrefix + name));
        }
    }

    /// <summary>
    /// These overrides supply the helmet-specific localization keys for the delivery texts and part
    /// names.
    /// </summary>
    protected override string DeliveryKey {
        get {
            return "UPGRADE_HELMET_DELIVERED_TEXT_1";
        }
    }

    protected override string DeliveryKey1 {
        get {
            return "UPGRADE_HELMET_DELIVERED_TEXT_2";
        }
    }

    protected override string DeliveryKey2 {
        get {
            return "UPGRADE_HELMET_DELIVERED_TEXT_3";
        }
    }

    protected override string PartKey {
        get {
            return "HELMET_PARTS_";
        }
    }

    protected override string NamePrefix {
        get {
            return "ARMORY_";
        }
    }

        // Gets the name, considering localization settings.
    public override string GetLocalizedName() {
        // Type 0 takes the localized db name directly, and every other type uses the base
        // implementation.
        if(this.type == 0)
        {
            return DefaultName;
        }
        else
        return base.GetLocalizedName();
    }

    /// <summary>
    /// The label is built from parts_stages_sum, not from the installed stages. A sum of 12 gives
    /// Mk.3 Mod.2, an exact multiple such as 10 keeps Mk at 2 and shows Mod.5, and 0 gives Mk.1
    /// Mod.0.
    /// </summary>
    public string GetLocalizedNameMaxParam() {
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

    /// <summary>
    /// Returns the first part whose type matches, and otherwise falls back to parts[0] rather than
    /// null.
    /// </summary>
    public HelmetPart GetPart(HelmetPart.HelmetPartType part) 
    {
        foreach (HelmetPart p in parts)
        {
            if (p.part == part) return p;
        }

        return parts[0];
    }

    /// <summary>
    /// Adds every stage of every part to the base, which gives the stats the helmet would have with
    /// all stages installed.
    /// </summary>
    public void CaculateMaxAttributes()
    {
        attributesMax = baseAttributes;
        for (int iii = 0; iii < Enum.GetNames(typeof(HelmetPart.HelmetPartType)).Length; iii++) 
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
        for (int iii = 0; iii < Enum.GetNames(typeof(HelmetPart.HelmetPartType)).Length; iii++) 
        {
            for (int jjj = 0; jjj < parts[iii].stages.Length; jjj++)
            {
                // A part with no active stage contributes nothing.
                if(parts[iii].GetActiveStageInPart()==null)
                    break;
                // Stages are added from the first up to and including the active one, so with
                // stage 3 active, stages 1, 2 and 3 are added. The add comes before the active
                // check, so the active stage itself counts.
                attributes.Add(parts[iii].stages[jjj].attributes);
                if(parts[iii].stages[jjj].purchasingOptions.active)
                    break;
            }
        }

        // Both variants start from the upgrade-only result, before any tuning is applied.
        this.attributesWithoutCamo = this.attributes;
		this.attributesWithoutAero = this.attributes;

        //Tunings
		Tunings.Tuning camo = Tunings.GetTuning(Tunings.TuningGroups.HelmetCamo, type, camo_type);
		Tunings.Tuning aero = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, type, aero_type);
		// Camo goes into the full result and into the no-aero variant. Aero goes into the full
		// result and into the no-camo variant.
		if (camo_leftuses > 0) {
			attributes.ApplyTuning(camo);
			attributesWithoutAero.ApplyTuning(camo);
		}
				
		if (aero_leftuses > 0) {
			attributes.ApplyTuning(aero);
			attributesWithoutCamo.ApplyTuning(aero);
		}
    }
}
