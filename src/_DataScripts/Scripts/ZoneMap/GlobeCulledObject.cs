/*
 * Hides or shows a globe object's renderers depending on which way it faces relative to the globe
 * camera. While enabled, the component is added to GlobeCullingController, and it is removed when
 * disabled. UpdateState takes the camera direction and switches the cached renderers only when
 * visibility actually changes.
 */
using UnityEngine;

public class GlobeCulledObject : MonoBehaviour
{
    public float m_viewAngleToCull = 0.725f;

    Renderer[] m_renderers;
    bool m_rendering = true;

    void Awake()
    {
        // Passing true includes renderers on inactive children, so they are switched as well.
        m_renderers = gameObject.GetComponentsInChildren<Renderer>( true );
    }

    void OnEnable()
    {
        if( GlobeCullingController.Instance() != null )
        {
            GlobeCullingController.Instance().Add( this );
        }
    }

    void OnDisable()
    {
        if( GlobeCullingController.Instance() != null )
        {
            GlobeCullingController.Instance().Remove( this );
        }
    }

    public bool IsRendering()
    {
        return m_rendering;
    }
    
    public void UpdateState( Vector3 globeCameraDirection )
    {
        // The object renders when the dot product of its up vector and the camera direction is
        // below -0.725, which means it faces back toward the camera. For example, an up vector
        // exactly opposite the camera direction gives -1, so it renders, while a perpendicular one
        // gives 0, so it is culled.
        bool rendering = Vector3.Dot( transform.up, globeCameraDirection ) < -m_viewAngleToCull;
        if( m_rendering!=rendering )
        {
            foreach( Renderer rend in m_renderers )
            {
                rend.enabled = rendering;
            }

            m_rendering = rendering;
        }
    }
}
