// The answer code of a tuning purchase.
public enum TuningResponse
{
	OK
}
