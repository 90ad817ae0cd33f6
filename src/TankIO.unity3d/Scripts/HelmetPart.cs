/// <summary>
/// Helmet part definition; Helmet's attribute loops walk its four enum values.
/// </summary>
public class HelmetPart : BattleItemPart<HelmetPart.HelmetPartType, HelmetPartStage>
{
    public enum HelmetPartType
    {
        armor = 0,
        battery,
        special,
		secretiveness
    };

    public HelmetPart() {
    }
}
