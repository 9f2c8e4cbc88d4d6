/*
 * Holds a flag that PlayerInputManager sets true from press until release.
 */
using UnityEngine;

public class Selectable : MonoBehaviour 
{

	public bool	m_selected;	
}
