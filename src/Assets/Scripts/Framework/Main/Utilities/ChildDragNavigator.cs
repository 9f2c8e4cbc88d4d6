/*
 * Pans every child of this object, but not the object itself, either by a left-mouse drag or
 * through SetTranslation. The total offset stays inside per-axis limits. m_totalTranslation
 * records how far the children have moved in all, which lets Reset undo the move and lets each
 * drag clamp against the limits.
 */
using UnityEngine;

public class ChildDragNavigator : MonoBehaviour 
{
	public bool m_mainCameraOnly = false;
    public float m_movementScale = 0.01f;
    public Vector3 m_minTranslation = -Vector3.one;
    public Vector3 m_maxTranslation = Vector3.one;
    
    Vector3 m_totalTranslation = Vector3.zero;
    Vector3 m_lastMousePosition = Vector3.zero;
    	
    /// <summary>
    /// Subtracts the accumulated offset from each current child, including any child added after
    /// the moves.
    /// </summary>
    public void Reset()
    {
        for (int i = 0, count = transform.childCount; i < count; ++i)
        {
            Transform child = transform.GetChild(i);
            child.position -= m_totalTranslation;
        }
        m_totalTranslation = Vector3.zero;
    }

    /// <summary>
    /// Takes an absolute offset, not a step, and applies only the clamped difference. With current
    /// (1,0,0), a request of (3,0,0) and max x of 1, nothing moves.
    /// </summary>
    public void SetTranslation(Vector3 translation)
    {
        translation.x = Mathf.Clamp(translation.x, m_minTranslation.x, m_maxTranslation.x);
        translation.y = Mathf.Clamp(translation.y, m_minTranslation.y, m_maxTranslation.y);
        translation.z = Mathf.Clamp(translation.z, m_minTranslation.z, m_maxTranslation.z);
        
        Vector3 delta = translation - m_totalTranslation;
        for (int i = 0, count = transform.childCount; i < count; ++i)
        {
            Transform child = transform.GetChild(i);
            child.position += delta;
        }
        m_totalTranslation += delta;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_lastMousePosition = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
			Camera cam = Camera.allCameras[Camera.allCameras.Length-1];

			if(m_mainCameraOnly && cam != Camera.mainCamera)
			{
				return;
			}

			Ray ray = cam.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            
            // Without a collider the drag works anywhere; with one, the cursor ray must hit it
            // within 1000 units. The last mouse position stays unchanged while the ray misses.
            if (collider == null || collider.Raycast(ray, out hit, 1e3f))
            {
                Vector3 screenDelta = Input.mousePosition - m_lastMousePosition;
            
                // Moves of one pixel or less leave the last position as it is, so slow drags add
                // up until they pass the threshold.
                if (screenDelta.sqrMagnitude > 1)
                {                    
                    // Screen pixels become the camera's local right and up, so at the default
                    // scale a 100-pixel drag moves the children one unit in the camera plane.
                    Vector3 delta = cam.transform.TransformDirection(screenDelta) * m_movementScale;

                    Vector3 translation = m_totalTranslation + delta;
                    translation.x = Mathf.Clamp(translation.x, m_minTranslation.x, m_maxTranslation.x);
                    translation.y = Mathf.Clamp(translation.y, m_minTranslation.y, m_maxTranslation.y);
                    translation.z = Mathf.Clamp(translation.z, m_minTranslation.z, m_maxTranslation.z);
        
                    delta = translation - m_totalTranslation;
                    for (int i = 0, count = transform.childCount; i < count; ++i)
                    {
                        Transform child = transform.GetChild(i);
                        child.position += delta;
                    }

                    m_lastMousePosition = Input.mousePosition;
                    m_totalTranslation = translation;
                }
            }
        }
    }
}
