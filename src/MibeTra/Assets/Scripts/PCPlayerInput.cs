/*
 * Shoots while the left mouse button is held and aims every frame at the cursor's point on the XZ
 * plane through the sibling PlayerControls.
 */
using UnityEngine;

class PCPlayerInput : MonoBehaviour
{
	private PlayerControls	m_controls;
	
	void Start()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
	}
	
	void Update()
	{
		if( Input.GetMouseButton(0) )
		{	
			m_controls.m_wantsToShoot = true;
		}
		else
		{
			m_controls.m_wantsToShoot = false;
		}
		
		m_controls.m_shootTargetPosition = InputUtils.GetMousePositionOnXZPlane();
	}
}
