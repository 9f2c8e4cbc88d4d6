/*
 * Manages the profile slots. Labels show saved names or "Empty". A slot button loads an existing
 * profile or opens name entry for a new one, and a delete button asks for confirmation first.
 * After a load or creation, the difficulty popup may run, and the player then goes to the
 * character screen, or to the intro level if the tutorial is unfinished. m_selectedProfile carries
 * the slot index from the button press into the popup callbacks, so it must hold until they fire.
 */
using UnityEngine;

public class ProfileSelectScreen : MonoBehaviour
{
	
	public SpriteText []m_profileLabels;
	public GameObject []m_deleteButtons;
	public GameObject m_difficultySelect;
	
	private int m_selectedProfile = -1;
	private FrontEndTextEntryPopup m_nameEntry;
	private FrontEndOptionPopup m_difficultyPopup;
	
	void Awake()
	{
		m_nameEntry = new GameObject("NameEntry").AddComponent<FrontEndTextEntryPopup>();
		m_nameEntry.transform.parent = transform;
		m_difficultyPopup = m_difficultySelect.GetComponent<FrontEndOptionPopup>();
		
		gameObject.active = false;
	}
	
    public void OnEnable()
    {     
        gameObject.active = true;
        GameObjectUtils.EnableRecursive(transform, true);
        UpdateProfileNames();
		
		FrontEndAnimations.Instance().OpenSlider(true);
		
		MusicManager.Instance().OnEnteredProfileScreen();
    }
	
	void OnDisable()
    {
        gameObject.active = false;
        GameObjectUtils.EnableRecursive(transform, false);
    }
	
	void Update()
	{
		// While the name-entry popup is open, the chosen slot's label mirrors the typed text each
		// frame, showing "Empty" for blank text.
		if(m_selectedProfile >= 0 && m_nameEntry.gameObject.active && m_nameEntry.GetText() != null)
		{
			if(m_nameEntry.GetText() == string.Empty)
				m_profileLabels[m_selectedProfile].Text = "Empty";
			else
				m_profileLabels[m_selectedProfile].Text = m_nameEntry.GetText();
			
			m_profileLabels[m_selectedProfile].UpdateMesh();
		}
	}
	
    public void OnButtonPressed(string buttonName)
    {
		// Presses are ignored while the camera is moving, so no slot action can start
		// mid-transition.
		if(FrontEndAnimations.Instance().IsCameraMoving())
			return;
		
		// Buttons with selected profile numbers.
		m_selectedProfile = -1;
		// The slot is the button name's final digit, counted from 1. For example, "Profile2" gives
		// index 1. A name not ending in a digit leaves -1, so neither branch runs. Only slots 1 to
		// 9 can be addressed this way.
		string num = buttonName.Substring(buttonName.Length - 1);
		if(char.IsNumber(num[0]))
		{
			int.TryParse(num, out m_selectedProfile);
	    	--m_selectedProfile;
		}
		
		if(buttonName.StartsWith("Profile") && m_selectedProfile >= 0)
		{
			if(ProfileManager.Instance().ProfileExists(m_selectedProfile))
			{
				FrontEndAudioManager.Instance().OnConfirmButtonPress();
				
				if(ProfileManager.Instance().Load(m_selectedProfile))
				{
					if(GameData.GetPlayerData().AskForDifficultyChange())
					{
						m_difficultyPopup.Enter(OnDifficultySelected);
					}
					else
					{
						ExitToCharacterScreen();			
					}
				}
				else
				{
					// A failed load refreshes the labels and stays on this screen.
					UpdateProfileNames();
				}
			}
			else
			{
            	m_nameEntry.Enter(OnNameEntered);
			}
		}
		else if(buttonName.StartsWith("Delete") && m_selectedProfile >= 0)
		{
			FrontEndAudioManager.Instance().OnConfirmButtonPress();
			// OnProfileDeleteAction reads m_selectedProfile again, so it relies on no other press
			// changing it before the answer arrives.
			FrontEndConfirmPopup.Instance().Enter("Are you sure you want to delete this profile? All progress and purchased items will be lost.", OnProfileDeleteAction);
		}
    }
	
	private void UpdateProfileNames()
	{
		for(int i = 0; i < m_profileLabels.Length; ++i)
		{
			if(ProfileManager.Instance().ProfileExists(i))
			{
				// Names are looked up by slot index. m_profileNames and m_deleteButtons therefore
				// need at least as many entries as m_profileLabels.
				m_profileLabels[i].Text = GlobalSettings.Instance().m_profileNames[i];
				m_profileLabels[i].UpdateMesh();
				m_deleteButtons[i].SetActiveRecursively(true);
			}
			else
			{
				m_profileLabels[i].Text = "Empty";
				m_profileLabels[i].UpdateMesh();
				m_deleteButtons[i].SetActiveRecursively(false);
			}
		}
	}
	
	private void ExitToCharacterScreen()
	{
		// Players who have not finished the tutorial load the intro level instead of reaching the
		// character screen.
		if(!GameData.GetMissionData().HasCompletedTutorial())
		{
			LoadingScreen.Instance().StartLoading(LoadingScreen.eLevel.INTRO);
			return;
		}
		
		CharacterScreen c = FrontEndScreens.Instance().GetScreen<CharacterScreen>();
		if(c != null) 
		{
			FrontEndAnimations.Instance().MoveCameraFromLidToCentreScreen(true, false);
			FrontEndAnimations.Instance().OpenCase(true, false);
			
			gameObject.active = false;
			c.gameObject.active = true;
		}
	} 
	
	private void OnNameEntered(string name)
	{
		// A non-empty name is saved to the global settings, then the profile manager is reset and
		// the new slot loaded before difficulty is asked. An empty or null entry clears the
		// selection and redraws the screen instead.
		if(name != null && name.Length > 0)
		{
			GlobalSettings.Instance().m_profileNames[m_selectedProfile] = name;
			GlobalSettings.Instance().Save();
			ProfileManager.Instance().Reset();
			ProfileManager.Instance().Load(m_selectedProfile);
			
			m_difficultyPopup.Enter(OnDifficultySelected);
		}
		else
		{
			m_selectedProfile = -1;
			gameObject.active = true;
			GameObjectUtils.EnableRecursive(transform, true);
			UpdateProfileNames();
		}
	}
	
	private void OnDifficultySelected(int difficulty)
	{
		// Only option 2 turns hardcore mode on; any other value turns it off. The profile is saved
		// before leaving so the choice persists.
		GameData.GetPlayerData().SetHardcoreMode(difficulty == 2);
		GameData.GetPlayerData().ResetAskForDifficultyChange();
		ProfileManager.Instance().Save(true);
		ExitToCharacterScreen();
	}
	
	private void OnProfileDeleteAction(bool confirmed)
	{
		if(confirmed)
		{
			ProfileManager.Instance().Delete(m_selectedProfile);
			UpdateProfileNames();
		}
	}
}
