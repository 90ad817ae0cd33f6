/// <summary>
/// Tells whether anything the player bought is still being delivered. An item counts when it is
/// owned, not yet delivered and has DeliveryTimeLeft above zero. The weapon and helmet checks scan
/// each item's purchasingOptions. The part checks walk every item's parts and every stage of each
/// part. Each method returns true at the first match, and false when nothing matches or the lists
/// are empty.
/// </summary>
public static class Checkers
{
    // bought and still on the way
    private static bool IsInDelivery(PurchasingOptions po)
    {
        return po.owned && !po.delivered && po.DeliveryTimeLeft > 0;
    }

    public static bool IsWeaponsInDelivery()
    {
        foreach (Weapon w in Weapons.weapons)
        {
            if (IsInDelivery(w.purchasingOptions))
                return true;
        }
        return false;
    }

    public static bool IsWeaponPartsInDelivery()
    {
        foreach (Weapon w in Weapons.weapons)
        {
            foreach (WeaponPart p in w.parts)
            {
                foreach (WeaponPartStage s in p.stages)
                {
                    if (IsInDelivery(s.purchasingOptions))
                        return true;
                }
            }
        }
        return false;
    }

    public static bool IsHelmetsIndelivery()
    {
        foreach (Helmet h in Helmets.helmets)
        {
            if (IsInDelivery(h.purchasingOptions))
                return true;
        }
        return false;
    }

    public static bool IsHelmetPartsIndelivery()
    {
        foreach (Helmet h in Helmets.helmets)
        {
            foreach (HelmetPart p in h.parts)
            {
                foreach (HelmetPartStage s in p.stages)
                {
                    if (IsInDelivery(s.purchasingOptions))
                        return true;
                }
            }
        }
        return false;
    }
}
