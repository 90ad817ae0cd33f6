/// <summary>
/// One process-wide integer kept in a static field, starting at zero.
/// </summary>
public static class Rankpoints
{
	public static int Value;
}
