/*
 * Clears the particles on child emitters each time the object is enabled. The emitter list is
 * gathered on the first enable and reused after that.
 */
using UnityEngine;

class ResetParticlesOnEnable : MonoBehaviour
{
    ParticleEmitter [] m_emitters;

    void OnEnable()
    {
        if( m_emitters == null )
        {
            m_emitters = gameObject.GetComponentsInChildren<ParticleEmitter>();
        }

        foreach (ParticleEmitter e in m_emitters)
        {
            if (e != null)
            {
                e.ClearParticles();
            }
        }
    }
}
