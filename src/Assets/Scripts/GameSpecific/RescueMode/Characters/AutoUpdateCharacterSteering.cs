/*
 * Drives the sibling CharacterSteering every frame, passing it that frame's delta time from
 * Update.
 */
using UnityEngine;

[RequireComponent( typeof( CharacterSteering ) )]
public class AutoUpdateCharacterSteering : MonoBehaviour
{
    CharacterSteering m_steering;

	void Awake()
    {
        m_steering = gameObject.GetComponent<CharacterSteering>();
    }
	
	void Update ()
	{
		m_steering.UpdateCharacter( Time.deltaTime );
	}
}
