/*
 * Pairs an enemy spec with a maximum-coverage progression and a perceived-difficulty value.
 */
using UnityEngine;
using System.Xml.Serialization;


[XmlInclude(typeof(EnemySpec))]

public class EnemyProgressionSpec : MonoBehaviour
{
	public EnemySpec	m_enemySpec;
	public FloatCurveProgression m_maxCoverage = new FloatCurveProgression( 0.0f, 1.0f, 0, 20 );
	public float m_perceivedDifficulty = 1.0f;
			
}
