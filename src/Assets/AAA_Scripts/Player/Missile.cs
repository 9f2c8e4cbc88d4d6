/*
 * Flies a missile as a trail effect rather than moving this object. FireMissile starts the trail
 * at the Drone's position, and Update moves it toward the target at 20 units per second. On
 * arrival it hides the trail, activates a pre-built explosion there, sends it OnExplode and stops
 * the sound. SetExplosion must run before a missile arrives, since the explosion is created there.
 */
using UnityEngine;

internal class Missile : MonoBehaviour 
{
    private GameObject m_trailEffect;
    private GameObject m_explosion;
    private Vector3 m_targetPosition;
    private AudioSource m_audioSource;
    private bool m_firing;

    void Awake()
    {
		// The trail is loaded from Resources, parented here and kept from emitting until fired.
		GameObject effectPrefab = Resources.Load("Particles/MissileTrail", typeof(GameObject)) as GameObject;
		m_trailEffect = (GameObject) Object.Instantiate(effectPrefab);
		m_trailEffect.transform.parent = this.transform;
        m_trailEffect.GetComponentInChildren<ParticleEmitter>().emit = false;

        m_audioSource = gameObject.AddComponent<AudioSource>();
        m_audioSource.playOnAwake = false;
        m_audioSource.loop = false;
        m_audioSource.volume = 0.8f;
        m_audioSource.Stop();
    }

    public void SetExplosion(GameObject prefab, AudioClip trailSound, float radius, float damage)
    {
	    m_explosion = (GameObject) Object.Instantiate(prefab);
	    m_explosion.transform.parent = transform;
	    m_explosion.SetActiveRecursively(false);
        m_explosion.SendMessage("SetRadius", radius, SendMessageOptions.DontRequireReceiver);
        m_explosion.SendMessage("SetDamage", damage, SendMessageOptions.DontRequireReceiver);

        PlayAudioClipOnMessage pacMessage = m_explosion.GetComponent<PlayAudioClipOnMessage>();
        // The explosion prefab must carry PlayAudioClipOnMessage; it is set to full volume with
        // m_playRelativeToPlayer off.
        pacMessage.m_playRelativeToPlayer = false;
        pacMessage.m_volume = 1f;

        m_audioSource.clip = trailSound;
    }

    void Update()
    {
        if (m_firing)
        {
	        m_trailEffect.transform.position = Vector3.MoveTowards(m_trailEffect.transform.position, m_targetPosition, Time.deltaTime * 20);
            Vector3 distance = m_trailEffect.transform.position - m_targetPosition;

            // A squared distance below 0.25 means within 0.5 units.
            if (distance.sqrMagnitude < 0.25f)
            {
                m_trailEffect.GetComponentInChildren<ParticleEmitter>().emit = false;
                m_trailEffect.SetActiveRecursively(false);
                m_explosion.transform.position = m_targetPosition;
                m_explosion.transform.rotation = Quaternion.identity;
                m_explosion.SetActiveRecursively(true);
                m_explosion.SendMessage("OnExplode");
                m_audioSource.Stop();
                m_firing = false;
            }
        }
    }

    public void FireMissile(Vector3 target)
    {
        m_targetPosition = target;
        m_trailEffect.GetComponentInChildren<ParticleEmitter>().emit = true;
        m_firing = true;
        m_trailEffect.transform.position = Drone.Instance().transform.position;
        // Replaces the 0.8 volume set in Awake with the master effects volume.
        m_audioSource.volume = AudioManager.Instance().GetMasterSFXVolume();
        m_audioSource.Play();
    }
}
