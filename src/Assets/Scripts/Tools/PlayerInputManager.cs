/*
 * Turns left-mouse input into grabbing physics objects. A press raycasts from the main camera,
 * keeps the hit body's Draggable and Selectable, and stores the grab point in the body's local
 * space. A release clears both. Update keeps the Selectable's flag in step, and FixedUpdate pulls
 * a held Draggable so its grab point follows the mouse on the XZ plane.
 */
using UnityEngine;

public class PlayerInputManager : MonoBehaviour 
{   
    private    Ray         		m_selectionRay              = new Ray();
    private    RaycastHit 		m_rayHitInfo;    
    private    Draggable    	m_draggableObject;
    private    Vector3     		m_pointOnObject            = new Vector3();
	
	private Selectable			m_selectableObject;
    
  
    private void Awake()
    {

    }

    private void Start()
    {
      
    }
    
    private void Update()
	{
		Selectable prevSelectable = m_selectableObject;
		
		if (Input.GetMouseButtonDown(0))
        { 
            m_selectionRay  = Camera.mainCamera.ScreenPointToRay( Input.mousePosition );
               
            // Only hits within 1000 units count, and a miss leaves the current grab as it was.
            if ( Physics.Raycast( m_selectionRay, out m_rayHitInfo, 1000 ) )
			{
				if ( m_rayHitInfo.rigidbody != null )
				{
					m_draggableObject    = m_rayHitInfo.rigidbody.gameObject.GetComponent< Draggable >();
					m_selectableObject    = m_rayHitInfo.rigidbody.gameObject.GetComponent< Selectable >();

					
					if (m_draggableObject != null || m_selectableObject != null)
					{
                		m_pointOnObject       = m_rayHitInfo.rigidbody.transform.InverseTransformPoint( m_rayHitInfo.point );
					}


					if (m_draggableObject == null)	
					{
						Debug.Log(m_rayHitInfo.rigidbody.name);
					}
					
				}
			}
			
		}
        else if (Input.GetMouseButtonUp(0))
        {
			m_selectableObject = null;
            m_draggableObject = null;
        }
		
		
		// Clears the flag on the object just released, or on the previous one when a new press
		// hits a body that has no Selectable.
		if (m_selectableObject == null)
		{
			if (prevSelectable != null)
			{
				prevSelectable.m_selected = false;
			}
		}
		else
		{	
			m_selectableObject.m_selected = true;
		}
	}
	
	private void FixedUpdate()
	{
		if (m_draggableObject != null)
        {
			Vector3 positionOnPlane = InputUtils.GetMousePositionOnXZPlane();   
			
			Vector3 pointInWorld 			 = m_draggableObject.transform.TransformPoint( m_pointOnObject );
            Vector3 localPointInWorld        = positionOnPlane - m_draggableObject.transform.TransformPoint( m_pointOnObject );
   
            Vector3 actualPointVelocity      = m_draggableObject.rigidbody.GetPointVelocity( pointInWorld );
            // This is the velocity that would carry the grab point onto the mouse in one physics
            // step: a 0.5 unit gap at a 0.02 s step asks for 25 units/s.
            Vector3 desiredPointVelocity     = localPointInWorld / Time.fixedDeltaTime;
   
            // The force is the velocity shortfall times mass, applied at the grab point so the
            // body also turns about it.
            m_draggableObject.rigidbody.AddForceAtPosition( ( desiredPointVelocity - actualPointVelocity ) * m_draggableObject.rigidbody.mass, pointInWorld );
        }
	}
}
