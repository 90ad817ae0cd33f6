/*
 * Holds one static list of weapons loaded from JSON and acts as a facade for buying, delivering
 * and installing weapons and the stages of their parts. Loading happens either in one pass with
 * SetData, or in two: SetDataBase rebuilds the catalog, then SetDataUser overlays player state
 * onto it by position. Each weapon's active flag decides what GetActiveWeapon returns.
 * InstallWeapon and InstallStage change that state and then trigger attribute recalculation. Most
 * part and stage queries are passed straight through to WeaponPart.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

public static class Weapons
{
    /// <summary>
    /// The order of this list carries meaning: the lookups return the first match,
    /// GetNextWeaponToBuy works from positions, and SetDataUser pairs its JSON entries with entries
    /// here by index. SetData and SetDataBase empty it and refill it.
    /// </summary>
    public static List<Weapon> weapons = new List<Weapon>(); // Массив со всеми оружиями

    /// <summary>
    /// Releases the model of each weapon whose active flag is false, so only selected weapons keep
    /// a loaded model. Resources.UnloadUnusedAssets then lets Unity free assets that are no longer
    /// referenced.
    /// </summary>
    public static void UnloadUnusedWeapons()
    {
        foreach (Weapon weapon in Weapons.weapons)
        {
            if (weapon.purchasingOptions.active == false)
            {
                // Passing true lets DestroyImmediate destroy an asset, not only a scene object.
                // The field is cleared afterwards so it no longer refers to the destroyed object.
                UnityEngine.Object.DestroyImmediate(weapon.bundleOptions.model, true);
                weapon.bundleOptions.model = null;
            }
        }
        Debug.Log("UnloadUnusedWeapons");
        // UnloadUnusedAssets returns an AsyncOperation that is not awaited here, so memory may be
        // released after this method has returned.
        Resources.UnloadUnusedAssets();
    }

    // Купить, доставить, поставить
    public static void BuyWeapon(Weapon weapon)
    {
        // Buy, delivery and stage operations are forwarded unchanged to Weapon or WeaponPart. This
        // class adds no checks of money, ownership or call order on top of them.
        weapon.Buy();
    }

    public static void DeliveryWeapon(Weapon weapon)
    {
        weapon.Delivery();
    }

    /// <summary>
    /// Selection is by type, not by instance: every weapon whose type equals the chosen weapon's
    /// type gets active = true, and all others get false. If two entries shared a type, both would
    /// become active, and GetActiveWeapon would return whichever comes first in the list.
    /// Attributes are recalculated only for the weapon passed in.
    /// </summary>
    public static void InstallWeapon(Weapon weapon)
    {
        // Оставляем выбранным только тот тип оружия, на который переключились
        foreach (Weapon w in Weapons.weapons)
        {
            // The flag is written for every weapon, including ones that are already inactive, so
            // after the loop no weapon of another type can remain active.
            if (w.type != weapon.type)
            {
                w.purchasingOptions.active = false;
            }
            else
            {
                w.purchasingOptions.active = true;
            }
        }
        RecaculateAttributes(weapon);
    }

    // Купить, доставить, поставить часть
    public static void BuyStage(int stage, WeaponPart part)
    {
        // Stage operations take a stage number and the part it belongs to; the part alone decides
        // what that number refers to.
        part.BuyStage(stage);
    }

    public static void DeliveryStage(int stage, WeaponPart part)
    {
        part.DeliveryStage(stage);
    }

    public static void RecaculateAttributes(Weapon w)
    {
        w.RecaculateAttributes();
    }

    /// <summary>
    /// After the stage is installed, the attributes of the active weapon are recalculated. The part
    /// is not checked against that weapon, so the two match only when the part belongs to the
    /// active weapon.
    /// </summary>
    public static void InstallStage(int stage, WeaponPart part)
    {
        part.InstallStage(stage);

        // GetActiveWeapon returns null when no weapon is active or owned, and the next line calls
        // a method on the result. At least one of those flags must therefore be set before
        // InstallStage is called.
        Weapon wp = Weapons.GetActiveWeapon();
        wp.RecaculateAttributes();
    }

    // Получение информации об оружии
    public static Weapon GetActiveWeapon()
    {
        // An empty list only logs an error and execution continues: both loops find nothing, and
        // the method logs a second error and returns null.
        if (Weapons.weapons.Count == 0)
        {
            Debug.LogError("Weapons is not set. Please, start the game from first scene");
        }
        // Lookup runs in two passes. The first weapon flagged active wins, and only if none is
        // active does the first owned weapon count. For example, with A (owned) and B (owned,
        // active) in that order, the result is B.
        foreach (Weapon w in Weapons.weapons)
        {
            if (w.purchasingOptions.active == true)
            {
                return w;
            }
        }

        // This fallback returns an owned weapon without setting its active flag, so
        // UnloadUnusedWeapons still treats that weapon as inactive and destroys its model.
        foreach (Weapon w in Weapons.weapons)
        {
            if (w.purchasingOptions.owned == true)
            {
                return w;
            }
        }

        Debug.LogError("Active weapon not found!");
        return null;
    }

    /// <summary>
    /// Finds the position of the last delivered weapon and returns the entry right after it,
    /// clamped to the last entry. With five weapons where indices 0 and 2 are delivered, index ends
    /// at 2 and weapons[3] is returned. If index 4 is delivered, weapons[4] itself is returned.
    /// </summary>
    public static Weapon GetNextWeaponToBuy()
    {
        if (Weapons.weapons.Count == 0)
        {
            Debug.LogError("Weapons is not set. Please, start the game from first scene");
        }
        // index starts at 0, so when nothing is delivered the method returns weapons[1] (or
        // weapons[0] with a one-element list), exactly as when only weapons[0] is delivered.
        int index = 0;
        // The loop does not stop at the first hit; later delivered weapons overwrite index, so
        // gaps are ignored and only the highest delivered position counts.
        for (int i = 0; i < Weapons.weapons.Count; i++)
        {
            if (Weapons.weapons[i].purchasingOptions.delivered == true)
            {
                index = i;
            }
        }
        // With an empty list, Count - 1 is -1 and 0 >= -1 holds, so indexing with -1 throws
        // ArgumentOutOfRangeException after the logged error.
        return Weapons.weapons[index >= Weapons.weapons.Count - 1 ? Weapons.weapons.Count - 1 : (index + 1)];
    }

    /// <summary>
    /// Returns the first weapon with the given type in list order. A missing type logs an error and
    /// returns null, which the caller has to handle.
    /// </summary>
    public static Weapon GetWeaponViaType(int type)
    {
        if (Weapons.weapons.Count == 0)
        {
            Debug.LogError("Weapons is not set. Please, start the game from first scene");
        }
        foreach (Weapon w in Weapons.weapons)
        {
            if (w.type == type)
            {
                return w;
            }
        }
        Debug.LogError("Weapon not found!");
        return null;
    }

    public static Weapon GetWeaponViaName(string name)
    {
        if (Weapons.weapons.Count == 0)
        {
            Debug.LogError("Weapons is not set. Please, start the game from first scene");
        }
        foreach (Weapon w in Weapons.weapons)
        {
            // String == compares ordinally and case-sensitively, so the argument must match the
            // "nm" value from the JSON exactly.
            if (w.name == name)
            {
                return w;
            }
        }
        Debug.LogError("Weapon not found!");
        return null;
    }


    // Получение информации о частях оружия

    public static WeaponPart GetPart(Weapon w, WeaponPart.WeaponPartType part)
    {
        // The part and stage queries from here on pass through to Weapon.GetPart and WeaponPart
        // without extra logic; their rules live in those types.
        return w.GetPart(part);
    }

    public static WeaponPartStage GetActiveStageInPart(WeaponPart p)
    {
        return p.GetActiveStageInPart();
    }

    public static WeaponPartStage GetStageInPartForInstall(WeaponPart p)
    {
        return p.GetStageInPartForInstall();
    }
    public static WeaponPartStage GetStageInPartForDelivery(WeaponPart p)
    {
        return p.GetStageInPartForDelivery();
    }
    public static WeaponPartStage GetStageInPartForBuy(WeaponPart p)
    {
        return p.GetStageInPartForBuy();
    }

    public static WeaponPartStage GetLastPurchasedStage(WeaponPart p)
    {
        return p.GetLastPurchasedStage();
    }

    public static WeaponPartStage GetLastStageInPart(WeaponPart p)
    {
        return p.GetLastStageInPart();
    }

    public static WeaponPartStage GetFirstStageInPart(WeaponPart p)
    {
        return p.GetFirstStageInPart();
    }

    public static WeaponPartStage GetStageInPart(WeaponPart p, int stage)
    {
        return p.GetStageInPart(stage);
    }

    public static WeaponPartStage GetNewStageForPurchase(WeaponPart p)
    {
        return p.GetNewStageForPurchase();
    }

    public static WeaponPartStage[] GetStagesForPart(WeaponPart p)
    {
        return p.GetStagesForPart();
    }

    /// <summary>
    /// Full load: rebuilds the list from one JSON document that holds both catalog values and
    /// player state for every weapon, part and stage. Each weapon gets CaculateMaxAttributes and
    /// RecaculateAttributes before it is added, so the list only ever holds weapons that have been
    /// through both.
    /// </summary>
    public static void SetData(string[] jsondata)
    {
        string fullString = string.Empty;

        // The list is cleared before parsing starts. If parsing or an Enum.Parse call throws, the
        // list is left empty or partly filled rather than keeping the previous data.
        Weapons.weapons.Clear();

        foreach (string j in jsondata)
        {
            // Chunks are joined in order with no separator, so each one must be a raw slice of the
            // document; a value may even be split across two chunks.
            fullString += j;
        }

        // Only the local parameter is set to null; the caller's array is unaffected.
        jsondata = null;

        // A top-level "weapons" array is expected, with short keys: for example "nm" fills name,
        // "t" type, "pO" purchasing options, "bA" base attributes, "a" current attributes and "p"
        // parts.
        JSONNode data = JSON.Parse(fullString);

        // k is also the weapon's position in the list, and SetDataUser later relies on that
        // position to find the same weapon again.
        for (int k = 0; k < data["weapons"].Count; k++)
        {
            Weapon w = new Weapon();            

            w.name = data["weapons"][k]["nm"].Value;
            w.type = data["weapons"][k]["t"].AsInt;
            w.rankpoints_required = data["weapons"][k]["rr"].AsInt;
            w.cup_required = data["weapons"][k]["cr"].AsInt;
            w.rankpoints_bonus = data["weapons"][k]["rb"].AsInt;
            w.def_camo = data["weapons"][k]["dfc"].AsInt;
            w.def_camo_battles = data["weapons"][k]["dfcb"].AsInt;
            w.def_handling = data["weapons"][k]["dfh"].AsInt;
            w.def_handling_battles = data["weapons"][k]["dfhb"].AsInt;
            w.ir_bonus = data["weapons"][k]["irb"].AsInt;
            w.stamina_bonus = data["weapons"][k]["stb"].AsInt;

            w.weapon_required = data["weapons"][k]["wrq"].AsInt;
            w.mod_required = data["weapons"][k]["mrq"].AsInt;
            w.dollars_mod = data["weapons"][k]["dm"].AsInt;

            w.bundleOptions = new WeaponBundleOptions();

            w.bundleOptions.version = data["weapons"][k]["bO"]["v"].AsInt;

            w.purchasingOptions = new PurchasingOptions();

            // purchaseTimeUTC is read with AsInt, so the stored time must fit in a 32-bit integer.
            w.purchasingOptions.purchaseTimeUTC = data["weapons"][k]["pO"]["pt"].AsInt;
            w.purchasingOptions.cost = data["weapons"][k]["pO"]["c"].AsInt;
            // costType is stored as a string and converted with Enum.Parse. That call accepts an
            // enum name or a numeric string and throws ArgumentException for a name not defined in
            // Money.MoneyTypes, which aborts the whole load.
            w.purchasingOptions.costType = (Money.MoneyTypes)Enum.Parse(typeof(Money.MoneyTypes), data["weapons"][k]["pO"]["ct"].Value);
            w.purchasingOptions.deliveryCost = data["weapons"][k]["pO"]["dC"].AsInt;
            w.purchasingOptions.deliveryTime = data["weapons"][k]["pO"]["dT"].AsInt;
            w.purchasingOptions.active = data["weapons"][k]["pO"]["a"].AsBool;
            w.purchasingOptions.owned = data["weapons"][k]["pO"]["o"].AsBool;
            w.purchasingOptions.delivered = data["weapons"][k]["pO"]["d"].AsBool;

            w.baseAttributes = new WeaponAttributes();

            w.baseAttributes.damage = data["weapons"][k]["bA"]["de"].AsDouble;
            w.baseAttributes.speed = data["weapons"][k]["bA"]["sd"].AsDouble;
            w.baseAttributes.zoom = data["weapons"][k]["bA"]["zm"].AsDouble;
            w.baseAttributes.stability = data["weapons"][k]["bA"]["sy"].AsDouble;
            w.baseAttributes.amount = data["weapons"][k]["bA"]["at"].AsDouble;
            w.baseAttributes.zoomFovMin = data["weapons"][k]["bA"]["zmi"].AsDouble;
            w.baseAttributes.zoomFovMax = data["weapons"][k]["bA"]["zma"].AsDouble;
            w.baseAttributes.zoomNoiseRadiusX = data["weapons"][k]["bA"]["znrx"].AsDouble;
            w.baseAttributes.zoomNoiseRadiusY = data["weapons"][k]["bA"]["znry"].AsDouble;
            w.baseAttributes.zoomNoiseSpeed = data["weapons"][k]["bA"]["zns"].AsDouble;
            w.baseAttributes.zoomNoiseRotateSpeed = data["weapons"][k]["bA"]["znrs"].AsDouble;
            w.baseAttributes.shootStun = data["weapons"][k]["bA"]["ss"].AsDouble;
            w.baseAttributes.shootStunOutSpeed = data["weapons"][k]["bA"]["ssos"].AsDouble;
            w.baseAttributes.shootStunInSpeed = data["weapons"][k]["bA"]["ssis"].AsDouble;
            w.baseAttributes.shootPower = data["weapons"][k]["bA"]["sp"].AsDouble;
            w.baseAttributes.shootPowerOutSpeed = data["weapons"][k]["bA"]["spos"].AsDouble;
            w.baseAttributes.shootPowerInSpeed = data["weapons"][k]["bA"]["spis"].AsDouble;
            w.baseAttributes.bulletSpeed = data["weapons"][k]["bA"]["bs"].AsDouble;
            w.baseAttributes.fireSpeed = data["weapons"][k]["bA"]["fs"].AsDouble;
            w.baseAttributes.reloadSpeed = data["weapons"][k]["bA"]["rs"].AsDouble;
            w.baseAttributes.zoomInSpeed = data["weapons"][k]["bA"]["zis"].AsDouble;
            w.baseAttributes.armor = data["weapons"][k]["bA"]["ar"].AsDouble;
            w.baseAttributes.FOVSpeed = data["weapons"][k]["bA"]["fov"].AsDouble;

            // The current attributes use the same key layout as the base attributes; only the
            // parent key differs, "a" instead of "bA".
            w.attributes = new WeaponAttributes();

            w.attributes.damage = data["weapons"][k]["a"]["de"].AsDouble;
            w.attributes.speed = data["weapons"][k]["a"]["sd"].AsDouble;
            w.attributes.zoom = data["weapons"][k]["a"]["zm"].AsDouble;
            w.attributes.stability = data["weapons"][k]["a"]["sy"].AsDouble;
            w.attributes.amount = data["weapons"][k]["a"]["at"].AsDouble;
            w.attributes.zoomFovMin = data["weapons"][k]["a"]["zmi"].AsDouble;
            w.attributes.zoomFovMax = data["weapons"][k]["a"]["zma"].AsDouble;
            w.attributes.zoomNoiseRadiusX = data["weapons"][k]["a"]["znrx"].AsDouble;
            w.attributes.zoomNoiseRadiusY = data["weapons"][k]["a"]["znry"].AsDouble;
            w.attributes.zoomNoiseSpeed = data["weapons"][k]["a"]["zns"].AsDouble;
            w.attributes.zoomNoiseRotateSpeed = data["weapons"][k]["a"]["znrs"].AsDouble;
            w.attributes.shootStun = data["weapons"][k]["a"]["ss"].AsDouble;
            w.attributes.shootStunOutSpeed = data["weapons"][k]["a"]["ssos"].AsDouble;
            w.attributes.shootStunInSpeed = data["weapons"][k]["a"]["ssis"].AsDouble;
            w.attributes.shootPower = data["weapons"][k]["a"]["sp"].AsDouble;
            w.attributes.shootPowerOutSpeed = data["weapons"][k]["a"]["spos"].AsDouble;
            w.attributes.shootPowerInSpeed = data["weapons"][k]["a"]["spis"].AsDouble;
            w.attributes.bulletSpeed = data["weapons"][k]["a"]["bs"].AsDouble;
            w.attributes.fireSpeed = data["weapons"][k]["a"]["fs"].AsDouble;
            w.attributes.reloadSpeed = data["weapons"][k]["a"]["rs"].AsDouble;
            w.attributes.zoomInSpeed = data["weapons"][k]["a"]["zis"].AsDouble;
            w.attributes.armor = data["weapons"][k]["a"]["ar"].AsDouble;
            w.attributes.FOVSpeed = data["weapons"][k]["a"]["fov"].AsDouble;

            w.parts = new List<WeaponPart>();

            // Parts are appended in JSON order. Each part's stages array is sized exactly to the
            // JSON stage count. The array slot m and the "stage" number read below are separate
            // values: the slot is position, "stage" is whatever number the data gives.
            for (int t = 0; t < data["weapons"][k]["p"].Count; t++)
            {
                WeaponPart p = new WeaponPart();
                // Part type is parsed from its name with Enum.Parse, with the same throwing
                // behaviour as costType.
                p.part = (WeaponPart.WeaponPartType)Enum.Parse(typeof(WeaponPart.WeaponPartType), data["weapons"][k]["p"][t]["part"].Value);

                int count = data["weapons"][k]["p"][t]["stages"].Count;
                p.stages = new WeaponPartStage[count];

                for (int m = 0; m < count; m++)
                {
                    p.stages[m] = new WeaponPartStage();
                    p.stages[m].stage = data["weapons"][k]["p"][t]["stages"][m]["stage"].AsInt;

                    p.stages[m].attributes = new WeaponAttributes();

                    p.stages[m].attributes.damage = data["weapons"][k]["p"][t]["stages"][m]["a"]["de"].AsDouble;
                    p.stages[m].attributes.speed = data["weapons"][k]["p"][t]["stages"][m]["a"]["sd"].AsDouble;
                    p.stages[m].attributes.zoom = data["weapons"][k]["p"][t]["stages"][m]["a"]["zm"].AsDouble;
                    p.stages[m].attributes.stability = data["weapons"][k]["p"][t]["stages"][m]["a"]["sy"].AsDouble;
                    p.stages[m].attributes.amount = data["weapons"][k]["p"][t]["stages"][m]["a"]["at"].AsDouble;
                    p.stages[m].attributes.zoomFovMin = data["weapons"][k]["p"][t]["stages"][m]["a"]["zmi"].AsDouble;
                    p.stages[m].attributes.zoomFovMax = data["weapons"][k]["p"][t]["stages"][m]["a"]["zma"].AsDouble;
                    p.stages[m].attributes.zoomNoiseRadiusX = data["weapons"][k]["p"][t]["stages"][m]["a"]["znrx"].AsDouble;
                    p.stages[m].attributes.zoomNoiseRadiusY = data["weapons"][k]["p"][t]["stages"][m]["a"]["znry"].AsDouble;
                    p.stages[m].attributes.zoomNoiseSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["zns"].AsDouble;
                    p.stages[m].attributes.zoomNoiseRotateSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["znrs"].AsDouble;
                    p.stages[m].attributes.shootStun = data["weapons"][k]["p"][t]["stages"][m]["a"]["ss"].AsDouble;
                    p.stages[m].attributes.shootStunOutSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["ssos"].AsDouble;
                    p.stages[m].attributes.shootStunInSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["ssis"].AsDouble;
                    p.stages[m].attributes.shootPower = data["weapons"][k]["p"][t]["stages"][m]["a"]["sp"].AsDouble;
                    p.stages[m].attributes.shootPowerOutSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["spos"].AsDouble;
                    p.stages[m].attributes.shootPowerInSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["spis"].AsDouble;
                    p.stages[m].attributes.bulletSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["bs"].AsDouble;
                    p.stages[m].attributes.fireSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["fs"].AsDouble;
                    p.stages[m].attributes.reloadSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["rs"].AsDouble;
                    p.stages[m].attributes.zoomInSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["zis"].AsDouble;
                    p.stages[m].attributes.armor = data["weapons"][k]["p"][t]["stages"][m]["a"]["ar"].AsDouble;
                    p.stages[m].attributes.FOVSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["fov"].AsDouble;

                    p.stages[m].purchasingOptions = new PurchasingOptions();

                    p.stages[m].purchasingOptions.purchaseTimeUTC = data["weapons"][k]["p"][t]["stages"][m]["pO"]["pt"].AsInt;
                    p.stages[m].purchasingOptions.cost = data["weapons"][k]["p"][t]["stages"][m]["pO"]["c"].AsInt;
                    p.stages[m].purchasingOptions.deliveryCost = data["weapons"][k]["p"][t]["stages"][m]["pO"]["dC"].AsInt;
                    p.stages[m].purchasingOptions.deliveryTime = data["weapons"][k]["p"][t]["stages"][m]["pO"]["dT"].AsInt;
                    p.stages[m].purchasingOptions.active = data["weapons"][k]["p"][t]["stages"][m]["pO"]["a"].AsBool;
                    p.stages[m].purchasingOptions.owned = data["weapons"][k]["p"][t]["stages"][m]["pO"]["o"].AsBool;
                    p.stages[m].purchasingOptions.delivered = data["weapons"][k]["p"][t]["stages"][m]["pO"]["d"].AsBool;

                    // The description is not read from the JSON; every stage gets this same fixed
                    // text.
                    p.stages[m].description = "Bla bla bla";
                }

                w.parts.Add(p);
            }

            // At weapon level "ct" fills camo_type, while inside "pO" the same key fills costType,
            // so the nesting level decides the meaning. Camo and handling state are read here and
            // in SetDataUser, but not in SetDataBase.
            w.camo_type = data["weapons"][k]["ct"].AsInt;
            w.camo_leftuses = data["weapons"][k]["clu"].AsInt;
            w.handling_type = data["weapons"][k]["ht"].AsInt;
            w.handling_leftuses = data["weapons"][k]["hlu"].AsInt;
            w.parts_stages_sum = data["weapons"][k]["pss"].AsInt;

            // Both calculations run after the parts loop, so they see the complete parts list.
            // Maximum attributes are computed before the current ones are recalculated.
            w.CaculateMaxAttributes();
            RecaculateAttributes(w);

            Weapons.weapons.Add(w);
        }
        
    }

    /// <summary>
    /// Catalog-only load with the same structure as SetData. It reads no player state: no purchase
    /// time, no active, owned or delivered flags on weapons or stages, and no camo or handling
    /// values. Those fields keep whatever the new objects start with until SetDataUser fills them.
    /// Only CaculateMaxAttributes is called here, not RecaculateAttributes.
    /// </summary>
    public static void SetDataBase(string[] jsondata)
    {
        string fullString = string.Empty;

        Weapons.weapons.Clear();

        foreach (string j in jsondata)
        {
            fullString += j;
        }

        jsondata = null;

        JSONNode data = JSON.Parse(fullString);

        for (int k = 0; k < data["weapons"].Count; k++)
        {
            Weapon w = new Weapon();

            w.name = data["weapons"][k]["nm"].Value;
            w.type = data["weapons"][k]["t"].AsInt;
            w.rankpoints_required = data["weapons"][k]["rr"].AsInt;
            w.cup_required = data["weapons"][k]["cr"].AsInt;
            w.rankpoints_bonus = data["weapons"][k]["rb"].AsInt;
            w.def_camo = data["weapons"][k]["dfc"].AsInt;
            w.def_camo_battles = data["weapons"][k]["dfcb"].AsInt;
            w.def_handling = data["weapons"][k]["dfh"].AsInt;
            w.def_handling_battles = data["weapons"][k]["dfhb"].AsInt;
            w.ir_bonus = data["weapons"][k]["irb"].AsInt;
            w.stamina_bonus = data["weapons"][k]["stb"].AsInt;

            w.weapon_required = data["weapons"][k]["wrq"].AsInt;
            w.mod_required = data["weapons"][k]["mrq"].AsInt;
            w.dollars_mod = data["weapons"][k]["dm"].AsInt;

            w.bundleOptions = new WeaponBundleOptions();

            w.bundleOptions.version = data["weapons"][k]["bO"]["v"].AsInt;

            w.purchasingOptions = new PurchasingOptions();

            w.purchasingOptions.cost = data["weapons"][k]["pO"]["c"].AsInt;
            w.purchasingOptions.costType = (Money.MoneyTypes)Enum.Parse(typeof(Money.MoneyTypes), data["weapons"][k]["pO"]["ct"].Value);
            w.purchasingOptions.deliveryCost = data["weapons"][k]["pO"]["dC"].AsInt;
            w.purchasingOptions.deliveryTime = data["weapons"][k]["pO"]["dT"].AsInt;

            w.baseAttributes = new WeaponAttributes();

            w.baseAttributes.damage = data["weapons"][k]["bA"]["de"].AsDouble;
            w.baseAttributes.speed = data["weapons"][k]["bA"]["sd"].AsDouble;
            w.baseAttributes.zoom = data["weapons"][k]["bA"]["zm"].AsDouble;
            w.baseAttributes.stability = data["weapons"][k]["bA"]["sy"].AsDouble;
            w.baseAttributes.amount = data["weapons"][k]["bA"]["at"].AsDouble;
            w.baseAttributes.zoomFovMin = data["weapons"][k]["bA"]["zmi"].AsDouble;
            w.baseAttributes.zoomFovMax = data["weapons"][k]["bA"]["zma"].AsDouble;
            w.baseAttributes.zoomNoiseRadiusX = data["weapons"][k]["bA"]["znrx"].AsDouble;
            w.baseAttributes.zoomNoiseRadiusY = data["weapons"][k]["bA"]["znry"].AsDouble;
            w.baseAttributes.zoomNoiseSpeed = data["weapons"][k]["bA"]["zns"].AsDouble;
            w.baseAttributes.zoomNoiseRotateSpeed = data["weapons"][k]["bA"]["znrs"].AsDouble;
            w.baseAttributes.shootStun = data["weapons"][k]["bA"]["ss"].AsDouble;
            w.baseAttributes.shootStunOutSpeed = data["weapons"][k]["bA"]["ssos"].AsDouble;
            w.baseAttributes.shootStunInSpeed = data["weapons"][k]["bA"]["ssis"].AsDouble;
            w.baseAttributes.shootPower = data["weapons"][k]["bA"]["sp"].AsDouble;
            w.baseAttributes.shootPowerOutSpeed = data["weapons"][k]["bA"]["spos"].AsDouble;
            w.baseAttributes.shootPowerInSpeed = data["weapons"][k]["bA"]["spis"].AsDouble;
            w.baseAttributes.bulletSpeed = data["weapons"][k]["bA"]["bs"].AsDouble;
            w.baseAttributes.fireSpeed = data["weapons"][k]["bA"]["fs"].AsDouble;
            w.baseAttributes.reloadSpeed = data["weapons"][k]["bA"]["rs"].AsDouble;
            w.baseAttributes.zoomInSpeed = data["weapons"][k]["bA"]["zis"].AsDouble;
            w.baseAttributes.armor = data["weapons"][k]["bA"]["ar"].AsDouble;
            w.baseAttributes.FOVSpeed = data["weapons"][k]["bA"]["fov"].AsDouble;

            w.attributes = new WeaponAttributes();

            // attributes takes the value of baseAttributes and replaces the instance created on
            // the line above; unlike in SetData, no "a" key is read.
            w.attributes = w.baseAttributes;

            w.parts = new List<WeaponPart>();

            for (int t = 0; t < data["weapons"][k]["p"].Count; t++)
            {
                WeaponPart p = new WeaponPart();
                p.part = (WeaponPart.WeaponPartType)Enum.Parse(typeof(WeaponPart.WeaponPartType), data["weapons"][k]["p"][t]["part"].Value);

                int count = data["weapons"][k]["p"][t]["stages"].Count;
                p.stages = new WeaponPartStage[count];

                for (int m = 0; m < count; m++)
                {
                    p.stages[m] = new WeaponPartStage();
                    p.stages[m].stage = data["weapons"][k]["p"][t]["stages"][m]["stage"].AsInt;

                    p.stages[m].attributes = new WeaponAttributes();

                    p.stages[m].attributes.damage = data["weapons"][k]["p"][t]["stages"][m]["a"]["de"].AsDouble;
                    p.stages[m].attributes.speed = data["weapons"][k]["p"][t]["stages"][m]["a"]["sd"].AsDouble;
                    p.stages[m].attributes.zoom = data["weapons"][k]["p"][t]["stages"][m]["a"]["zm"].AsDouble;
                    p.stages[m].attributes.stability = data["weapons"][k]["p"][t]["stages"][m]["a"]["sy"].AsDouble;
                    p.stages[m].attributes.amount = data["weapons"][k]["p"][t]["stages"][m]["a"]["at"].AsDouble;
                    p.stages[m].attributes.zoomFovMin = data["weapons"][k]["p"][t]["stages"][m]["a"]["zmi"].AsDouble;
                    p.stages[m].attributes.zoomFovMax = data["weapons"][k]["p"][t]["stages"][m]["a"]["zma"].AsDouble;
                    p.stages[m].attributes.zoomNoiseRadiusX = data["weapons"][k]["p"][t]["stages"][m]["a"]["znrx"].AsDouble;
                    p.stages[m].attributes.zoomNoiseRadiusY = data["weapons"][k]["p"][t]["stages"][m]["a"]["znry"].AsDouble;
                    p.stages[m].attributes.zoomNoiseSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["zns"].AsDouble;
                    p.stages[m].attributes.zoomNoiseRotateSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["znrs"].AsDouble;
                    p.stages[m].attributes.shootStun = data["weapons"][k]["p"][t]["stages"][m]["a"]["ss"].AsDouble;
                    p.stages[m].attributes.shootStunOutSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["ssos"].AsDouble;
                    p.stages[m].attributes.shootStunInSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["ssis"].AsDouble;
                    p.stages[m].attributes.shootPower = data["weapons"][k]["p"][t]["stages"][m]["a"]["sp"].AsDouble;
                    p.stages[m].attributes.shootPowerOutSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["spos"].AsDouble;
                    p.stages[m].attributes.shootPowerInSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["spis"].AsDouble;
                    p.stages[m].attributes.bulletSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["bs"].AsDouble;
                    p.stages[m].attributes.fireSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["fs"].AsDouble;
                    p.stages[m].attributes.reloadSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["rs"].AsDouble;
                    p.stages[m].attributes.zoomInSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["zis"].AsDouble;
                    p.stages[m].attributes.armor = data["weapons"][k]["p"][t]["stages"][m]["a"]["ar"].AsDouble;
                    p.stages[m].attributes.FOVSpeed = data["weapons"][k]["p"][t]["stages"][m]["a"]["fov"].AsDouble;

                    p.stages[m].purchasingOptions = new PurchasingOptions();

                    // Stage purchasing options get only cost, deliveryCost and deliveryTime.
                    // Stages have no costType in either loader.
                    p.stages[m].purchasingOptions.cost = data["weapons"][k]["p"][t]["stages"][m]["pO"]["c"].AsInt;
                    p.stages[m].purchasingOptions.deliveryCost = data["weapons"][k]["p"][t]["stages"][m]["pO"]["dC"].AsInt;
                    p.stages[m].purchasingOptions.deliveryTime = data["weapons"][k]["p"][t]["stages"][m]["pO"]["dT"].AsInt;

                    p.stages[m].description = "Bla bla bla";
                }

                w.parts.Add(p);
            }

            w.parts_stages_sum = data["weapons"][k]["pss"].AsInt;

            w.CaculateMaxAttributes();

            Weapons.weapons.Add(w);
        }
    }

    /// <summary>
    /// Overlays player state onto weapons already built by SetDataBase, without clearing the list
    /// or adding entries. Weapons, parts and stages are matched purely by position, so the user
    /// JSON must list them in the same order as the catalog JSON. For example, user entry k = 2
    /// updates Weapons.weapons[2] whatever its name. An entry beyond the list, part or stage count
    /// throws an out-of-range exception. Catalog weapons past the end of the user array keep their
    /// catalog-only state.
    /// </summary>
    public static void SetDataUser(string[] jsondata)
    {

        string fullString = string.Empty;

        foreach (string j in jsondata)
        {
            fullString += j;
        }

        jsondata = null;

        JSONNode data = JSON.Parse(fullString);

        for (int k = 0; k < data["weapons"].Count; k++)
        {
            // Nothing checks that names or types agree; position alone decides which weapon is
            // updated.
            Weapon w = Weapons.weapons[k];

            w.purchasingOptions.purchaseTimeUTC = data["weapons"][k]["pO"]["pt"].AsInt;
            w.purchasingOptions.active = data["weapons"][k]["pO"]["a"].AsBool;
            w.purchasingOptions.owned = data["weapons"][k]["pO"]["o"].AsBool;
            w.purchasingOptions.delivered = data["weapons"][k]["pO"]["d"].AsBool;

            for (int t = 0; t < data["weapons"][k]["p"].Count; t++)
            {
                WeaponPart p = w.parts[t];              

                int count = data["weapons"][k]["p"][t]["stages"].Count;

                for (int m = 0; m < count; m++)
                {
                    // Only purchase time and the three flags are written. Cost, delivery values
                    // and attributes keep their catalog values.
                    p.stages[m].purchasingOptions.purchaseTimeUTC = data["weapons"][k]["p"][t]["stages"][m]["pO"]["pt"].AsInt;
                    p.stages[m].purchasingOptions.active = data["weapons"][k]["p"][t]["stages"][m]["pO"]["a"].AsBool;
                    p.stages[m].purchasingOptions.owned = data["weapons"][k]["p"][t]["stages"][m]["pO"]["o"].AsBool;
                    p.stages[m].purchasingOptions.delivered = data["weapons"][k]["p"][t]["stages"][m]["pO"]["d"].AsBool;
                }
                
            }

            w.camo_type = data["weapons"][k]["ct"].AsInt;
            w.camo_leftuses = data["weapons"][k]["clu"].AsInt;
            w.handling_type = data["weapons"][k]["ht"].AsInt;
            w.handling_leftuses = data["weapons"][k]["hlu"].AsInt;

            // Recalculation runs per weapon after its parts and stages have been updated, so it
            // works on the overlaid state.
            RecaculateAttributes(w);
        }

    }

    /// <summary>
    /// The body is empty, so calling this method changes nothing.
    /// </summary>
    public static void SetDataForTest()
    {
    }
}
