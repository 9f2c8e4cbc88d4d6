/*
 * Pulses the mesh's grey level between m_min and m_max at rate m_speed. It uses its own copy of
 * the material, switched to a transparent sprite shader, and assigns it to the renderer every
 * frame.
 */
using UnityEngine;

public class FlashingModel : MonoBehaviour
{
	public float m_speed	= 10;
	public float m_min		= 0;
	public float m_max		= 1;

	private MeshRenderer m_mesh;
	private Material	 m_material;

	private float m_timer;

	
	void Awake()
	{
		m_mesh		= GetComponent<MeshRenderer>();
		m_material	= new Material( m_mesh.material );
		m_material.shader = Shader.Find("Sprites/Transparent Colored");
	}

	void Update()
	{
		m_timer += Time.deltaTime * m_speed;

		// Maps the sine from -1..1 to 0..1 as the lerp factor. A timer of 0 gives 0.5, which is
		// the midpoint of the range.
		float time = Mathf.Sin( m_timer ) + 1;
		time *= 0.5f;

		Color colour = Color.white;
		colour.r = colour.g = colour.b = Mathf.Lerp( m_min, m_max, time );

		m_material.SetColor( "_Color", colour );

		m_mesh.material = m_material;
	}
}
