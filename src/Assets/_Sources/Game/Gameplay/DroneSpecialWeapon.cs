/*
 * Per-prefab settings that the drone reads to decide how to place a special weapon and which type
 * to report.
 */
using UnityEngine;

public class DroneSpecialWeapon : MonoBehaviour {

	// Copy, don't change sorry.
	public enum eWeaponType
	{
		SENTRY_GUN,
		DROID,
		MISSILE_DRONE,
		DEFECTANT_DRONE,
		NONE,
	};

	public enum eDeployType
	{
		/// <summary>
		/// The drone drops it only where nothing overlaps, then flies above it and sends
		/// OnDeployed.
		/// </summary>
		PLACE_ON_GROUND,
		HOVER_OVER_POINT
	}

	public eDeployType		m_deployType;
	public eWeaponType		m_weaponType;
	public int m_capacity = 1;



}
