/// <summary>
/// Static level numbers for ammo, weapon and helmet, shared across the game.
/// </summary>
public static class AmmoLevel
{
	public static int AMMOLEVEL;
	public static int WEAPONLEVEL;
	public static int HELMETLEVEL;
}
