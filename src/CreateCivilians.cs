/*
 * Overwrites a level spec's civilian count and specific civilian list with this component's
 * assigned objects.
 */
using UnityEngine;
using System.Collections.Generic;

class CreateCivilians : LevelSpecMod
{
	public List<GameObject> m_civilians; 

	private void Awake()
	{
		for( int i = 0; i < m_civilians.Count; i++ )
		{
		}
	}

	public override void UpdateLevelSpec( LevelSpec spec )
	{
		spec.m_numCivilians = m_civilians.Count;
		// Clearing first makes the spec hold exactly these objects.
		spec.m_specificCivilians.Clear();
		spec.m_specificCivilians.AddRange( m_civilians );
	}
}
