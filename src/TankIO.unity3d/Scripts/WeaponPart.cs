/// <summary>
/// Weapon part definition; Weapon's attribute loops walk all nine enum values by index.
/// </summary>
public class WeaponPart : BattleItemPart<WeaponPart.WeaponPartType, WeaponPartStage>
{
    public enum WeaponPartType
    {
        buttstock = 0,
        sight,
        silencer,
        barrel,
        special,
        magazine,
        bipod,
        bullets,
		trigger
    };

    public WeaponPart() {
    }
}
