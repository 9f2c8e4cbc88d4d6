/*
 * Deactivates the listed objects while a collider with a LocalPlayer is inside this trigger and
 * reactivates them when it leaves; other colliders are ignored.
 */
using UnityEngine;

class DisableWhenPlayerInsideTrigger : MonoBehaviour
{
	public GameObject[]	m_objects;

	void OnTriggerEnter( Collider other )
	{
		if( other.GetComponent<LocalPlayer>() != null )
		{
			foreach( GameObject obj in m_objects )
			{
				obj.SetActiveRecursively( false );
			}
		}
	}

	void OnTriggerExit( Collider other )
	{
		if( other.GetComponent<LocalPlayer>() != null )
		{
			foreach( GameObject obj in m_objects )
			{
				obj.SetActiveRecursively( true );
			}
		}
	}
}
