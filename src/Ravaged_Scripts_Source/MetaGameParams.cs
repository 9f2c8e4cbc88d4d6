/*
 * Exposes the soldier healing time in seconds and a credits-per-pickup value through the static
 * Instance set in Awake.
 */
using UnityEngine;

public class MetaGameParams : MonoBehaviour
{
	private const float SECONDS_IN_MINUTE = 60f;

	private const float SECONDS_IN_HOUR = 3600f;

	private const float HOURS_TO_HEAL = 0.1f;

	public float m_soldierHealthRecoveryHours = 0.25f;

	public int m_creditsPerPickup = 10;

	private const float SECONDS_TO_HEAL = 360f;

	private static MetaGameParams g_instance = null;

	public static MetaGameParams Instance()
	{
		return MetaGameParams.g_instance;
	}

	private void Awake()
	{
		MetaGameParams.g_instance = this;
	}

	/// <summary>
	/// Converts the hour setting to seconds: the default 0.25 hours gives 900.
	/// </summary>
	public float GetSecondsToHeal()
	{
		return this.m_soldierHealthRecoveryHours * 3600f;
	}
}
