/*
 * Runs the mode selection screen. Enabling it activates its hierarchy and opens the front-end
 * slider. Buttons either move to the character screen with the case-opening camera animation, swap
 * to the profile screen, or activate the standard UI through CrystalUnityBasic.
 */
using UnityEngine;

public class ModeSelectScreen : MonoBehaviour
{    
	void Awake()
    {
        // The screen starts hidden. OnEnable and OnDisable then keep the active flag and the
        // children in step.
        gameObject.active = false;
    }
	
    public void OnEnable()
    {     
        gameObject.active = true;
        GameObjectUtils.EnableRecursive(transform, true);
		
		FrontEndAnimations.Instance().OpenSlider(true);
    }
	
	void OnDisable()
    {
        gameObject.active = false;
        GameObjectUtils.EnableRecursive(transform, false);
    }
	
    public void OnButtonPressed(string buttonName)
    {
		// Option1 and Option2 lead to the same place.
		if(buttonName == "Option1")
		{
			ExitToCharacterScreen();
		}
		else if(buttonName == "Option2")
		{
			ExitToCharacterScreen();
		}
		else if(buttonName == "Option3")
		{
			ProfileSelectScreen p = FrontEndScreens.Instance().GetScreen<ProfileSelectScreen>();
			if(p != null) 
			{
				gameObject.active = false;
				p.gameObject.active = true;
			}
		}
		else if(buttonName == "Option4")
		{
			CrystalUnityBasic.Instance.ActivateUi(CrystalUnityBasic.ActivateUiType.StandardUi);		
		}
    }
	
	private void ExitToCharacterScreen()
	{
		CharacterScreen c = FrontEndScreens.Instance().GetScreen<CharacterScreen>();
		if(c != null) 
		{
			FrontEndAnimations.Instance().MoveCameraFromLidToCentreScreen(true, false);
			FrontEndAnimations.Instance().OpenCase(true, false);
			
			// Deactivating this screen first runs its OnDisable, and activating the character
			// screen then runs that screen's OnEnable.
			gameObject.active = false;
			c.gameObject.active = true;
		}
	} 
}
