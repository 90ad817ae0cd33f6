/// <summary>
/// One weapon upgrade stage; attributes holds what this stage adds.
/// </summary>
public class WeaponPartStage : BattleItemPartStage 
{
    public WeaponAttributes attributes;         // param's changes

    public WeaponPartStage()
    {
	}
}
