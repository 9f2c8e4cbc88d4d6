/*
 * Moves this helper from an old target's pose to a new target's along an eased curve over a given
 * time, while InGameCamera follows it. It starts disabled, so Update runs only from SetNewTarget
 * until the blend ends.
 */
using UnityEngine;

class InterpToNewTargetCamera : MonoBehaviour
{    
    public GameObject m_newTarget;    
    
    InGameCamera m_inGameCamera = null;

    Vector3 m_oldPosition;
    Quaternion m_oldRotation;

    Quaternion m_initialTargetRotation;

	float m_interpolation = 0;
    float m_speed = 1.0f;

	void Awake()
	{
        m_inGameCamera = FindObjectOfType(typeof(InGameCamera)) as InGameCamera;

        enabled = false;
	}

    public void SetNewTarget(GameObject oldTarget, GameObject newTarget, float time)
	{
        m_newTarget = newTarget;

        m_oldPosition = oldTarget.transform.position;
        m_oldRotation = oldTarget.transform.rotation;

		m_interpolation = 0;
        m_speed = 1.0f / time;

        m_initialTargetRotation = newTarget.transform.rotation;
        // Running one step now puts the helper at the old pose, since the eased value starts at 0.
        Update();

        enabled = true;
    }
    
	void Update()
	{
        ManualUpdate(Time.deltaTime);
	}

    public void ManualUpdate(float dt)
    {
        // Sine easing starts fast and ends slowly: progress 0.5 maps to about 0.71.
        float interpValue = Mathf.Sin(m_interpolation * Mathf.PI * 0.5f);

        transform.position = Vector3.Slerp(m_oldPosition, m_newTarget.transform.position, interpValue);

        // Blending old-to-initial with initial-to-current rotation, then between the two, ends on
        // the target's current rotation even if it turned during the move.
        Quaternion a = Quaternion.Slerp(m_oldRotation, m_initialTargetRotation, interpValue);
        Quaternion b = Quaternion.Slerp(m_initialTargetRotation, m_newTarget.transform.rotation, interpValue);

        transform.rotation = Quaternion.Slerp(a, b, interpValue);
        
        m_interpolation += m_speed * dt;

		if( m_interpolation > 1 )
        {
			m_inGameCamera.m_target = m_newTarget;  
            enabled = false;
        }
    }
}
