/// <summary>
/// One helmet upgrade stage; attributes holds what this stage adds.
/// </summary>
public class HelmetPartStage : BattleItemPartStage 
{
	public HelmetAttributes attributes;         // param's changes

    public HelmetPartStage()
    {
	}
}
