/// <summary>
/// Maps a locale, mode and time of day to a scene name through a fixed table indexed [locale, mode,
/// time]. The table holds five locale blocks (city, industrial, favela, swamp, prison), each with
/// six mode rows (peace, military, invaded, coup, reinforce, decrepit) of two time entries. The
/// enum values must follow that same order.
/// </summary>
public class LocaleHelper {
	
	// size [LocaleModeTime]
	static string[,,] LOCALE_MODE_TIME_TO_SCENE_NAME = new string[,,]{
		// <city>
		{
		
		// peace
		{"City_Daytime", "City"},
		
		// military
		{"City_Daytime", "City"},
		
		// invaded
		{"City_Daytime", "City"},
		
		// coup
		{"City_Daytime", "City"},
		
		// reinforce
		{"City_Reinforcement", "City_Reinforcement"}, 
		
		// decrepit
		{"City_Daytime", "City"},
		},
		
		// <industrial level=""/>
		{
		
		// peace
		{"IndustrialLevel_Day", "IndustrialLevel"},
		
		// military
		{"IndustrialLevel_Day", "IndustrialLevel"},
		
		// invaded
		{"IndustrialLevel_Day", "IndustrialLevel"},
		
		// coup
		{"IndustrialLevel_Day", "IndustrialLevel"},
		
		// reinforce
		{"IndustrialLevel_Reinforcement_Night", "IndustrialLevel_Reinforcement_Night"},
		
		// decrepit
		{"IndustrialLevel_Day", "IndustrialLevel"},
		},

		// <favela/>
		{

		// peace
		{"Favela_02", "Favela_01"},
		
		// military
		{"Favela_02", "Favela_01"},
		
		// invaded
		{"Favela_02", "Favela_01"},
		
		// coup
		{"Favela_02", "Favela_01"},
		
		// reinforce
		{"Favela_ReinforcementLevel", "Favela_ReinforcementLevel"},
		
		// decrepit
		{"Favela_02", "Favela_01"},
		},
		
		// <swamp/>
		{
		
		// peace
		{"SwampLevel", "SwampLevel_Night"},
		
		// military
		{"SwampLevel", "SwampLevel_Night"},
		
		// invaded
		{"SwampLevelRepair", "SwampLevelRepair"},
		
		// coup
		{"SwampLevel", "SwampLevel_Night"}, 
		
		// reinforce
		{"Swamp_ReinforcementLevel", "Swamp_ReinforcementLevel"},
		
		// decrepit
		{"SwampLevel", "SwampLevel_Night"},
		}, 
		
		
		// <prison/>
		{
		
		// peace
		{"PrisonLevel", "PrisonLevel_Night"},
		
		// military
		{"PrisonLevel", "PrisonLevel_Night"},
		
		// invaded
		{"PrisonLevel", "PrisonLevel_Night"},
		
		// coup
		{"PrisonLevel", "PrisonLevel_Night"},
		
		// reinforce 
		{"Prison_ReinforcementLevel", "Prison_ReinforcementLevel"},
		
		// decrepit
		{"PrisonLevel", "PrisonLevel_Night"},
		},
	};
	
	public static string GetLocaleSceneName( eLocale locale, eMode mode, eTimeOfDay time ) {
		
		// The enums are cast directly to indices, so a value outside the table bounds throws
		// IndexOutOfRangeException. Reinforce rows give one scene for both times, and the swamp's
		// invaded row uses its repair scene.
		return LOCALE_MODE_TIME_TO_SCENE_NAME[ ((int)locale), ((int)mode), ((int)time) ];
		
	}
}
