// The time of day a mission is played in (index of LocaleHelper's day/night scene column).
public enum eTimeOfDay
{
	DAY,
	NIGHT,
}
