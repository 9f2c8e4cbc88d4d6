/*
 * In the Windows editor with no FlowController, it loads DebugLoadLevel and logs a marker when
 * that load destroys it; otherwise it removes itself.
 */
using UnityEngine;

class DebugBootMission : MonoBehaviour
{
	bool	m_debugLoading = false;

	void	Start()
	{
		if( FlowController.Instance() == null && Application.platform == RuntimePlatform.WindowsEditor )
		{
			m_debugLoading = true;
			Application.LoadLevel("DebugLoadLevel");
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
