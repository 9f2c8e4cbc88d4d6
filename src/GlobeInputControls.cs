/*
 * Turns press, drag and zoom input into GlobeController drag and zoom calls, but only while one of
 * five named front-end screens is showing. A press enables dragging and zooming until release. A
 * release within a quarter second of the press counts as a tap: it is cast onto the globe and then
 * along a line through the hit point against the scenario-object layer, sending OnClick to
 * whatever it hits.
 */
using UnityEngine;

class GlobeInputControls : MonoBehaviour
{
	/// <summary>
	/// Zoom scales below this are classed as globe view, and anything else as tactical view.
	/// </summary>
	private const float		GLOBE_VIEW_ZOOM_SCALE = 0.3f;
	private enum eState
	{
		GLOBE_VIEW,	TACTICLE_VIEW,
	}

	private bool  	m_enabled = false;

	private float	m_pressedTime = 0;
	private eState	m_state;
		
	private void Awake()
	{
		m_enabled = false;
	}

	private void OnPress( bool isPressed )
	{
		if( FrontEndStateController.Instance() != null )
		{
			if ( !FrontEndStateController.Instance().IsAtScreen( "MissionScreen" ) &&
				 !FrontEndStateController.Instance().IsAtScreen( "OutPostControlScreen") &&
				 !FrontEndStateController.Instance().IsAtScreen( "BuildScreen") &&
				 !FrontEndStateController.Instance().IsAtScreen( "StageIntroScreen") && 
				 !FrontEndStateController.Instance().IsAtScreen( "DoomsdayScreen" ) )
			{
				return;
			}
		}
		else
		{
			return;
		}

		m_enabled = isPressed;
		if( isPressed )
		{
			m_pressedTime = Time.time;
			SetState();
		}

		Vector3 hitPoint;
		const float TOUCH_TIMEOUT = 0.25f;
		if( !isPressed && ( Time.time - m_pressedTime < TOUCH_TIMEOUT ) && GlobeController.Instance().RayCastScreenPoint( Input.mousePosition, out hitPoint ) )
		{
			Vector3 tractorBeamDirection = -hitPoint.normalized;
			RaycastHit tractorBeamHit;
			// The ray starts 500 units outward from the surface point and runs 1000 toward the
			// centre, so it catches objects standing above or sunk below the surface.
			if(Physics.Raycast(hitPoint - 500 * tractorBeamDirection, tractorBeamDirection, out tractorBeamHit, 1000.0f, 1 << LayerMask.NameToLayer("ScenarioObjects")))
			{
				tractorBeamHit.collider.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnDragged( Vector3 delta )
	{
		if( m_enabled )
		{
			GlobeController.Instance().Drag( delta );
		}
	}

	private void OnDrag( Vector2 delta )
	{
		// The Vector2 converts implicitly to a Vector3 with z set to 0.
		OnDragged( delta );
	}

	private void OnZoomed( float delta )
	{
		if( m_enabled )
		{
			GlobeController.Instance().Zoom( delta );

			SetState();
		}
	}

	private void SetState()
	{
		if( GlobeController.Instance().GetZoomScale() < GLOBE_VIEW_ZOOM_SCALE )
		{
			m_state = eState.GLOBE_VIEW;
		}
		else
		{
			m_state = eState.TACTICLE_VIEW;
		}	
	}
}
