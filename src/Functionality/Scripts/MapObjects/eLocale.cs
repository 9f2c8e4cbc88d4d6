// The mission locales; the first five are the rows of LocaleHelper's scene table (city, industrial, favela, swamp, prison).
public enum eLocale
{
	CITY,
	INDUSTRIAL,
	FAVELA,
	SWAMP,
	PRISON,
	LEVEL_CIRCLE_SLAUGHTERHOUSE,
}
