/*
 * Copies a target object's position and rotation onto this camera every frame. InterpToNewTarget
 * hands the move to an InterpToNewTargetCamera helper. The camera follows that helper while it
 * blends from the old target to the new one, and the helper sets m_target to the new target when
 * it finishes.
 */
using UnityEngine;

class InGameCamera : MonoBehaviour
{
    public GameObject m_target;

    InterpToNewTargetCamera m_interpToNewTarget;

    static InGameCamera g_instance = null;
    public static InGameCamera Instance() { return g_instance; }

	// Use this for initialization
	void Awake () 
    {
        g_instance = this;

        // Targeting itself at first makes Update copy its own pose, so the camera stays put.
        m_target = gameObject;
        m_interpToNewTarget = FindObjectOfType(typeof(InterpToNewTargetCamera)) as InterpToNewTargetCamera;
	}

    public void InterpToNewTarget(GameObject newTarget, float time)
    {
        m_interpToNewTarget.SetNewTarget(m_target, newTarget, time);
        m_target = m_interpToNewTarget.gameObject;
    }

    public void SetTarget(GameObject objectToFollow)
    {
        m_target = objectToFollow;
        
        transform.position = m_target.transform.position;
        transform.rotation = m_target.transform.rotation;
    }

    public GameObject GetTarget()
    { return m_target; }

    public bool IsInterpolating()
    { return m_interpToNewTarget != null && m_target == m_interpToNewTarget.gameObject; }

    public void EnableTint(float threshold)
    {        
    }

    public void DisableTint()
    {
    }

    public void EnableMotionBlur()
    {
    }

    public void DisableMotionBlur()
    {
    }

    /// <summary>
    /// While the helper is enabled, its own Update also advances the blend each frame, so this step
    /// comes on top of that.
    /// </summary>
    public void ManuallyUpdateInterpolation(float dt)
    {
        m_interpToNewTarget.ManualUpdate(dt);
    }

	// Update is called once per frame
	void Update () 
    {
        if( m_target != null )
        {
            transform.position = m_target.transform.position;
            transform.rotation = m_target.transform.rotation;        
        }        
	}
}
