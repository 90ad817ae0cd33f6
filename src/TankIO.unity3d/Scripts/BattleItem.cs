/*
 * Generic base for an upgradable item made of parts, each with purchasable stages. It records the
 * item's purchase and delivery, builds a display name from the installed stages, and builds
 * delivery keys and localized messages from keys that subclasses supply. Its check methods walk
 * the parts and stages and pass each matching part and stage pair to a callback.
 */
using System.Collections.Generic;

public abstract class BattleItem<ItemPart, ItemPartType, PartStage>
    where ItemPart : BattleItemPart<ItemPartType, PartStage>
    where PartStage : BattleItemPartStage
{
    public static class Types
    {
        public const int none = 0;      // item type 0: no item (helmet "none")
    }

    /// <summary>
    /// The callback used by the schedule and check methods, called once for each matching part and
    /// stage.
    /// </summary>
    public delegate void OnPartStageDgt(ItemPart part, PartStage stage);

    public List<ItemPart> parts;                    // parts of the item
    public PurchasingOptions purchasingOptions;     // purchasing options: price, status etc.
    public int rankpoints_required;
    public int cup_required;
    public int rankpoints_bonus;

    public abstract string DefaultName { get; }
    protected abstract string DeliveryKey { get; }
    protected abstract string DeliveryKey1 { get; }
    protected abstract string DeliveryKey2 { get; }
    protected abstract string PartKey { get; }
    protected abstract string NamePrefix { get; }

    public abstract void RecaculateAttributes();

    public void Buy()
    {
        // Only the whole item's options change here. The stage is stored as UTC Unix seconds.
        purchasingOptions.owned = true;
        purchasingOptions.purchaseTimeUTC = Util.GetUTCUnixTimeSecsLikeInt();
    }

    public void Delivery()
    {
        purchasingOptions.delivered = true;
    }

    // sum of installed stages over all parts
    public int GetTotalStage()
    {
        int total = 0;
        foreach (ItemPart part in parts)
        {
            // A part with no active stage adds nothing.
            PartStage active = part.GetActiveStageInPart();
            if (active != null)
            {
                total += active.stage;
            }
        }
        return total;
    }

    // Gets the name with the upgrade level, 5 stages per "Mk."
    public virtual string GetLocalizedName()
    {
        int totalSum = GetTotalStage();
        int mkNumber = 1;
        int modNumber = 0;
        if (totalSum > 0)
        {
            // Each Mk holds Mods 1 to 5. A total of 0 gives Mk.1 Mod.0, 5 gives Mk.1 Mod.5, 7
            // gives Mk.2 Mod.2, and 10 gives Mk.2 Mod.5.
            modNumber = totalSum % 5;
            mkNumber = totalSum / 5;
            if (modNumber == 0)
            {
                modNumber = 5;
            }
            else
            {
                mkNumber++;
            }
        }
        return DefaultName + " Mk." + mkNumber + " Mod." + modNumber;
    }

    public string GetKey(ItemPartType part, int stage)
    {
        // With DeliveryKey "D", name "Rifle", PartKey "P", a part named Barrel and stage 3, the
        // key is "D_Rifle_PBARREL_3".
        return DeliveryKey + "_" + DefaultName + "_" + PartKey + part.ToString().ToUpper() + "_" + stage;
    }

    public string DeliveryMessage(ItemPartType part, int stage)
    {
        // Each key goes through GetWord and then GetTranslationForWord. The stage number and the
        // item name are inserted untranslated.
        return Localization.GetTranslationForWord(Localization.GetWord(DeliveryKey)) + " "
            + Localization.GetTranslationForWord(Localization.GetWord(PartKey + part.ToString().ToUpper())) + " "
            + Localization.GetTranslationForWord(Localization.GetWord(DeliveryKey1)) + " " + stage + " "
            + Localization.GetTranslationForWord(Localization.GetWord(DeliveryKey2)) + " " + DefaultName;
    }

    // bought stages still on the way
    public void ScheduleDelivery(OnPartStageDgt callback)
    {
        foreach (ItemPart part in parts)
        {
            foreach (PartStage stage in part.stages)
            {
                // Pending stages: owned, not marked delivered, and with time left above 0.
                if (stage.purchasingOptions.owned && !stage.purchasingOptions.delivered && stage.purchasingOptions.DeliveryTimeLeft > 0)
                {
                    callback(part, stage);
                }
            }
        }
    }

    // bought stages whose delivery is over
    public void CheckDelivery(OnPartStageDgt callback)
    {
        foreach (ItemPart part in parts)
        {
            foreach (PartStage stage in part.stages)
            {
                // This is the exact complement of the pending test among owned stages. At any one
                // moment, each owned stage goes to either ScheduleDelivery or CheckDelivery, never
                // both.
                if (stage.purchasingOptions.owned && (stage.purchasingOptions.delivered || stage.purchasingOptions.DeliveryTimeLeft <= 0))
                {
                    callback(part, stage);
                }
            }
        }
    }

    // installed stages
    public void CheckInstall(OnPartStageDgt callback)
    {
        foreach (ItemPart part in parts)
        {
            // At most one callback per part, for its active stage.
            PartStage stage = part.GetActiveStageInPart();
            if (stage != null)
            {
                callback(part, stage);
            }
        }
    }

    // delivered stages waiting to be installed
    public void CheckMainMenuDelivery(OnPartStageDgt callback)
    {
        // Uses the same check as CheckUpgradesDelivery.
        CheckNonInstalled(callback);
    }

    public void CheckUpgradesDelivery(OnPartStageDgt callback)
    {
        CheckNonInstalled(callback);
    }

    private void CheckNonInstalled(OnPartStageDgt callback)
    {
        foreach (ItemPart part in parts)
        {
            // At most one callback per part, for whatever GetNonInstalledStage returns.
            PartStage stage = part.GetNonInstalledStage();
            if (stage != null)
            {
                callback(part, stage);
            }
        }
    }
}
