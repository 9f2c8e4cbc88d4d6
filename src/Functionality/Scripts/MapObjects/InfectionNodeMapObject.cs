/*
 * Keeps a globe marker in step with its InfectionNodeData. LateUpdate repositions the marker and
 * scales it by the node's infection.
 */
using UnityEngine;

public class InfectionNodeMapObject : MonoBehaviour
{
	InfectionNodeData m_data;

	public void Init( InfectionNodeData data )
	{
		m_data = data;
	}

	public void CheckState()
	{
		if( m_data.gameObject.active != gameObject.active )
			gameObject.SetActiveRecursively( m_data.gameObject.active );
	}

	void LateUpdate()
	{
		Globe.Instance().SetOnGlobe( m_data.GetCurrentPosition(), transform );

		// Infection 0 gives 0.25, and 0.1 or more reaches the cap of 1.
		float scale = 0.25f + 0.75f * m_data.GetInfection() * 10;
		transform.localScale = Vector3.one * Mathf.Min( scale, 1.0f );
	}
}
