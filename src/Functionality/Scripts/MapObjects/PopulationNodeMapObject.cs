/*
 * Keeps a globe marker in step with its PopulationNodeData. LateUpdate repositions the marker and
 * scales it by population.
 */
using UnityEngine;

public class PopulationNodeMapObject : MonoBehaviour
{
	PopulationNodeData m_data;

	public void Init( PopulationNodeData data )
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

		// Population 0 gives half size, and 0.1 or more reaches the cap of 1.
		float scale = 0.5f + 0.5f * m_data.GetPopulation() * 10.0f;
		transform.localScale = Vector3.one * Mathf.Min( scale, 1.0f );
	}
}
