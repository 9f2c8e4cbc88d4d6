/*
 * Flashes an object by switching its renderer to a copy of its material that uses the flash shader
 * and colour. The original material is restored when the timer runs out.
 */
using UnityEngine;

public class EnemyFlash : MonoBehaviour
{
    public Shader   m_flashShader;
    public float    m_flashSpeed = 2.0f;
    public Color    m_flashColor = Color.red;

    Material        m_originalMaterial;
    Material        m_flashMaterial;
    float           m_flashTimer = -1.0f;

    void Awake()
    {
        m_originalMaterial = renderer.material;
        m_flashMaterial = new Material( m_originalMaterial );
        m_flashMaterial.shader = m_flashShader;
        m_flashMaterial.SetColor( "_Color", m_flashColor );
    }

	// Update is called once per frame
	void Update ()
	{
        if ( m_flashTimer > 0.0f )
        {
            // The timer falls from 1 to 0, so delta goes from 0 to PI and the sine rises to 1
            // mid-flash, then returns to 0. At speed 2 a flash lasts 0.5 s.
            float delta = (1.0f-m_flashTimer)*Mathf.PI;
            m_flashMaterial.SetFloat( "_LerpDelta", Mathf.Sin( delta ) );

            m_flashTimer -= Time.deltaTime * m_flashSpeed;

            if (m_flashTimer < 0.0f)
            {
                renderer.material = m_originalMaterial;
            }
        }
	}

    public void Play()
    {
        m_flashTimer = 1.0f;
        renderer.material = m_flashMaterial;
    }
}
