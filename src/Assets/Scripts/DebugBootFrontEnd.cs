/*
 * In the Windows editor, a scene other than BootFrontEnd or ResultsScreen15 that starts with no
 * FlowController is redirected to BootFrontEnd, and a marker is logged when that load destroys
 * this object; otherwise it removes itself.
 */
using UnityEngine;

class DebugBootFrontEnd : MonoBehaviour
{
	bool	m_debugLoading	= false;

	void Awake()
	{
		if( FlowController.Instance() == null && Application.loadedLevelName != "BootFrontEnd" && Application.loadedLevelName != "ResultsScreen15" && Application.platform == RuntimePlatform.WindowsEditor )
		{
			Debug.LogWarning("DEBUG BOOT FRONTEND");
			Application.LoadLevel("BootFrontEnd");
			m_debugLoading	= true;
		}
		else
		{
			Object.Destroy( gameObject );
		}
	}

	void OnDestroy()
	{
		if( m_debugLoading )
		{
			Debug.LogWarning("IGNORE ALL ERROR MESSAGES BEFORE THIS");
		}
	}
}
