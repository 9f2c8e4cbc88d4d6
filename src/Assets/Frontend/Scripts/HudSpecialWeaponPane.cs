/*
 * Slides HUD objects along x between the positions they have at Awake and positions shifted by
 * m_hideOffset. A show button appears only while the pane is closed. OpenPane only requests a
 * change, and Update eases the objects each frame until one is within 0.01 of its target.
 * Availability is polled from Drone every frame and controls whether the button renders.
 */
using UnityEngine;

class HudSpecialWeaponPane : MonoBehaviour
{
	private enum eState
	{
		E_OPEN = 0,
		E_CLOSING,
		E_CLOSED,
		E_OPENING
	}
	
	private eState m_state = eState.E_CLOSED;
	
	public GameObject[] m_specialWeaponObjects;
	public GameObject m_showPaneButton;
	
	public float m_animSpeed = 10.0f;
	public float m_hideOffset;
	
	private bool m_specialsWeaponsAvailable;
	
	private Vector3[] m_onPositions;
	private Vector3[] m_offPositions;
	
	void Awake()
	{
		if ( m_specialWeaponObjects != null )
		{
			m_onPositions = new Vector3[ m_specialWeaponObjects.Length ];
			m_offPositions = new Vector3[ m_specialWeaponObjects.Length ];
			
			for ( int i = 0; i < m_specialWeaponObjects.Length; ++i )
			{
				// The Awake placement is the open layout; the hidden layout differs only in x.
				m_onPositions[i] = m_specialWeaponObjects[i].transform.position;
				m_offPositions[i] = m_onPositions[i];
				m_offPositions[i].x += m_hideOffset;
			}
		}
		
		
		m_showPaneButton.transform.parent = transform;
		
		UpdateAvailability();
		HidePane();
	}
	
	public void OpenPane( bool open )
	{
		if ( open )
		{
			if ( m_state == eState.E_CLOSED )
			{
				// The button stays hidden until a close finishes.
				m_showPaneButton.SetActiveRecursively( false );
				
				m_state = eState.E_OPENING;
			}
		}
		else
		{
			if ( m_state == eState.E_OPEN )
			{
				m_state = eState.E_CLOSING;
			}
		}
	}
	
	public bool IsOpen()
	{
		return m_state == eState.E_OPEN;
	}
	
	public bool IsAvailable()
	{
		return m_specialsWeaponsAvailable;
	}
	
	void Update()
	{
		if ( m_state == eState.E_OPENING )
		{
			for ( int i = 0; i < m_specialWeaponObjects.Length; ++i )
			{
				Vector3 pos = m_specialWeaponObjects[i].transform.position;
				
				// The factor is deltaTime times speed, for example 0.016 × 10 = 0.16, so the
				// object covers 16% of the remaining gap each frame. Lerp alone only approaches
				// the target, which is why the snap below is needed.
				pos.x = Mathf.Lerp( pos.x, m_onPositions[i].x, Time.deltaTime * m_animSpeed );
				if ( MathUtils.SloppyCompare(pos.x, m_onPositions[i].x, 0.01f) )
				{
					pos.x = m_onPositions[i].x;
					// The first object to snap changes the state. Later objects in this pass still
					// move once, then stop where they are.
					m_state = eState.E_OPEN;
				}
				
				m_specialWeaponObjects[i].transform.position = pos;
			}
		}
		else if ( m_state == eState.E_CLOSING )
		{
			for ( int i = 0; i < m_specialWeaponObjects.Length; ++i )
			{
				Vector3 pos = m_specialWeaponObjects[i].transform.position;
				
				pos.x = Mathf.Lerp( pos.x, m_offPositions[i].x, Time.deltaTime * m_animSpeed );
				if ( MathUtils.SloppyCompare(pos.x, m_offPositions[i].x, 0.01f) )
				{
					pos.x = m_offPositions[i].x;
					m_state = eState.E_CLOSED;
					
					m_showPaneButton.SetActiveRecursively( true );
				}
				
				m_specialWeaponObjects[i].transform.position = pos;
			}			
		}
		
		UpdateAvailability();
	}
	
	private void HidePane()
	{
		for ( int i = 0; i < m_specialWeaponObjects.Length; ++i )
		{
			m_specialWeaponObjects[i].transform.position = m_offPositions[i];
		}
		
		m_showPaneButton.SetActiveRecursively( true );
		
		m_state = eState.E_CLOSED;		
	}
	
	private void UpdateAvailability()
	{
		// Slots are queried 1-based. The flag is only ever set to true, so once it is set it stays
		// set.
		for ( int i = 0; i < Drone.Instance().GetNumSpecialWeaponSlots(); ++i )
		{
			if ( Drone.Instance().IsSpecialWeaponAvailable( i + 1 ) )
			{
				m_specialsWeaponsAvailable = true;
			}
		}
		
		m_showPaneButton.renderer.enabled = m_specialsWeaponsAvailable;
	}
}
