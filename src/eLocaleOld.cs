// The locales of the older mission map (MissionData iterates the first three by index).
public enum eLocaleOld
{
	FAVELA,
	SWAMP,
	PRISON,
	NUM_LOCALS,
}
