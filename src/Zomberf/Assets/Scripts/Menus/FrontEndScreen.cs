/*
 * Marks a front-end menu screen and passes transition events to every script on its object and
 * children by broadcasting named messages. When m_isOverlay is set, the state controller stacks
 * this screen over the current one instead of replacing it.
 */
using UnityEngine;

public class FrontEndScreen : MonoBehaviour
{
    public bool m_isOverlay = false;

	public void	SendMessageToScreen( string message )
	{
		// DontRequireReceiver lets a message reach objects that have no handler for it without
		// raising an error.
		gameObject.BroadcastMessage( message, SendMessageOptions.DontRequireReceiver );
	}

	public void TransitionToScreenStarted()
	{
		SendMessageToScreen( "OnTransitionToScreenStarted" );
	}

	public void TransitionToScreenFinished()
	{
		SendMessageToScreen( "OnTransitionToScreenFinished" );
	}

	public void TransitionAwayFromScreenStarted()
	{
		SendMessageToScreen( "OnTransitionAwayFromScreenStarted" );
	}                        
                             
	public void ScreenResumed()
    {
        SendMessageToScreen( "OnScreenResumed" );
    }

    public void TransitionAwayFromScreenFinished()
	{
		SendMessageToScreen( "OnTransitionAwayFromScreenFinished" );
	}
}
