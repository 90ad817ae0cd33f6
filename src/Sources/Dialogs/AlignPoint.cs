/// <summary>
/// Three horizontal alignment choices; None is the default, with value zero.
/// </summary>
public enum AlignPoint
{
	None,
	Left,
	Right
}
