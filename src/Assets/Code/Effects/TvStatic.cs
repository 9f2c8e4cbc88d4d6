/*
 * Every 1/m_speed seconds, turns the child mesh 90 degrees about its local y axis and reassigns
 * the normal or blend material, giving stepped static. At speed 20 it steps about 20 times a
 * second.
 */
using UnityEngine;

public class TvStatic : MonoBehaviour
{
	public Material m_materialNormal;
	public Material m_materialBlend;

	public float m_speed	 = 20;
	public bool m_blend		 = false;

	private MeshRenderer m_mesh;
	
	private float m_timer;


	void Awake()
	{
		m_mesh	= GetComponentInChildren<MeshRenderer>();
	}

	void Update()
	{
		m_timer += Time.deltaTime * m_speed;

		if( m_timer > 1 )
		{
			// Subtracting one, instead of resetting, keeps the leftover time for the next step.
			m_timer--;

			Vector3 euler = m_mesh.transform.localEulerAngles;
			euler.y += 90.0f;
			m_mesh.transform.localEulerAngles = euler;

      m_mesh.material = ( m_blend ) ? m_materialBlend : m_materialNormal;
		}
	}
}
