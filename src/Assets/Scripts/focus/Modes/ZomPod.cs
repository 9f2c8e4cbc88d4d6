// A pod to destroy in the exterminate mode; its Health sends OnKilled when the squad has shot it down.
using UnityEngine;

public class ZomPod : MonoBehaviour
{
	void OnKilled( bool causedByPlayer )
	{
		if ( ZomPodController.Instance() != null )
		{
			ZomPodController.Instance().OnZomPodKilled( this );
		}
		gameObject.active = false;
	}
}
