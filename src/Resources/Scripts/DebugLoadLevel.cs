/*
 * Debug level picker. Awake loads the extraction data scene additively if it is missing. OnGUI
 * lets the user choose stage, locale, mode, time of day, infection, difficulty, squad size,
 * soldier level and gun set. StartLevel builds a fresh roster from those choices, selects and
 * creates the stage, sets progression and mission setup, and then loads the mission. With
 * m_autoStartLevel set, Start runs StartLevel on its own once the data exists. It can also add a
 * persistent QuitLevelWhenReady, which brings the game back here after each loaded level and so
 * repeats the cycle.
 */
using UnityEngine;
using System.Collections;

public class DebugLoadLevel : MonoBehaviour {

	public Texture m_backgroundTexture;
	
	public int m_numSoldiers = 1;
	public int m_soldierLevel;
	
	public string[] m_characterLevelToPrimary  = new string[ 5 ];
	public string[] m_characterLevelToSecondary = new string[ 5 ];

	public eLocale m_locale = eLocale.FAVELA;	
	public eMode m_mode = eMode.EXTERMINATE;	
	public eTimeOfDay m_time = eTimeOfDay.DAY;	
	public float m_infectionLevel = 1.0f;
	public float m_difficultyLevel = 0.5f;

	public bool m_autoStartLevel;
	public bool m_quitLevelOnceLoaded;
	
	public int m_selectedGunConfiguration;
	private string[] m_missionNames;

	public int m_stageIndex = 0;
	void Awake () {
		if ( ExtractionData.Instance() == null )
		{
			// The additive load keeps this scene and its GUI alive while the data scene comes in.
			Application.LoadLevelAdditive( "ExtractionData15" );
		}
	}
	
	IEnumerator Start () {
		
		// wait for data load
		yield return 0;
		// Waits five frames before polling, and then waits as long as the extraction data has not
		// appeared.
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;

		while ( ExtractionData.Instance() == null ){
			yield return 0;
		}

		if ( m_autoStartLevel ){
			// add a component to quit the level when done 
			if ( m_quitLevelOnceLoaded && FindObjectOfType( typeof( QuitLevelWhenReady ) ) == null ){
				GameObject quitGO = new GameObject( "Quit" );
				quitGO.AddComponent<QuitLevelWhenReady>();
				// It must outlive the switch to the mission scene so that its OnLevelWasLoaded
				// runs there.
				DontDestroyOnLoad( quitGO );
			}
			
			StartCoroutine( StartLevel() );
		}
	}
	
	IEnumerator StartLevel(){
		while ( ExtractionData.Instance() == null ){
			yield return 0;
		}

		// The roster is cleared first, so pressing Start Level again does not add soldiers to
		// those already there.
		SoldierRoster.Instance().ClearRoster();
		
		for ( int i = 0 ;i < m_numSoldiers ; ++i ){
			SoldierData soldier = SoldierRoster.Instance().CreateNewSoldier( m_soldierLevel, -1 );
			// Weapons are bought only when not owned, so a weapon the new soldier already has is
			// not bought a second time.
			if ( !soldier.IsEquipmentOwned( m_characterLevelToPrimary[m_selectedGunConfiguration] ) ){
				soldier.BuyWeapon( m_characterLevelToPrimary[m_selectedGunConfiguration] );
			}
			if ( !soldier.IsEquipmentOwned( m_characterLevelToSecondary[m_selectedGunConfiguration] ) ){
				soldier.BuyWeapon( m_characterLevelToSecondary[m_selectedGunConfiguration] );
			}
			// The flag is true for the primary gun and false for the secondary.
			soldier.SetWeapon( m_characterLevelToPrimary[m_selectedGunConfiguration], true );
			soldier.SetWeapon( m_characterLevelToSecondary[m_selectedGunConfiguration], false );
			CurrentMissionSetup.Instance().AddSoldier( soldier );
		}		
		
		GameStateDataController.Instance().SelectStage( m_stageIndex );
		
		// The stage must be selected before CreateStage is sent, so the message builds the chosen
		// stage.
		GameStateDataController.Instance().SendMessage("CreateStage");
		
		InGameProgressionData.Instance().DebugSetProgression( 0, m_difficultyLevel, false );
		CurrentMissionSetup.Instance().SetEnemyProgression( 0, 1.0f );
		
		MissionSpec spec = null;
		// Tutorial mode reuses the exterminate spec, while the mode passed to Init stays TUTORIAL.
		if ( m_mode == eMode.TUTORIAL ){
			spec = MissionSpecController.Instance().GetSpecForMode( eMode.EXTERMINATE );
		}else{
			spec = MissionSpecController.Instance().GetSpecForMode( m_mode );
		}
		CurrentMissionSetup.Instance().Init( 0, 0, m_locale, m_mode, m_time, spec , m_infectionLevel, null, null );
		
		FlowController.Instance().LoadMission();
	}

	IEnumerator StartBossLevel(){
		yield return 0;
	}
	
