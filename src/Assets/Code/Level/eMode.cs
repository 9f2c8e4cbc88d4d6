// The mission modes; the order matches the six mode columns of LocaleHelper's scene table and ObjectiveWidget's icons, then the boss level.
public enum eMode
{
	RESCUE,
	ESCORT,
	REPAIR,
	EXTERMINATE,
	REINFORCEMENT,
	TUTORIAL,
	BOSS,
}
