/*
 * Drag-and-drop bar for the drone's four special-weapon slots. Start waits for a Drone, then
 * SetupWeapons binds each slot to the button, icon and drag icon named after its weapon type, plus
 * an ammo label. A touch flows through BidForScreenTouch, UpdateScreenTouch and EndScreenTouch.
 * Bidding on an available button selects that slot and shows its drag icon, moving drags the icon,
 * and releasing outside the button asks the drone to drop the weapon there. Update closes the
 * special weapon pane after five seconds of no dragging.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

class HudSpecialWeaponBar : MonoBehaviour
{
    private HudButton[] m_buttons = new HudButton[4];
    private SpriteText[] m_ammoText = new SpriteText[4];
    private Transform[] m_icons = new Transform[4];
	private Transform[] m_dragIcons = new Transform[4];
    /// <summary>
    /// -2 means no slot is selected. Otherwise this holds drone slot 1 to 4, which is one more than
    /// the array index.
    /// </summary>
    private int m_selectedItem = -2;
	private Camera m_hudCam;
	private Drone m_drone;
	
	private HudSpecialWeaponPane m_specialWeaponPane;
	private float m_idleTimer;
	
	IEnumerator Start()
	{
		m_drone = FindObjectOfType( typeof( Drone ) ) as Drone;
		
		while ( m_drone == null )
		{
            yield return 0;
			m_drone = FindObjectOfType( typeof( Drone ) ) as Drone;
		}
		
		SetupWeapons();
	}
	
	public void SetupWeapons()
	{
        m_hudCam = gameObject.GetComponentInChildren<Camera>();
		
		Transform hudButtons = gameObject.transform.FindChild( "HudButtons" );
		Transform hudIcons = gameObject.transform.FindChild( "HudIcons" );
		Transform hudDragIcons = gameObject.transform.FindChild( "HudDragIcons" );

		for ( int i = 0; i < 4; ++i )
		{
			// Drone slots are numbered from 1, so index i maps to slot i + 1. A type that matches
			// none of the four branches leaves that slot's entries null.
			DroneSpecialWeapon.eWeaponType type = m_drone.GetSpecialWeaponType( i + 1 );
			
			if ( type == DroneSpecialWeapon.eWeaponType.SENTRY_GUN )
			{
				m_buttons[i] = HudUtils.FindButton( hudButtons, "SentryGun" );
				m_icons[i] = hudIcons.transform.FindChild( "SentryGun" );
				m_dragIcons[i] = hudDragIcons.transform.FindChild( "SentryGun" );
			}
			else if ( type == DroneSpecialWeapon.eWeaponType.DROID )
			{
				m_buttons[i] = HudUtils.FindButton( hudButtons, "Droid" );
				m_icons[i] = hudIcons.transform.FindChild( "Droid" );
				m_dragIcons[i] = hudDragIcons.transform.FindChild( "Droid" );
			}
			else if ( type == DroneSpecialWeapon.eWeaponType.MISSILE_DRONE )
			{
				m_buttons[i] = HudUtils.FindButton( hudButtons, "MissileDrone" );
				m_icons[i] = hudIcons.transform.FindChild( "MissileDrone" );
				m_dragIcons[i] = hudDragIcons.transform.FindChild( "MissileDrone" );
			}
			else if ( type == DroneSpecialWeapon.eWeaponType.DEFECTANT_DRONE )
			{
				m_buttons[i] = HudUtils.FindButton( hudButtons, "DefectantDrone" );
				m_icons[i] = hudIcons.transform.FindChild( "DefectantDrone" );
				m_dragIcons[i] = hudDragIcons.transform.FindChild( "DefectantDrone" );
			}
		}

		// Hides every icon; UpdateHudIcons then re-enables only those for available slots.
		hudIcons.transform.FindChild( "SentryGun" ).gameObject.SetActiveRecursively( false );
		hudIcons.transform.FindChild( "Droid" ).gameObject.SetActiveRecursively( false );
		hudIcons.transform.FindChild( "MissileDrone" ).gameObject.SetActiveRecursively( false );
		hudIcons.transform.FindChild( "DefectantDrone" ).gameObject.SetActiveRecursively( false );

		hudDragIcons.transform.FindChild( "SentryGun" ).gameObject.SetActiveRecursively( false );
		hudDragIcons.transform.FindChild( "Droid" ).gameObject.SetActiveRecursively( false );
		hudDragIcons.transform.FindChild( "MissileDrone" ).gameObject.SetActiveRecursively( false );
		hudDragIcons.transform.FindChild( "DefectantDrone" ).gameObject.SetActiveRecursively( false );

        Transform hudText = gameObject.transform.FindChild( "HudText" );
		
		for ( int i = 0; i < 4; ++i )
		{		
			// For i = 0 this looks up "Special1Ammo".
			m_ammoText[i] = HudUtils.GetLabel( hudText, "Special" + ( i + 1 ) + "Ammo" );
		}
		
		UpdateHudIcons();
		UpdateSpecialWeaponAmmo();

        Transform hudUi = Hud.Instance().transform;
		
		m_specialWeaponPane = hudUi.GetComponentInChildren<HudSpecialWeaponPane>();
    }

    public float BidForScreenTouch(Vector2 screenPosition)
    {
		// Returns 1 to claim the touch and -1 to decline. The bar claims only while the drone is
		// idle and the touch lands on an available slot's button.
		if ( !m_drone.IsIdle() )
			return -1.0f;

        for (int i = 0; i < 4; i++)
        {
			if ( m_drone.IsSpecialWeaponAvailable( i + 1 ) && m_buttons[i].IsInside(screenPosition) )
            {
				m_selectedItem = i + 1;			
			
				m_dragIcons[i].position = m_hudCam.ScreenToWorldPoint(screenPosition);
				m_dragIcons[i].gameObject.SetActiveRecursively( true );
                return 1.0f;
            }
        }

        return -1.0f;
    }

    public void UpdateScreenTouch(Vector2 screenPosition)
    {
		// Dragging resets the idle timer, so Update does not close the pane mid-drag.
		if (m_selectedItem > 0)
		{
			m_idleTimer = 0f;
		}
		
        for (int i = 0; i < 4; ++i )
        {
			if( i + 1 == m_selectedItem )
            {
                Vector3 hudWorldPos = m_hudCam.ScreenToWorldPoint(screenPosition);
                // Z is set to 0 so the drag icon stays on the HUD plane.
                hudWorldPos.z = 0f;
                m_dragIcons[i].position = hudWorldPos;
                break;
			}
        }
    }

    public void EndScreenTouch(Vector2 screenPosition)
    {
		if ( m_selectedItem > 0 )
		{
			// Releasing on the same button cancels. Otherwise the point is projected onto the XZ
			// plane, and ammo and the tutorial update only if the drone reports a successful drop.
			if ( !m_buttons[ m_selectedItem - 1 ].IsInside( screenPosition ) )
			{
				if ( m_drone.DropSpecialWeapon( m_selectedItem, InputUtils.GetScreenPositionOnXZPlane( screenPosition ) ) )
				{
					UpdateSpecialWeaponAmmo();
					SpecialWeaponTutorial.Instance().SpecialWeaponDropped(m_selectedItem);
				}
			}
		}

		// The selection is cleared and the drag icons are hidden whether or not a drop happened.
		m_selectedItem = -2;
		
		for ( int i = 0; i < 4; ++i )
		{
			if ( m_dragIcons[i] )
			{
				GameObjectUtils.EnableRecursive( m_dragIcons[i], false );
			}
		}
		
		UpdateHudIcons();
    }

    public void UpdateHudIcons()
    {
		for ( int i = 0; i < 4; ++i )
		{
            if (m_icons[i])
            {
			    GameObjectUtils.EnableRecursive( m_icons[i], m_drone.IsSpecialWeaponAvailable( i + 1 ) );
            }
		}
    }
	
	private void UpdateSpecialWeaponAmmo()
	{
		for ( int i = 0; i < 4; ++i )
		{			
			m_ammoText[i].Text = m_drone.GetSpecialWeaponAmmo( i + 1 ).ToString();
			m_ammoText[i].UpdateMesh();
			// Labels of unavailable slots are hidden, though their text is still refreshed.
			m_ammoText[i].gameObject.GetComponent<MeshRenderer>().enabled = m_drone.IsSpecialWeaponAvailable( i + 1 );
		}
	}
	
	void Update()
	{
		if ( m_specialWeaponPane && m_specialWeaponPane.IsOpen() )
		{
			m_idleTimer += Time.deltaTime;
			// Once the pane has been open for more than five seconds without a drag, it is asked
			// to close.
			if ( m_idleTimer > 5f )
			{
				m_specialWeaponPane.OpenPane( false );
			}
		}
		else
		{
			m_idleTimer = 0f;
		}
	}	
}
