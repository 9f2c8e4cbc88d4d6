/*
 * Attaches a text label to a game object, "Scientist" by default.
 */
using UnityEngine;

class CivilianResultCharacterName : MonoBehaviour 
{
	public string m_label = "Scientist";
}
