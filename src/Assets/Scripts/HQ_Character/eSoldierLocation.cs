// Where a soldier currently is.
public enum eSoldierLocation
{
	AT_HQ,
	AT_BASE,
	ON_MISSION,
	ASSIGNED_TO_HELICOPTER,
}
