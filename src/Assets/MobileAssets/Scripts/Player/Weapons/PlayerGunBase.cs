/*
 * Holds a handgun flag and skill-shot threshold that LocalAutomaticGun fills in.
 */
using UnityEngine;

internal class PlayerGunBase : MonoBehaviour {

	public bool m_isHandGun;
	public float m_skillShotThreshold;
}
