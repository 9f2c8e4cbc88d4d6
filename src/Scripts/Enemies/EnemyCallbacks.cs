/*
 * Lets other code hook an enemy's enable and kill events. Each setter stores one delegate and
 * replaces any earlier one. OnEnable and OnKilled forward this object, plus the kill cause, when a
 * delegate is set.
 */
using UnityEngine;

public delegate void OnKilledCallback( GameObject gameObject, bool causedByPlayer );
public delegate void OnEnabledCallback( GameObject gameObject );

public class EnemyCallbacks : MonoBehaviour
{
	private OnKilledCallback m_onKilledCallback = null;
    private OnEnabledCallback m_onEnabledCallback = null;

    public void SetOnKilledCallback( OnKilledCallback callback )
    {
        m_onKilledCallback = callback;
    }
    public void SetOnEnabledCallback( OnEnabledCallback callback )
    {
        m_onEnabledCallback = callback;
    }

    void OnEnable()
    {
        // Nothing happens if no callback was set before the object is enabled.
        if ( m_onEnabledCallback != null )
            m_onEnabledCallback( gameObject );
    }
    void OnKilled( bool causedByPlayer )
	{
		if (m_onKilledCallback != null)
            m_onKilledCallback( gameObject, causedByPlayer );
	}
}