	void SetupWeapons(){
		float normalLevel = InGameProgressionData.Instance().GetNormalisedProgressionLevel();
		// Example: a normalised level of 0.5 gives floor(2.5) = 2. A level of 1.0 gives 5, which
		// is clamped to 4 for a five-entry array.
		int index = Mathf.Min( Mathf.FloorToInt( normalLevel * 5 ), m_characterLevelToPrimary.Length - 1 );
		
		GameData.GetInventory().SetPrimaryGun( m_characterLevelToPrimary[index] );
		GameData.GetInventory().SetSecondaryGun(  m_characterLevelToSecondary[index] );
		GameData.GetInventory().SetSpecial1( "SentryGun" );
		UnlockableEquipment equipment = GameData.GetInventory().GetSpecial1();
		// RequireReceiver makes Unity log an error when no component on the item handles
		// DebugMaxOut.
		equipment.SendMessage("DebugMaxOut",normalLevel,SendMessageOptions.RequireReceiver);
		
		GameData.GetInventory().SetSpecial2( "Droid" );
		equipment = GameData.GetInventory().GetSpecial2();
		equipment.SendMessage("DebugMaxOut",normalLevel,SendMessageOptions.RequireReceiver);
				
		GameData.GetInventory().SetSpecial3( "MissileDrone" );
		equipment = GameData.GetInventory().GetSpecial3();
		equipment.SendMessage("DebugMaxOut",normalLevel,SendMessageOptions.RequireReceiver);
		
		GameData.GetInventory().SetSpecial4( "defectantDrone" );
		equipment = GameData.GetInventory().GetSpecial4();
		equipment.SendMessage("DebugMaxOut",normalLevel,SendMessageOptions.RequireReceiver);	
		
		
	}
	
	void OnGUI(){
		// draw list of missions
		
		GUILayout.BeginArea( new Rect( Screen.width*0.1f, Screen.height*0.1f, Screen.width * 0.8f, Screen.height*0.95f ) );
		GameObject[] stages = GameStateDataController.Instance().m_stages;
		string[] stageNames = new string[ stages.Length ];
		for ( int i = 0 ; i < stages.Length ; ++i ){
			stageNames[i] = stages[i].name;
		}
		// All stage names sit in one row, with one column per stage.
		m_stageIndex = GUILayout.SelectionGrid( m_stageIndex, stageNames, stageNames.Length );
		
		GUILayout.Space( 5 );
		
		// The grid lists the enum values 0–4. A value the enum does not define would show as its
		// number.
		string[] localeNames = new string[5];
		for ( int i = 0 ;i < localeNames.Length ; ++i ){
			localeNames[i] = ((eLocale)i).ToString();
		}
		m_locale = (eLocale)GUILayout.SelectionGrid( (int)m_locale, localeNames, localeNames.Length );

		GUILayout.Space( 5 );
		
		string[] modeNames = new string[ 6 ];
		for ( int i = 0 ;i < modeNames.Length ; ++i ){
			modeNames[i] = ((eMode)i).ToString();
		}
		m_mode = (eMode)GUILayout.SelectionGrid( (int)m_mode, modeNames, modeNames.Length );
		
		GUILayout.Space( 5 );
		
		string[] timeNames = new string[2];
		for ( int i = 0 ;i < timeNames.Length ; ++i ){
			timeNames[i] = ((eTimeOfDay)i).ToString();
		}
		m_time = (eTimeOfDay)GUILayout.SelectionGrid( (int)m_time, timeNames, timeNames.Length );		

		GUILayout.Space( 5 );
		
		GUILayout.Label( "Infection Level " + m_infectionLevel );
		m_infectionLevel = GUILayout.HorizontalSlider( m_infectionLevel, 0, 1.0f);
		
		GUILayout.Space( 5 );
				
		GUILayout.Label( "Difficulty " + m_difficultyLevel );
		m_difficultyLevel = GUILayout.HorizontalSlider( m_difficultyLevel, 0, 1.0f);

		GUILayout.Space( 5 );

				
		GUILayout.Label( "Num Soldiers " + m_numSoldiers );
		// The slider returns a float, so it is rounded to a whole soldier count between 0 and 4.
		m_numSoldiers = Mathf.RoundToInt( GUILayout.HorizontalSlider( m_numSoldiers, 0, 4 ) );
		
		GUILayout.Space( 5 );
		
		
		GUILayout.Label( "Soldier Level " + m_soldierLevel );
		m_soldierLevel = Mathf.RoundToInt( GUILayout.HorizontalSlider( m_soldierLevel, 0, 20 ) );
		
		GUILayout.Space( 5 );

		
		GUILayout.Label( "Gun Configuration:" + m_selectedGunConfiguration + "    " + m_characterLevelToPrimary[m_selectedGunConfiguration] + "    " + m_characterLevelToSecondary[m_selectedGunConfiguration] );
		// The upper bound follows the primary array, so the secondary array must be at least as
		// long.
		m_selectedGunConfiguration = Mathf.RoundToInt( GUILayout.HorizontalSlider( m_selectedGunConfiguration, 0, m_characterLevelToPrimary.Length-1 ) );

		GUILayout.Space( 5 );
		
		if ( GUILayout.Button( "Start Level" ) ){
			StartCoroutine( StartLevel() );
		}
		
		GUILayout.Space( 25 );
		GUILayout.Space( 10 );
		
		GUILayout.EndArea();
	}
}
