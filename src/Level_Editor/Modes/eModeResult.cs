// The medal a finished mission earns.
public enum eModeResult
{
	FAILED,
	SILVER,
	GOLD,
}
