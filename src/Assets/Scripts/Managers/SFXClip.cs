/*
 * Holds a clip, a priority flag and a volume; it is serializable, so these can be edited in the
 * Unity inspector.
 */
using UnityEngine;

[System.Serializable]
class SFXClip
{
	public AudioClip m_clip;
	public bool m_highPriority;
	public float m_volume = 1.0f;
}
