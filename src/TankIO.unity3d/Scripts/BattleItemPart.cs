using System.Linq;

public abstract class BattleItemPart<ItemPartType, PartStage> where PartStage : BattleItemPartStage
{
    public ItemPartType part;                   // part definition

    public PartStage[] stages;                  // parts parameters

    protected BattleItemPart()
    {
    }

    // make this part to be able to install
    public void BuyStage(int stage)
    {
        stages[stage-1].purchasingOptions.owned = true;
        stages[stage-1].purchasingOptions.purchaseTimeUTC = Util.GetUTCUnixTimeSecsLikeInt();
    }

    // after delivery of purchasing part is over
    public void DeliveryStage(int stage)
    {
        stages[stage-1].purchasingOptions.delivered = true;
    }

    // install a part, turn off a part that was active
    public void InstallStage(int stage)
    {
        foreach(PartStage p in stages)
        {
            if(p.stage != stages[stage-1].stage)
            {
                p.purchasingOptions.active = false;
            }
            else
            {
                p.purchasingOptions.active = true;
            }
        }
    }

    // find a stage for install in a part
    public PartStage GetStageInPartForInstall() 
    {
        for(int iii = stages.Length - 1; iii>=0; iii--)
        {
            if(!stages[iii].purchasingOptions.active && stages[iii].purchasingOptions.owned && stages[iii].purchasingOptions.delivered)
            {
                PartStage active = GetActiveStageInPart();
                if(active == null)
                {
                    return stages[iii];
                }else if(active.stage < stages[iii].stage) {
                    return stages[iii];
                }
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the non installed stage.
    /// First stage above installed stage that doesnt need delivery if not installed yet
    /// </summary>
    /// <returns>The non installed stage.</returns>
    public PartStage GetNonInstalledStage() 
    {
        PartStage active = GetActiveStageInPart();
        // there is a stage installed
        if(active != null)
        {
            return stages.Where(x => x.stage > active.stage).Where(x => !x.purchasingOptions.active).Where(x => x.purchasingOptions.owned).Where(x => x.purchasingOptions.delivered || x.purchasingOptions.DeliveryTimeLeft <= 0).FirstOrDefault();
        }
        // there is no stage installed
        return stages.Where(x => !x.purchasingOptions.active).Where(x => x.purchasingOptions.owned).Where(x => x.purchasingOptions.delivered || x.purchasingOptions.DeliveryTimeLeft <= 0).FirstOrDefault();
    }

    // find a stage for delivery in a part
    public PartStage GetStageInPartForDelivery() 
    {
        for(int iii = stages.Length - 1; iii>=0; iii--)
        {
            if(!stages[iii].purchasingOptions.active && stages[iii].purchasingOptions.owned && !stages[iii].purchasingOptions.delivered)
            {
                return stages[iii];
            }
        }
        return null;    // all stages (in this part) were delivered
    }

    // find a stage for purchase in a part
    public PartStage GetStageInPartForBuy() 
    {
        for(int iii = 0; iii<stages.Length; iii++)
        {
            if(!stages[iii].purchasingOptions.active && !stages[iii].purchasingOptions.owned && !stages[iii].purchasingOptions.delivered)
            {
                return stages[iii];
            }
        }
        return null;    // all stages (in this part) were bought
    }

    // find a last purchased stage for purchase in a part
    public PartStage GetLastPurchasedStage() 
    {
        for(int iii = stages.Length - 1; iii>=0; iii--)
        {
            if(stages[iii].purchasingOptions.owned)
            {
                return stages[iii];
            }
        }
        return null;    // no one was bought
    }

    // find a last stage for install in a part
    public PartStage GetLastStageInPart() 
    {
        return stages[stages.Length - 1];
    }

    // find a first stage for install in a part
    public PartStage GetFirstStageInPart() 
    {
        return stages[0];
    }

    // get stage for install in a part
    public PartStage GetStageInPart(int stage) 
    {
        return stages[stage - 1];
    }

    // find a new stage for purchase in a part
    public PartStage GetNewStageForPurchase() 
    {
        foreach(PartStage p in stages)
        {
            if(!p.purchasingOptions.owned)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Find a active stage in a part (for information at list of parts in garages, bundle mode/ upgrade parts mode)
    /// </summary>
    /// <returns>The active stage in part.</returns>
    public PartStage GetActiveStageInPart()
    {
        for(int iii = stages.Length - 1; iii>=0; iii--)
        {
            if(stages[iii].purchasingOptions.active)
            {
                return stages[iii];
            }
        }
        return null;
    }

    public PartStage[] GetStagesForPart()
    {
        return stages;
    }
}
