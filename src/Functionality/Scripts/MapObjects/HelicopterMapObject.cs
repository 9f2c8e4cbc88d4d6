/*
 * Drives the globe marker for one helicopter from its HelicopterData. Each frame it follows the
 * data's coordinates, turns toward the target, switches between fly, hover and attack animations,
 * loops or stops the rotor sound, and toggles its click colliders. Init and OnEnable both reset it
 * to the flying animation with the attack objects hidden. Reaching an objective starts a coroutine
 * that crossfades the animation and then shows the attack objects only while the data is
 * attacking. Clicks are passed to FrontEndStateController as a selection.
 */
using System.Collections;
using UnityEngine;

public class HelicopterMapObject : MonoBehaviour
{
	HelicopterData m_data;

	Collider[] m_inputColliders;

	// Alternate visibilitiy
	public GameObject[] m_attackGameObjects;

	// Alter effects
	public Animation m_animatedChild;
	public string m_attackAnimName = string.Empty;
	public string m_hoverAnimName = string.Empty;
	public string m_flyAnimName = string.Empty;

	bool m_isVisiable = true;
	bool m_isAtObjective = true;

	float m_lastHealth = 1.0f;

	public GlobeAudioClip m_chopperSound;

	void Awake()
	{
		// Passing true includes inactive children, so colliders on hidden parts are toggled as
		// well.
		m_inputColliders = gameObject.GetComponentsInChildren<Collider>(true);

		// Without its own hover clip, hovering reuses the attack clip.
		if( m_hoverAnimName == string.Empty )
		{
			m_hoverAnimName = m_attackAnimName;
		}
	}

	public void Init( HelicopterData data )
	{
		m_data = data;

		Globe.Instance().SetOnGlobe( m_data.GetCurrentCoords(), transform );

		m_isAtObjective = false;

		m_animatedChild.CrossFade( m_flyAnimName, 4.0f );

		foreach( GameObject attackGO in m_attackGameObjects )
		{
			attackGO.SetActiveRecursively( false );
		}
	}

	void OnEnable()
	{
		// Play appropriate animation
		m_isAtObjective = false;
		m_animatedChild.CrossFade( m_flyAnimName, 4.0f );

		foreach( GameObject attackGO in m_attackGameObjects )
		{
			attackGO.SetActiveRecursively( false );
		}
	}

	public int GetHelicopterID()
	{
		return m_data.GetID();
	}

	void Update()
	{
		// Motion
		if( m_data.IsActive() )
		{
			// Move along the map
			transform.position = Globe.Instance().GetPosition( m_data.GetCurrentCoords() );

			// Rotate towards flight path
			Quaternion nextCoords = Quaternion.RotateTowards( m_data.GetCurrentCoords(), m_data.GetTargetCoords(), 5.0f );
			// A point 5 degrees further along toward the target gives the heading, and the current
			// position vector is passed as the up hint.
			Vector3 nextPosition = Globe.Instance().GetPosition( nextCoords );
			Vector3 posDiff = nextPosition - transform.position;
			// Turning is skipped when the step is too small to give a stable look direction.
			// Lerping by deltaTime spreads the turn over several frames.
			if( posDiff.sqrMagnitude > 0.1f )
			{
				transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( posDiff, transform.position ), Time.deltaTime );
			}

			bool isAtObjective = m_data.IsAttacking() || m_data.IsAtLocation();
			if( m_isAtObjective != isAtObjective )
			{
				m_isAtObjective = isAtObjective;
			
				// Change State
				if( m_isAtObjective )
				{
					StartCoroutine( StartAttackAnimation( 2.0f ) );
				}
				else 
				{
					m_animatedChild.CrossFade( m_flyAnimName, 3.0f );
					foreach( GameObject attackGO in m_attackGameObjects )
					{						
						attackGO.SetActiveRecursively( false );
					}
				}
			}
		}

		if( m_data.IsAtBase() )
		{
			if( m_chopperSound.IsPlaying() )
				m_chopperSound.Stop();
		}
		else
		{
			if( !m_chopperSound.IsPlaying() )
				m_chopperSound.PlayLooped();
		}

        FrontEndStateController fesc = FrontEndStateController.Instance();
        if (fesc != null)
        {
            // The colliders stay enabled unless this is the selected helicopter and it has not yet
            // reached its location.
            bool inputState = m_data.IsAtLocation() || FrontEndStateController.Instance().GetSelectedHelicopter() != m_data;
            // Only the first collider is checked, so all of them are expected to share one state,
            // and at least one collider must exist.
            if (m_inputColliders[0].enabled != inputState)
            {
                foreach (Collider col in m_inputColliders)
                {
                    col.enabled = inputState;
                }
            }
        }
	}

	IEnumerator StartAttackAnimation( float crossFadeTime )
	{
		if( m_data.IsAttacking() )
		{
			m_animatedChild.CrossFade( m_attackAnimName, crossFadeTime );
		}
		else
		{
			m_animatedChild.CrossFade( m_hoverAnimName, crossFadeTime );
		}
		
		// Wait for the cross fade to be done
		yield return new WaitForSeconds( crossFadeTime - 0.5f );

		// The state is checked again because the helicopter may have left the objective during the
		// wait.
		if( m_isAtObjective )
		{
			foreach( GameObject go in m_attackGameObjects )
			{
				go.SetActiveRecursively( m_data.IsAttacking() );
			}
		}
	}

	public void OnHelicopterClicked()
	{
		FrontEndStateController.Instance().OnHelicopterSelected( m_data );
	}
}
