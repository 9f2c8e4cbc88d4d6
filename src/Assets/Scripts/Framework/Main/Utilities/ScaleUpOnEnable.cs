/*
 * Each enable resets the object to zero scale and grows it linearly to m_targetLocalScale over
 * m_time seconds. It then snaps to the target and disables itself.
 */
using UnityEngine;

public class ScaleUpOnEnable : MonoBehaviour
{
    public Vector3 m_targetLocalScale = Vector3.one;
    public float m_time = 1;
    
    Transform m_transform;

    float m_speed = 1.0f;
    float m_t = 0.0f;

    void Awake()
    {
        m_transform = transform;
    }

    void OnEnable()
    {
        m_transform.localScale = Vector3.zero;
        // m_time is read only here; with m_time 0.5 the speed is 2, so half scale comes after 0.25
        // seconds.
        m_speed = 1.0f / m_time;
        m_t = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        m_t += m_speed * Time.deltaTime;
        m_transform.localScale = Vector3.Lerp(Vector3.zero, m_targetLocalScale, m_t);

        if (m_t >= 1)
        {
            m_transform.localScale = m_targetLocalScale;
            enabled = false;
        }
    }
}
